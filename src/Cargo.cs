/*
 * Lowers the cargo's centre of mass and reports lost cargo to the car on any collision except with
 * a trailer or a crate.
 */
using UnityEngine;

public class Cargo : MonoBehaviour {
    Car carScript;
	void Awake () {
        // Puts the centre of mass 0.35 units below the local origin, making the cargo harder to
        // tip.
        GetComponent<Rigidbody>().centerOfMass = new Vector3(0, -0.35f, 0);
        carScript = GameObject.FindGameObjectWithTag("car").GetComponent<Car>();
    }

    // cargo isleri
    void OnCollisionEnter(Collision col)
    {
        string tag = col.gameObject.tag;

        if (tag != "trailer" && tag != "crate")
            carScript.LostObject();

    }
}
