/*
 * Sets trigged when a trigger collider not tagged "trigger" from another root hierarchy enters,
 * and sets exit on any trigger exit.
 */
using UnityEngine;

public class TriggerControl : MonoBehaviour {

	public bool trigged;

	public float contactOffset;

	public Transform thisRoot;
	public Transform hitRoot;

	public bool exit;


	void Start () {
		thisRoot = transform.root;
	}

	void OnTriggerEnter(Collider other) {

		if(other.transform.tag != "trigger") {
			print (transform.name + " / " + other.transform.tag);

			hitRoot = other.transform.root;
			// Comparing roots ignores colliders in this object's own hierarchy.
			if(thisRoot != hitRoot) {
				trigged = true;
			}	
		}
	}
	void OnTriggerExit(Collider other) {
		exit = true;
	}
}
