/*
 * Flags true when a collider enters this trigger, false when one exits.
 */
using UnityEngine;

[System.Serializable]
public class triggerControl : MonoBehaviour{

	public bool trigged = false;

	public virtual void  OnTriggerEnter (){
			trigged = true;
		}

	public virtual void  OnTriggerExit (){
			trigged = false;
		}

}
