using UnityEngine;
using EVP;

/// <summary>
/// Sits on the root of an "ai"-tagged car and drives its own VehicleController; TrigControl calls it.
/// </summary>
public class AICarScript : MonoBehaviour {

	public void Stop () {
		Drive (0, 1);
	}

	public void Run () {
		Drive (1, 0);
	}

	void Drive (float throttle, float brake) {
		VehicleController vc = GetComponent<VehicleController> ();
		vc.throttleInput = throttle;
		vc.brakeInput = brake;
	}
}
