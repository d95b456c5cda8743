/*
 * Runs a two-head traffic light on a repeating countdown and reports to the Game on the
 * "game"-tagged object whenever a car crosses a head that counts as red. Start caches each head's
 * lamps and its three triggers from the first two children. Update then reads each head's trigger
 * flags to latch a direction, reports red-light crossings, and passes the red state and direction
 * on to the middle and front triggers. Last, it advances the countdown that picks which phase
 * method repaints the lamps. Because the phase runs last, every check and push in a frame sees the
 * red flags set by the previous frame's phase.
 */
using UnityEngine;

public class TrafficLights : MonoBehaviour
{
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
	public TrigControl trigger1;
	public TrigControl trigger2;
	public TrigControl trigger1back;
	public TrigControl trigger2back;
	public TrigControl trigger1front;
	public TrigControl trigger2front;
	public Texture redDudeTex;
	public Texture greenDudeTex;
	public Texture darkTexture;
	public Texture lightsTexture;
	public float changeInterval;
	/// <summary>
	/// A value of zero or less leaves every phase range empty, so no lamp is painted and both red
	/// flags stay false.
	/// </summary>
	float cycleLength;
	public bool traffic1RedOn;
	public bool traffic2RedOn;
	/// <summary>
	/// The direction flags are written in pairs, so after the first write at most one of each pair
	/// is true; both stay false until a car matches a two-trigger pattern.
	/// </summary>
	public bool direction1fwd;
	public bool direction1bck;
	public bool direction2fwd;
	public bool direction2bck;
	public bool direction2;
	/// <summary>
	/// True while all three triggers of head 1 are set. It holds the direction latch and is cleared
	/// on the first frame any trigger is clear.
	/// </summary>
	public bool alltriggerstrigged1;
	public bool alltriggerstrigged2;
	/// <summary>
	/// Found once in Start; with no active "game"-tagged object the GetComponent call throws.
	/// </summary>
	Game gameScript;
	
	void Start ()
	{

		// Keeps the inspector value as the full cycle length, while changeInterval becomes the
		// countdown within the current cycle.
		cycleLength = changeInterval;
		// Child order matters: the first child is light 1 and the second is light 2. The trigger
		// lookups throw if a named child is missing.
		traffic1 = transform.GetChild (0);
		traffic2 = transform.GetChild (1);
		traffic1RED = traffic1.transform.FindChild ("lightRED1");
		traffic1REDs = traffic1.transform.FindChild ("lightREDsmall1");
		traffic1YELLOW = traffic1.transform.FindChild ("lightYELLOW1");
		traffic1GREEN = traffic1.transform.FindChild ("lightGREEN1");
		traffic1GREENs = traffic1.transform.FindChild ("lightGREENsmall1");
		traffic1DUDE = traffic1.transform.FindChild ("dude1");
		trigger1 = traffic1.transform.FindChild("trigger").GetComponent<TrigControl>();
		trigger1back = traffic1.transform.FindChild("backtrigger").GetComponent<TrigControl>();
		trigger1front = traffic1.transform.FindChild("fronttrigger").GetComponent<TrigControl>();
		traffic2RED = traffic2.transform.FindChild ("lightRED1");
		traffic2REDs = traffic2.transform.FindChild ("lightREDsmall1");
		traffic2YELLOW = traffic2.transform.FindChild ("lightYELLOW1");
		traffic2GREEN = traffic2.transform.FindChild ("lightGREEN1");
		traffic2GREENs = traffic2.transform.FindChild ("lightGREENsmall1");
		traffic2DUDE = traffic2.transform.FindChild ("dude1");
		trigger2 = traffic2.transform.FindChild("trigger").GetComponent<TrigControl>();
		trigger2back = traffic2.transform.FindChild("backtrigger").GetComponent<TrigControl>();
		trigger2front = traffic2.transform.FindChild("fronttrigger").GetComponent<TrigControl>();
		gameScript = GameObject.FindGameObjectWithTag("game").GetComponent<Game>();
	}
	
	void Update ()
	{
		//Traffic light 1
		if (trigger1front.trigged && (trigger1.trigged && !trigger1back.trigged)) {
			// Direction is latched while all three triggers are set, so a car spanning them cannot
			// flip it.
			if (alltriggerstrigged1==false)
			{
				direction1fwd = true;
				direction1bck = false;
			}
		}
		
		// Each pattern requires the opposite outer trigger to be clear, so the forward and
		// backward writes never both happen in one frame.
		if (trigger1back.trigged && (trigger1.trigged && !trigger1front.trigged)) {
			if (alltriggerstrigged1==false)
			{
				direction1bck = true;
				direction1fwd = false;
			}
		}
		
		// RedLight is called every frame that all three are set, the car is moving forward and
		// light 1 is red, not once per crossing. Backward travel reports nothing.
		if(trigger1back.trigged && trigger1.trigged && trigger1front.trigged)
		{
			alltriggerstrigged1 = true;
			// If the car is first seen with all three triggers already set, neither direction flag
			// has been set for it. A stale flag from an earlier car then decides, or nothing is
			// reported.
			if(direction1fwd==true)
			{
				if(traffic1RedOn == true)
				{
					gameScript.RedLight();
				}	
			}
			else if (direction1bck==true)
			{
				if(traffic1RedOn == true)
				{
				}	
			}
		}
		else
		{
			alltriggerstrigged1 = false;
		}
		
		//Traffic light 2
		if (trigger2front.trigged && (trigger2.trigged && !trigger2back.trigged)) {
			if (alltriggerstrigged2==false)
			{
				direction2fwd = true;
				direction2bck = false;
			}
		}
		
		if (trigger2back.trigged && (trigger2.trigged && !trigger2front.trigged)) {
			if (alltriggerstrigged2==false)
			{
				direction2bck = true;
				direction2fwd = false;
			}
		}
		
		if(trigger2back.trigged && trigger2.trigged && trigger2front.trigged)
		{
			alltriggerstrigged2 = true;
			if(direction2fwd==true)
			{
				if(traffic2RedOn == true)
				{
					gameScript.RedLight();
				}	
			}
			else if (direction2bck==true)
			{
				if(traffic2RedOn == true)
				{
				}	
			}
		}
		else
		{
			alltriggerstrigged2 = false;
		}
		
		
		// Send info to trigger script
		trigger1.redLight = traffic1RedOn;
		// These values come from the previous frame's phase, since the countdown and repaint run
		// after this point.
		trigger2.redLight = traffic2RedOn;
		// Back triggers are never updated here, so they keep whatever redLight and directionBack
		// they already hold.
		trigger1front.redLight = traffic1RedOn;
		trigger2front.redLight = traffic2RedOn;
		
		// directionBack keeps the latched backward flag after the car has left, until a forward
		// pattern clears it.
		trigger1.directionBack = direction1bck;
		trigger2.directionBack = direction2bck;
		trigger1front.directionBack = direction1bck;
		trigger2front.directionBack = direction2bck;
		
		//Best way to time for phases
		changeInterval -= Time.deltaTime;
		
		//PHASE 1
		if (changeInterval > cycleLength*0.65f && changeInterval <= cycleLength) {
			// For a cycleLength of 20 s the countdown selects phase1 in (13, 20], phase11 in (10,
			// 13], phase2 in (3, 10] and phase22 in (0, 3]. The ranges do not overlap, so at most
			// one phase runs per frame.
			phase1();
		}
		
		//PHASE 1.1
		if (changeInterval > cycleLength*0.5f && changeInterval <= cycleLength*0.65f) {
			phase11();
		}
		
		//PHASE 2
		if (changeInterval > cycleLength*0.15f && changeInterval <= cycleLength*0.5f) {
			phase2();
		}
		
		//PHASE 2.2
		if (changeInterval > cycleLength*0.0f && changeInterval <= cycleLength*0.15f) {
			phase22();
		}
		
		// Resetting to the full length drops any overshoot, so each cycle lasts cycleLength
		// plus up to one frame.
		if (changeInterval <= 0.0f) {
			changeInterval = cycleLength;
		}
	}
	
	/// <summary>
	/// Head 1 shows red and head 2 green; the pedestrian figures are the other way round. This is
	/// the only phase in which head 1 counts as red.
	/// </summary>
	void phase1() {
		traffic1RedOn = true;
		traffic2RedOn = false;
		traffic1RED.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		traffic2GREEN.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		
		traffic1GREEN.GetComponent<Renderer>().material.mainTexture = darkTexture;
		traffic2RED.GetComponent<Renderer>().material.mainTexture = darkTexture;
		
		traffic1REDs.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		traffic2GREENs.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		
		traffic1GREENs.GetComponent<Renderer>().material.mainTexture = darkTexture;
		traffic2REDs.GetComponent<Renderer>().material.mainTexture = darkTexture;
		
		traffic1YELLOW.GetComponent<Renderer>().material.mainTexture = darkTexture;
		traffic2YELLOW.GetComponent<Renderer>().material.mainTexture = darkTexture;
		
		traffic1DUDE.GetComponent<Renderer>().material.mainTexture = greenDudeTex;
		traffic2DUDE.GetComponent<Renderer>().material.mainTexture = redDudeTex;
	}
	
	/// <summary>
	/// Only the listed lamps change, and the rest keep the textures the previous phase set.
	/// </summary>
	void phase11() {
		// Neither head counts as red during this yellow step, so a crossing here reports nothing.
		traffic1RedOn = false;
		traffic2RedOn = false;
		traffic1RED.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		traffic2YELLOW.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		
		traffic2GREEN.GetComponent<Renderer>().material.mainTexture = darkTexture;
		traffic1GREEN.GetComponent<Renderer>().material.mainTexture = darkTexture;
		
		traffic1REDs.GetComponent<Renderer>().material.mainTexture = darkTexture;
		traffic2GREENs.GetComponent<Renderer>().material.mainTexture = darkTexture;
	}
	
	/// <summary>
	/// Mirrors phase1: head 1 green, head 2 red, and this is the only phase in which head 2 counts
	/// as red.
	/// </summary>
	void phase2() {
		traffic1RedOn = false;
		traffic2RedOn = true;
		traffic1RED.GetComponent<Renderer>().material.mainTexture = darkTexture;
		traffic2GREEN.GetComponent<Renderer>().material.mainTexture = darkTexture;
				
		traffic1GREEN.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		traffic2RED.GetComponent<Renderer>().material.mainTexture = lightsTexture;
				
		traffic1REDs.GetComponent<Renderer>().material.mainTexture = darkTexture;
		traffic2GREENs.GetComponent<Renderer>().material.mainTexture = darkTexture;
				
		traffic1GREENs.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		traffic2REDs.GetComponent<Renderer>().material.mainTexture = lightsTexture;
				
		traffic1YELLOW.GetComponent<Renderer>().material.mainTexture = darkTexture;
		traffic2YELLOW.GetComponent<Renderer>().material.mainTexture = darkTexture;
				
		traffic1DUDE.GetComponent<Renderer>().material.mainTexture = redDudeTex;
		traffic2DUDE.GetComponent<Renderer>().material.mainTexture = greenDudeTex;
	}
	
	/// <summary>
	/// Head 1 turns yellow while head 2's main red lights. Lamps left unwritten keep phase2's
	/// textures; for example, head 2's small red stays lit from phase2 until phase1 darkens it.
	/// </summary>
	void phase22() {
		traffic1RedOn = false;
		traffic2RedOn = false;
		// Head 2's main red is already lit from phase2, so writing it again changes nothing on
		// screen.
		traffic2RED.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		traffic1YELLOW.GetComponent<Renderer>().material.mainTexture = lightsTexture;
		
		traffic1GREEN.GetComponent<Renderer>().material.mainTexture = darkTexture;
		traffic2GREEN.GetComponent<Renderer>().material.mainTexture = darkTexture;
		
		traffic1GREENs.GetComponent<Renderer>().material.mainTexture = darkTexture;
		traffic2REDs.GetComponent<Renderer>().material.mainTexture = darkTexture;
	}
}
