// The start: plays Unity's part for one level of the game through the UnityEngine stand-in. It
// builds the scene, runs frames, hands in what the player, Unity's physics and its UI would, and
// prints what the scripts did; every outcome comes from the scripts themselves.
using System;
using System.Linq;
using EVP;
using StartApp;
using UnityEngine;

static class Program
{
	static readonly Texture lit = new Texture { name = "lit" }, dark = new Texture { name = "dark" };
	static readonly Texture redDude = new Texture { name = "red dude" }, greenDude = new Texture { name = "green dude" };
	static Game game;
	static Car car;
	static GameObject crate;
	static GameObject wall;
	static TrafficLights light;
	static trafficLights oldLight;
	static VehicleController aiCar;
	static TriggerControl gate;
	static AdLoader ads;
	static UnityADsMessage rewardButton;
	static LeaderBoardController board;

	static GameObject Obj (string name, GameObject parent = null, string tag = "Untagged", float x = 0, float z = 0)
	{
		GameObject g = new GameObject (name) { tag = tag };
		// Parenting comes first because the position setter stores the value relative to the
		// parent, so x and z are world coordinates and a child left at the defaults sits at the
		// world origin, not on its parent.
		g.transform.parent = parent?.transform;
		g.transform.position = new Vector3 (x, 0, z);
		return g;
	}

	// A traffic light with two heads, its lamps and the named triggers, at x.
	static T Light<T, TTrigger> (float x, params string[] triggers) where T : MonoBehaviour, new () where TTrigger : MonoBehaviour, new ()
	{
		GameObject root = Obj ("TrafficLight", x: x);
		foreach (string head in new[] { "head1", "head2" }) {
			GameObject h = Obj (head, root);
			foreach (string lamp in new[] { "lightRED1", "lightREDsmall1", "lightYELLOW1", "lightGREEN1", "lightGREENsmall1", "dude1" })
				Obj (lamp, h).AddComponent<Renderer> ();
			foreach (string trigger in triggers)
				Obj (trigger, h).AddComponent<TTrigger> ();
		}
		// AddComponent runs Awake before these fields are set, and Start sees them on the first
		// frame. dynamic sets them by name on either light type, so a field that T lacks fails
		// only at run time.
		dynamic script = root.AddComponent<T> ();
		(script.lightsTexture, script.darkTexture, script.redDudeTex, script.greenDudeTex, script.changeInterval) = (lit, dark, redDude, greenDude, 10f);
		return script;
	}

	// One level as it would hold the scripts.
	static void Build ()
	{
		// Host.Clear leaves the static state of the ad and Google Play classes alone, so their
		// counts carry over from one Build to the next.
		Host.Clear ();
		Application.loadedLevelName = "Scene";
		game = Obj ("Game", tag: "game").AddComponent<Game> ();

		GameObject root = Obj ("PlayerCar", tag: "car");
		root.AddComponent<Rigidbody> ();
		// Half sizes of 1.1 and 2.1 hold every sensor at x ±1, z ±2. Physics.Raycast skips a box
		// that holds the ray's origin, so this box never answers the car's own sensors.
		root.AddComponent<Collider> ().size = new Vector3 (2.2f, 1, 4.2f);
		car = root.AddComponent<Car> ();
		car.vc = root.AddComponent<VehicleController> ();
		car.egzoz = Obj ("Exhaust", root, z: -2).AddComponent<ParticleSystem> ();
		car.beep = new AudioClip { name = "beep" };
		car.as_rightSensor = (car.rightSensor = Obj ("RightSensor", root, x: 1, z: 2)).AddComponent<AudioSource> ();
		car.as_leftSensor = (car.leftSensor = Obj ("LeftSensor", root, x: -1, z: 2)).AddComponent<AudioSource> ();
		car.as_backRightSensor = (car.backRightSensor = Obj ("BackRightSensor", root, x: 1, z: -2)).AddComponent<AudioSource> ();
		car.as_backLeftSensor = (car.backLeftSensor = Obj ("BackLeftSensor", root, x: -1, z: -2)).AddComponent<AudioSource> ();
		car.rightSignal = new[] { Obj ("RightSignal", root) };
		car.leftSignal = new[] { Obj ("LeftSignal", root) };
		car.stopLight = new[] { Obj ("StopLight", root) };
		car.backLight = new[] { Obj ("BackLight", root) };
		foreach (float x in new[] { -1f, 1f })
			foreach (float z in new[] { -2f, 2f })
				Obj ("CarSensor", root, "carsensor", x, z);

		crate = Obj ("Crate", tag: "crate", z: -3);
		crate.AddComponent<Rigidbody> ();
		crate.AddComponent<Cargo> ();
		// The box spans x 8 to 12 and z 7 to 13. With the car at (10, 0, 10), its four "carsensor"
		// corners, at x 9 to 11 and z 8 to 12, all fall inside.
		GameObject spot = Obj ("ParkingSpot", x: 10, z: 10);
		spot.AddComponent<Collider> ().size = new Vector3 (4, 2, 6);
		spot.AddComponent<CarParkingSpot> ();
		wall = Obj ("Wall", tag: "wall", z: -30);
		wall.AddComponent<Collider> ().size = new Vector3 (0.2f, 0.2f, 0.2f);

		light = Light<TrafficLights, TrigControl> (30, "trigger", "fronttrigger", "backtrigger");
		GameObject ai = Obj ("AICar", tag: "ai", x: -20);
		aiCar = ai.AddComponent<VehicleController> ();
		ai.AddComponent<AICarScript> ();
		ai.AddComponent<Collider> ();
		oldLight = Light<trafficLights, triggerControl> (60, "trigger");
		// The sensor sits on a child of "Gate"; ContactTriggerSeesOtherRootsOnly shows that a
		// collider under the trigger's own root does not set trigged.
		gate = Obj ("GateSensor", Obj ("Gate", x: -40)).AddComponent<TriggerControl> ();

		GameObject loader = Obj ("AdLoader");
		ads = loader.AddComponent<AdLoader> ();
		loader.AddComponent<UnityADLoader> ();
		Obj ("MoreGame");
		Obj ("MoreScore");
		rewardButton = Obj ("RewardButton").AddComponent<UnityADsMessage> ();
		rewardButton.methodName = "ShowRewardedAD";
		Obj ("GooglePlay").AddComponent<GooglePlayService> ();
		board = Obj ("LeaderBoard").AddComponent<LeaderBoardController> ();
	}

	/// <summary>
	/// Throws if the head lacks that child or the lamp has no texture yet, so the lights need a
	/// frame first.
	/// </summary>
	static string Tex (Transform head, string lamp) => head.FindChild (lamp).GetComponent<Renderer> ().material.mainTexture.name;

	/// <summary>
	/// At 1 s of a cycle this prints "head 1: RED, green dude, redOn True; head 2: GREEN, red dude,
	/// redOn False", the state the tests write as "RG gr 10".
	/// </summary>
	static string Heads (Transform head1, Transform head2, bool red1, bool red2) =>
		string.Join ("; ", new[] { (head1, red1), (head2, red2) }.Select ((h, i) => $"head {i + 1}: "
			+ string.Join ("+", new[] { "RED", "YELLOW", "GREEN" }.Where (c => Tex (h.Item1, "light" + c + "1") == "lit"))
			+ $", {Tex (h.Item1, "dude1")}, redOn {h.Item2}"));

	static void Enter (Component trigger, Collider other) => trigger.gameObject.SendMessage ("OnTriggerEnter", other);

	static void Hit (GameObject target, GameObject other) => target.SendMessage ("OnCollisionEnter", new Collision { gameObject = other });

	/// <summary>
	/// Prints which first lamps of the four arrays are active after one 0.1 s frame; here these
	/// lamps start active, unlike the tests' car.
	/// </summary>
	static void Drive (float steer, float brake, float throttle, string what)
	{
		(car.vc.steerInput, car.vc.brakeInput, car.vc.throttleInput) = (steer, brake, throttle);
		Host.Frame (0.1f);
		GameObject[] on = new[] { car.rightSignal, car.leftSignal, car.stopLight, car.backLight }.Select (l => l[0]).Where (l => l.activeSelf).ToArray ();
		Console.WriteLine ($"{what}: lights on: {string.Join (", ", on.Select (l => l.name))}");
	}

	static void Main ()
	{
		Build ();
		Console.WriteLine ("== Traffic lights over one 10 s cycle (TrafficLights, then the older trafficLights)");
		// Eleven frames cover the ten-second cycle and one step more: head 2 turns yellow at 4 s,
		// the heads swap for 5 to 8 s, head 1 is yellow at 9 and 10 s, and 11 s matches 1 s.
		for (int second = 1; second <= 11; second++) {
			Host.Frame (1);
			Console.WriteLine ($"{second,2} s  new {Heads (light.traffic1, light.traffic2, light.traffic1RedOn, light.traffic2RedOn)}");
			Console.WriteLine ($"      old {Heads (oldLight.traffic1, oldLight.traffic2, oldLight.traffic1RedOn, oldLight.traffic2RedOn)}");
		}

		Console.WriteLine ("== AI car at the TrafficLights light");
		// At 11 s head 1 is red and head 2 green, as the labels say; each trigger gets an enter, a
		// 0.1 s frame and an exit.
		foreach ((TrigControl trigger, string where) in new[] { (light.trigger1, "head 1 (red)"), (light.trigger2, "head 2 (green)") }) {
			Enter (trigger, aiCar.GetComponent<Collider> ());
			Host.Frame (0.1f);
			trigger.gameObject.SendMessage ("OnTriggerExit", aiCar.GetComponent<Collider> ());
			Console.WriteLine ($"in {where}'s trigger: throttle {aiCar.throttleInput}, brake {aiCar.brakeInput}");
		}

		Console.WriteLine ("== Triggers");
		Collider body = car.GetComponent<Collider> ();
		Enter (oldLight.trigger1, body);
		Console.Write ($"older triggerControl trigged on enter {oldLight.trigger1.trigged}");
		oldLight.trigger1.gameObject.SendMessage ("OnTriggerExit", body);
		Console.WriteLine ($", after exit {oldLight.trigger1.trigged}");
		Enter (gate, body);
		gate.gameObject.SendMessage ("OnTriggerExit", body);
		Console.WriteLine ($"TriggerControl trigged {gate.trigged}, exit {gate.exit}");

		Console.WriteLine ("== Player car");
		// The 0.2 box then spans x -1.4 to -1.2 and z -2.4 to -2.2, just beyond the back left
		// sensor at (-1, -2). For this placement the tests expect a beep at volume 0.2 times the
		// square root of 2, about 0.283.
		wall.transform.position = new Vector3 (-1.3f, 0, -2.3f);
		Host.Frame (0.1f);
		Console.WriteLine ($"wall behind the back left sensor: it plays {car.as_backLeftSensor.playedClip?.name} at volume {car.as_backLeftSensor.playedVolume:0.000}");
		wall.transform.position = new Vector3 (0, 0, -30);
		Drive (1, 0, 1, "steering right");
		Drive (0, 1, 0, "braking");
		Drive (0, 0, -1, "reversing");
		// SpeedAndExhaustFollowTheCar shows 3.7 m/s giving carSpeed 18; the extra 0.02 s frame
		// below matches that test's second frame.
		car.GetComponent<Rigidbody> ().velocity = new Vector3 (3.7f, 0, 0);
		Drive (0, 0, 1, "driving at 3.7 m/s");
		Host.Frame (0.02f);
		Console.WriteLine ($"carSpeed {car.carSpeed}, exhaust emission {car.egzoz.emissionRate}");

		Console.WriteLine ("== Ads");
		// Earlier frames already ran AdLoader's Start. Per the tests, interstitials are split
		// between AdMob and StartApp, and the banner's network follows the interstitials shown
		// before it.
		ads.ShowAD ();
		ads.ShowAD ();
		ads.ShowBanner ();
		Console.WriteLine ($"interstitials shown: AdMob {GoogleMobileAd.interstitialsShown}, StartApp {StartAppWrapper.adsShown}; AdMob banner on screen {GoogleMobileAd.banner.IsOnScreen}, StartApp banner {StartAppWrapper.banner?.ToString () ?? "none"}");
		rewardButton.gameObject.SendMessage ("OnClick");
		Host.Frame (0.1f);
		Console.WriteLine ($"rewarded video clicked: MaxScore1 {PlayerPrefs.GetFloat ("MaxScore1")}, MoreGame shown {GameObject.Find ("MoreGame") != null}");

		Console.WriteLine ("== Google Play");
		// Connect reports a tier chosen from MaxScore1, and SendScore submits the score rounded
		// up; the GooglePlayManager singleton survives Host.Clear.
		board.Connect ();
		board.SendScore ();
		board.OpenUI ();
		board.showAchievement ();
		GooglePlayManager manager = SA_Singleton<GooglePlayManager>.instance;
		Console.WriteLine ($"{GooglePlayConnection.state}; achievement {manager.reportedAchievement}; score sent {manager.GetLeaderBoard (manager.shownLeaderBoard).score} to {manager.shownLeaderBoard}; achievements shown {manager.achievementsShown}");

		Console.WriteLine ("== Rounds, each in a fresh scene");
		// Game keeps only the first outcome, so each round needs a new scene; the frame after each
		// Build runs Start on the new scripts before any contact.
		Build ();
		Host.Frame (0.1f);
		Console.Write ("crossing head 1 of the TrafficLights light on red: ");
		// Front, middle, back is a forward crossing of head 1 while it is red at 0.1 s; the tests
		// show that a green head or the reverse order reports nothing.
		foreach (string trigger in new[] { "fronttrigger", "trigger", "backtrigger" }) {
			Enter (light.traffic1.FindChild (trigger), car.GetComponent<Collider> ());
			Host.Frame (0.1f);
		}
		Build ();
		Host.Frame (0.1f);
		Console.Write ("hitting a cone: ");
		Hit (car.gameObject, Obj ("Cone", tag: "cone"));
		Build ();
		Host.Frame (0.1f);
		Console.Write ("the crate falls on the road: ");
		Hit (crate, Obj ("Road"));
		Build ();
		// No frame runs before the car is moved into the spot; the tests likewise run two frames
		// before the parked outcome is set.
		Console.Write ("stopping in the parking spot: ");
		car.transform.position = new Vector3 (10, 0, 10);
		Host.Frame (0.1f);
		Host.Frame (0.1f);
		Console.WriteLine ($"parked: Game.carParked {game.carParked}, Car.clear {car.clear}");
	}
}
