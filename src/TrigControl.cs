/*
 * Remembers the root of the last collider to enter this trigger and, each frame, stops it if it is
 * AI-tagged and the light is red facing forward, otherwise lets it run.
 */
using UnityEngine;

public class TrigControl : MonoBehaviour
{
	public bool trigged;
	public bool triggedAI;
	public Transform triggedObj;
	public bool redLight;
	public bool directionBack;
	
	void Update ()
	{
		if (triggedObj && (triggedObj.transform.root).tag=="ai")
		{
			triggedAI = true;
			if(redLight==true && directionBack==false)
			{
				triggedObj.gameObject.GetComponent<AICarScript>().Stop();
			}
			else
			{
				triggedObj.gameObject.GetComponent<AICarScript>().Run();
			}
		}
		
		else
		{
			triggedAI = false;
		}
	}
	
	void OnTriggerEnter (Collider other) 
	{
		if ((other.transform.root).tag == "car") {
			trigged = true;
		}
		
		triggedObj = other.transform.root;
	}

	void OnTriggerExit (Collider other)
	{
		if ((other.transform.root).tag == "car") {
			trigged = false;
		}
		
		// Any exit clears the tracked root, even if another collider is still inside.
		triggedObj = null;
	}
}
