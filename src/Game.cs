using UnityEngine;

/// <summary>
/// Holds the round on the object tagged "game". The first outcome ends it; later reports, which
/// the callers send every frame or contact, change nothing.
/// </summary>
public class Game : MonoBehaviour {

	// Set every frame by CarParkingSpot.
	public bool carParked;
	public string outcome;

	void Update () {
		if (carParked && End ("won: car parked"))
			GameObject.FindGameObjectWithTag ("car").GetComponent<Car> ().Clear ();
	}

	public void RedLight () {
		End ("lost: ran a red light");
	}

	public void Crashed () {
		End ("lost: crashed");
	}

	public void CargoLost () {
		End ("lost: cargo lost");
	}

	bool End (string result) {
		if (outcome != null)
			return false;
		outcome = result;
		print ("Round " + result);
		return true;
	}
}
