/*
 * Drives a two-way traffic signal by counting a timer down each frame and, from the fraction of
 * the cycle still left, calling one of four phase methods that swap textures on the lamps and
 * pedestrian figures of two signal heads. Start stores the cycle length and looks up every lamp by
 * child name. Update then picks the phase. Each phase also sets the two public red flags.
 */
using UnityEngine;

[System.Serializable]
public class trafficLights : MonoBehaviour{

	// virtual parents of sem1&sem2...
	public Transform traffic1;
	public Transform traffic2;

	public Transform traffic1RED;
	public Transform traffic1REDs;
	public Transform traffic1YELLOW;
	public Transform traffic1GREEN;
	public Transform traffic1GREENs;

	public Transform traffic2RED;
	public Transform traffic2REDs;
	public Transform traffic2YELLOW;
	public Transform traffic2GREEN;
	public Transform traffic2GREENs;

	public Transform traffic1DUDE;
	public Transform traffic2DUDE;

	public triggerControl trigger1;
	public triggerControl trigger2;

	public Texture redDudeTex;
	public Texture greenDudeTex;

	public Texture darkTexture;

	public Texture lightsTexture;

	/// <summary>
	/// Set in the inspector as the full cycle in seconds. Update counts it down and refills it, so
	/// at runtime it holds the time left in the current cycle.
	/// </summary>
	public float changeInterval;
	/// <summary>
	/// Copy of the starting changeInterval, taken in Start. All phase thresholds and the reset are
	/// measured against it.
	/// </summary>
	private float cycleLength;

	/// <summary>
	/// Set by every phase. Each flag is true while its head shows red or yellow, including both
	/// transition phases.
	/// </summary>
	public bool traffic1RedOn=false;
	public bool traffic2RedOn=false;

	public virtual void  Start (){
		
		cycleLength=changeInterval;

		// Relies on hierarchy order: the first child becomes head one and the second head two.
		// Both heads need the same child names.
		traffic1 = this.transform.GetChild(0);
		traffic2 = this.transform.GetChild(1);

		traffic1RED = traffic1.transform.FindChild("lightRED1");
		traffic1REDs = traffic1.transform.FindChild("lightREDsmall1");
		traffic1YELLOW = traffic1.transform.FindChild("lightYELLOW1");
		traffic1GREEN = traffic1.transform.FindChild("lightGREEN1");
		traffic1GREENs = traffic1.transform.FindChild("lightGREENsmall1");
		traffic1DUDE = traffic1.transform.FindChild("dude1");
		// Each head needs a child named trigger that carries a triggerControl.
		trigger1 = (triggerControl)traffic1.transform.FindChild("trigger").GetComponent("triggerControl");

		traffic2RED = traffic2.transform.FindChild("lightRED1");
		traffic2REDs = traffic2.transform.FindChild("lightREDsmall1");
		traffic2YELLOW = traffic2.transform.FindChild("lightYELLOW1");
		traffic2GREEN = traffic2.transform.FindChild("lightGREEN1");
		traffic2GREENs = traffic2.transform.FindChild("lightGREENsmall1");
		traffic2DUDE = traffic2.transform.FindChild("dude1");
		trigger2 = (triggerControl)traffic2.transform.FindChild("trigger").GetComponent("triggerControl");
	}

	public virtual void  Update (){
		// The countdown runs every frame.
		changeInterval-=Time.deltaTime;

		// With changeInterval 10: phase1 runs for (6.5,10], phase11 for (5,6.5], phase2 for
		// (1.5,5] and phase22 for (0,1.5]. The bands do not overlap, so at most one phase runs per
		// frame. The chosen phase reapplies its textures every frame.
		if(changeInterval>cycleLength*0.65f && changeInterval<=cycleLength){
			phase1();
		}
		if(changeInterval>cycleLength*0.5f && changeInterval<=cycleLength*0.65f){
			phase11();
		}
		if(changeInterval>cycleLength*0.15f && changeInterval<=cycleLength*0.5f){
			phase2();
		}
		if(changeInterval>cycleLength*0.00f && changeInterval<=cycleLength*0.15f){
			phase22();
		}
		// At or below zero no band matches, so no phase runs this frame. The countdown then
		// restarts at the full length and the overshoot is dropped.
		if(changeInterval<=0)
			changeInterval=cycleLength;
	}

	/// <summary>
	/// Head one red, head two green. It sets the main and small lamps for that split, darkens both
	/// yellows and shows the opposite state on the pedestrian figures.
	/// </summary>
	public virtual void phase1 (){
		traffic1RedOn=true;
		traffic2RedOn=false;

		//--------- M A I N ------------------
		traffic1RED.GetComponent<Renderer>().material.mainTexture = lightsTexture;

		traffic2GREEN.GetComponent<Renderer>().material.mainTexture = lightsTexture;

		traffic1GREEN.GetComponent<Renderer>().material.mainTexture = darkTexture;

		traffic2RED.GetComponent<Renderer>().material.mainTexture = darkTexture;
		//------------ S U B ------------------
		traffic1REDs.GetComponent<Renderer>().material.mainTexture = lightsTexture;

		traffic2GREENs.GetComponent<Renderer>().material.mainTexture = lightsTexture;

		traffic1GREENs.GetComponent<Renderer>().material.mainTexture = darkTexture;

		traffic2REDs.GetComponent<Renderer>().material.mainTexture = darkTexture;

		traffic1YELLOW.GetComponent<Renderer>().material.mainTexture = darkTexture;

		traffic2YELLOW.GetComponent<Renderer>().material.mainTexture = darkTexture;
		//--------- DUDE -------------------------
		traffic1DUDE.GetComponent<Renderer>().material.mainTexture = greenDudeTex;

		traffic2DUDE.GetComponent<Renderer>().material.mainTexture = redDudeTex;
}
	/// <summary>
	/// Head two shows yellow while head one stays red. Lamps not listed here keep the textures that
	/// phase1 left.
	/// </summary>
	public virtual void phase11 (){
		traffic1RedOn=true;
		traffic2RedOn=true;

		//--------- M A I N ------------------
		traffic1RED.GetComponent<Renderer>().material.mainTexture = lightsTexture;

		traffic2YELLOW.GetComponent<Renderer>().material.mainTexture = lightsTexture;

		traffic2GREEN.GetComponent<Renderer>().material.mainTexture = darkTexture;
		
		traffic1GREEN.GetComponent<Renderer>().material.mainTexture = darkTexture;
		//------------ S U B ------------------
		traffic1REDs.GetComponent<Renderer>().material.mainTexture = darkTexture;
		
		traffic2GREENs.GetComponent<Renderer>().material.mainTexture = darkTexture;
	}
	/// <summary>
	/// Mirror of phase1 with the heads swapped, including the pedestrian figures.
	/// </summary>
	public virtual void phase2 (){
		traffic1RedOn=false;
		traffic2RedOn=true;

		//--------- M A I N ------------------
		traffic1RED.GetComponent<Renderer>().material.mainTexture = darkTexture;
		
		traffic2GREEN.GetComponent<Renderer>().material.mainTexture = darkTexture;
		
		traffic1GREEN.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		
		traffic2RED.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		//------------ S U B ------------------
		traffic1REDs.GetComponent<Renderer>().material.mainTexture = darkTexture;
		
		traffic2GREENs.GetComponent<Renderer>().material.mainTexture = darkTexture;
		
		traffic1GREENs.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		
		traffic2REDs.GetComponent<Renderer>().material.mainTexture = lightsTexture;

		traffic1YELLOW.GetComponent<Renderer>().material.mainTexture = darkTexture;
		
		traffic2YELLOW.GetComponent<Renderer>().material.mainTexture = darkTexture;
		//--------- DUDE -------------------------
		traffic1DUDE.GetComponent<Renderer>().material.mainTexture = redDudeTex;
		
		traffic2DUDE.GetComponent<Renderer>().material.mainTexture = greenDudeTex;
}
	/// <summary>
	/// Head one shows yellow while head two is red. Lamps not listed here keep the textures that
	/// phase2 left.
	/// </summary>
	public virtual void phase22 (){
		traffic1RedOn=true;
		traffic2RedOn=true;

		//--------- M A I N ------------------
		traffic2RED.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		
		traffic1YELLOW.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		
		traffic1GREEN.GetComponent<Renderer>().material.mainTexture = darkTexture;
		
		traffic2GREEN.GetComponent<Renderer>().material.mainTexture = darkTexture;
		//------------ S U B ------------------
		traffic1GREENs.GetComponent<Renderer>().material.mainTexture = darkTexture;
		
		traffic2REDs.GetComponent<Renderer>().material.mainTexture = darkTexture;
	}

}
