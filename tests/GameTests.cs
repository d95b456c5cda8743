/*
 * Runs the game's scripts in the in-memory engine under xUnit. The constructor clears the host and
 * adds the Game object tagged "game", and helpers build lights, the player car, obstacles, the
 * parking spot and the ad loader. Each test then runs frames with Host.Frame and hands in contacts
 * and clicks with SendMessage. Results are read from the scripts' fields, Game.outcome,
 * PlayerPrefs and the static state of the ad and Google Play classes. Where Host.Clear leaves that
 * state, a test compares differences or sets it first.
 */
using System;
using System.Linq;
using EVP;
using StartApp;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

// The stand-ins hold static state, so the tests run one at a time on a cleared scene.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test builds its scene as a level would hold it, runs frames and hands in the contacts and
// clicks that Unity's physics and UI would.
public class GameTests
{
	static readonly Texture lights = new Texture { name = "lights" };
	readonly Game game;

	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts on an empty scene with its
	/// own Game. loadedLevelName and Advertisement.isSupported are reset here because single tests
	/// change them and Host.Clear does not.
	/// </summary>
	public GameTests ()
	{
		Host.Clear ();
		Application.loadedLevelName = "Scene";
		Advertisement.isSupported = true;
		game = Obj ("Game", tag: "game").AddComponent<Game> ();
	}

	/// <summary>
	/// Parent first, then position: the setter stores the value relative to the parent, so x and z
	/// are world coordinates.
	/// </summary>
	static GameObject Obj (string name, GameObject parent = null, string tag = "Untagged", float x = 0, float z = 0)
	{
		GameObject g = new GameObject (name) { tag = tag };
		g.transform.parent = parent?.transform;
		g.transform.position = new Vector3 (x, 0, z);
		return g;
	}

	static Collider Body (GameObject root) => Obj ("body", root).AddComponent<Collider> ();

	static void Hit (GameObject target, GameObject other) => target.SendMessage ("OnCollisionEnter", new Collision { gameObject = other });

	// A light with two heads of lamps and the named triggers, as the older trafficLights and
	// TrafficLights expect them.
	static T Light<T, TTrigger> (params string[] triggers) where T : MonoBehaviour, new () where TTrigger : MonoBehaviour, new ()
	{
		GameObject light = Obj ("light");
		foreach (string head in new[] { "head1", "head2" }) {
			GameObject h = Obj (head, light);
			foreach (string lamp in new[] { "lightRED1", "lightREDsmall1", "lightYELLOW1", "lightGREEN1", "lightGREENsmall1", "dude1" })
				Obj (lamp, h).AddComponent<Renderer> ();
			foreach (string trigger in triggers)
				Obj (trigger, h).AddComponent<TTrigger> ();
		}
		// Awake runs inside AddComponent before these fields are set, and Start gets them on the
		// first frame. A changeInterval of 10 gives the ten-second cycle that AssertCycle checks.
		T script = light.AddComponent<T> ();
		dynamic fields = script;
		fields.lightsTexture = lights;
		fields.darkTexture = new Texture { name = "dark" };
		fields.redDudeTex = new Texture { name = "redDude" };
		fields.greenDudeTex = new Texture { name = "greenDude" };
		fields.changeInterval = 10;
		return script;
	}

	// Lit lamps of each head, their dudes' first letters, then traffic1RedOn and traffic2RedOn.
	static string State (dynamic light)
	{
		// For example, "RG gr 10" means head 1 shows red and head 2 green, head 1's dude texture
		// name starts with g and head 2's with r, and only traffic1RedOn is set.
		Transform[] heads = { light.traffic1, light.traffic2 };
		string lamps = string.Concat (heads.Select (h => string.Concat (new[] { "RED", "YELLOW", "GREEN" }
			.Where (c => h.FindChild ("light" + c + "1").GetComponent<Renderer> ().material.mainTexture == lights).Select (c => c[0]))));
		string dudes = string.Concat (heads.Select (h => h.FindChild ("dude1").GetComponent<Renderer> ().material.mainTexture.name[0]));
		return lamps + " " + dudes + " " + (light.traffic1RedOn ? 1 : 0) + (light.traffic2RedOn ? 1 : 0);
	}

	// Eleven one-second frames of a ten-second cycle; the yellow steps' flags differ between the two lights.
	static void AssertCycle (object light, string yellowFlags)
	{
		// Head 2 turns yellow at 4 s, the heads swap for 5 to 8 s, head 1 is yellow at 9 and 10 s,
		// and 11 s restarts the cycle. The callers pass "00" for TrafficLights and "11" for the
		// older light.
		string[] expected = { "RG gr 10", "RG gr 10", "RG gr 10", "RY gr " + yellowFlags, "GR rg 01", "GR rg 01", "GR rg 01", "GR rg 01",
			"YR rg " + yellowFlags, "YR rg " + yellowFlags, "RG gr 10" };
		// The Select is lazy, so Assert.Equal runs one one-second frame per expected entry while
		// it compares.
		Assert.Equal (expected, expected.Select (_ => { Host.Frame (1); return State (light); }));
	}

	/// <summary>
	/// One 0.1 s frame follows each enter, in the order given; no exit is sent.
	/// </summary>
	static void Cross (Transform head, Collider car, params string[] triggers)
	{
		foreach (string trigger in triggers) {
			head.FindChild (trigger).gameObject.SendMessage ("OnTriggerEnter", car);
			Host.Frame (0.1f);
		}
	}

	static TrafficLights Light () => Light<TrafficLights, TrigControl> ("trigger", "fronttrigger", "backtrigger");

	/// <summary>
	/// Unlike the example's car, the root has no Collider and the four lamps start inactive, so any
	/// lamp found active was switched on during a frame.
	/// </summary>
	static Car PlayerCar ()
	{
		GameObject root = Obj ("PlayerCar", tag: "car");
		root.AddComponent<Rigidbody> ();
		Car car = root.AddComponent<Car> ();
		car.vc = root.AddComponent<VehicleController> ();
		car.egzoz = Obj ("exhaust", root).AddComponent<ParticleSystem> ();
		car.beep = new AudioClip { name = "beep" };
		car.as_rightSensor = (car.rightSensor = Obj ("rightSensor", root, x: 1, z: 2)).AddComponent<AudioSource> ();
		car.as_leftSensor = (car.leftSensor = Obj ("leftSensor", root, x: -1, z: 2)).AddComponent<AudioSource> ();
		car.as_backRightSensor = (car.backRightSensor = Obj ("backRightSensor", root, x: 1, z: -2)).AddComponent<AudioSource> ();
		car.as_backLeftSensor = (car.backLeftSensor = Obj ("backLeftSensor", root, x: -1, z: -2)).AddComponent<AudioSource> ();
		GameObject[] lamps = new[] { "rightSignal", "leftSignal", "stopLight", "backLight" }.Select (n => Obj (n, root)).ToArray ();
		foreach (GameObject lamp in lamps)
			lamp.SetActive (false);
		(car.rightSignal, car.leftSignal, car.stopLight, car.backLight) = (new[] { lamps[0] }, new[] { lamps[1] }, new[] { lamps[2] }, new[] { lamps[3] });
		foreach (float x in new[] { -1f, 1f })
			foreach (float z in new[] { -2f, 2f })
				Obj ("carsensor", root, "carsensor", x, z);
		return car;
	}

	/// <summary>
	/// The 0.2 box spans x -1.4 to -1.2 and z -2.4 to -2.2, just outside the back left sensor at
	/// (-1, -2) and far from the others.
	/// </summary>
	static void Obstacle (string tag) => Obj ("obstacle", tag: tag, x: -1.3f, z: -2.3f).AddComponent<Collider> ().size = new Vector3 (0.2f, 0.2f, 0.2f);

	/// <summary>
	/// The box spans x 8 to 12 and z 7 to 13. A car at (10, 0, 10) has all four corner sensors, at
	/// x 9 to 11 and z 8 to 12, inside it; a sensor at the origin is outside.
	/// </summary>
	static CarParkingSpot Spot ()
	{
		GameObject spot = Obj ("spot", x: 10, z: 10);
		spot.AddComponent<Collider> ().size = new Vector3 (4, 2, 6);
		return spot.AddComponent<CarParkingSpot> ();
	}

	static AdLoader Ads ()
	{
		GameObject loader = Obj ("AdLoader");
		loader.AddComponent<UnityADLoader> ();
		AdLoader ads = loader.AddComponent<AdLoader> ();
		Host.Frame (0.1f);
		return ads;
	}

	[Fact]
	public void TwoHeadTrafficLightCyclesItsPhases ()
	{
		AssertCycle (Light (), "00");
	}

	[Fact]
	public void RunningARedLightLosesTheRound ()
	{
		// After a 0.1 s frame head 1 is red, and a forward crossing by a bare collider under a
		// "car" root loses the round.
		TrafficLights light = Light ();
		Host.Frame (0.1f);
		Cross (light.traffic1, Body (Obj ("PlayerCar", tag: "car")), "fronttrigger", "trigger", "backtrigger");
		Assert.Equal ("lost: ran a red light", game.outcome);
	}

	[Fact]
	public void GreenOrBackwardCrossingReportsNothing ()
	{
		TrafficLights light = Light ();
		Host.Frame (0.1f);
		Collider car = Body (Obj ("PlayerCar", tag: "car"));
		Cross (light.traffic2, car, "fronttrigger", "trigger", "backtrigger");
		Cross (light.traffic1, car, "backtrigger", "trigger", "fronttrigger");
		Assert.Null (game.outcome);
	}

	[Fact]
	public void AICarStopsOnRedUnlessBackwardAndRunsOnGreen ()
	{
		TrafficLights light = Light ();
		GameObject ai = Obj ("AICar", tag: "ai");
		VehicleController vc = ai.AddComponent<VehicleController> ();
		ai.AddComponent<AICarScript> ();
		Collider body = Body (ai);
		Host.Frame (0.1f);
		string Drive (TrigControl trigger)
		{
			trigger.gameObject.SendMessage ("OnTriggerEnter", body);
			Host.Frame (0.1f);
			trigger.gameObject.SendMessage ("OnTriggerExit", body);
			return vc.throttleInput + "/" + vc.brakeInput;
		}
		// Head 1 is red and head 2 green: the AI brakes at head 1's triggers and drives at head
		// 2's front trigger. After the player's body passes head 1 backwards, from backtrigger to
		// trigger, the same front trigger lets the AI drive.
		Assert.Equal ("0/1", Drive (light.trigger1));
		Assert.Equal ("1/0", Drive (light.trigger2front));
		Assert.Equal ("0/1", Drive (light.trigger1front));
		Cross (light.traffic1, Body (Obj ("PlayerCar", tag: "car")), "backtrigger", "trigger");
		Assert.Equal ("1/0", Drive (light.trigger1front));
	}

	[Fact]
	public void OlderTrafficLightCyclesAndItsTriggerFollowsContacts ()
	{
		trafficLights light = Light<trafficLights, triggerControl> ("trigger");
		// The older light sets both red flags in its yellow steps, and its trigger follows enter
		// and exit at once, with no frame between.
		AssertCycle (light, "11");
		Collider car = Body (Obj ("PlayerCar", tag: "car"));
		light.trigger1.gameObject.SendMessage ("OnTriggerEnter", car);
		Assert.True (light.trigger1.trigged);
		light.trigger1.gameObject.SendMessage ("OnTriggerExit", car);
		Assert.False (light.trigger1.trigged);
	}

	[Fact]
	public void ParkingSensorBeepsNearAnObstacle ()
	{
		Car car = PlayerCar ();
		Obstacle ("Untagged");
		Host.Frame (0.1f);
		Assert.Equal (car.beep, car.as_backLeftSensor.playedClip);
		// The expected volume is 0.2 times √2, about 0.283, checked to three places; the front
		// right sensor, far from the box, plays nothing.
		Assert.Equal (0.2 * Math.Sqrt (2), car.as_backLeftSensor.playedVolume, 3);
		Assert.Null (car.as_rightSensor.playedClip);
	}

	[Fact]
	public void SensorsIgnoreTriggersAndCanBeTurnedOff ()
	{
		Car car = PlayerCar ();
		// A box tagged "trigger" draws no beep, and neither does an untagged one once NoSensor is
		// set before the next frame.
		Obstacle ("trigger");
		Host.Frame (0.1f);
		Obstacle ("Untagged");
		car.NoSensor = true;
		Host.Frame (0.1f);
		Assert.Null (car.as_backLeftSensor.playedClip);
	}

	[Fact]
	public void LightsFollowTheControls ()
	{
		Car car = PlayerCar ();
		(car.vc.steerInput, car.vc.brakeInput, car.vc.throttleInput) = (1, 1, -1);
		// Steering right with brake and reverse throttle lights the right signal, stop light and
		// back light but not the left signal. Forward throttle with no steer or brake then leaves
		// all four off.
		Host.Frame (0.1f);
		Assert.Equal ("True False True True", string.Join (" ", new[] { car.rightSignal, car.leftSignal, car.stopLight, car.backLight }.Select (l => l[0].activeSelf)));
		(car.vc.steerInput, car.vc.brakeInput, car.vc.throttleInput) = (0, 0, 1);
		Host.Frame (0.1f);
		Assert.DoesNotContain (new[] { car.rightSignal, car.leftSignal, car.stopLight, car.backLight }, l => l[0].activeSelf);
	}

	[Fact]
	public void SignalGoesOffTwoSecondsAfterSteering ()
	{
		Car car = PlayerCar ();
		car.vc.steerInput = -1;
		Host.Frame (0.1f);
		// NoSignal is set after one steering frame: the left signal is still on 1.6 s in and off
		// 2.6 s in.
		car.NoSignal = true;
		Host.Frame (1.5f);
		Assert.True (car.leftSignal[0].activeSelf);
		Host.Frame (1);
		Assert.False (car.leftSignal[0].activeSelf);
	}

	[Fact]
	public void SpeedAndExhaustFollowTheCar ()
	{
		Car car = PlayerCar ();
		car.GetComponent<Rigidbody> ().velocity = new Vector3 (3.7f, 0, 0);
		car.vc.throttleInput = 0.5f;
		Host.Frame (0.02f);
		Host.Frame (0.02f);
		// 3.7 m/s at half throttle over two 0.02 s frames gives carSpeed 18 and emission 9. With
		// NoEmiter set, full throttle leaves the emission at 9.
		Assert.Equal (18, car.carSpeed);
		Assert.Equal (9, car.egzoz.emissionRate);
		car.NoEmiter = true;
		car.vc.throttleInput = 1;
		Host.Frame (0.02f);
		Assert.Equal (9, car.egzoz.emissionRate);
	}

	[Fact]
	public void CrashEndsTheRound ()
	{
		Car car = PlayerCar ();
		Host.Frame (0.1f);
		Hit (car.gameObject, Obj ("cone", tag: "cone"));
		Assert.True (car.crashed);
		Assert.Equal ("lost: crashed", game.outcome);
	}

	[Fact]
	public void OnlyObstaclesAndTheCityCrash ()
	{
		Car car = PlayerCar ();
		Host.Frame (0.1f);
		Hit (car.gameObject, Obj ("road"));
		Assert.False (car.crashed);
		Hit (car.gameObject, Obj ("house", Obj ("City")));
		Assert.True (car.crashed);
	}

	[Fact]
	public void LostCargoEndsTheRoundFirst ()
	{
		Car car = PlayerCar ();
		GameObject crate = Obj ("crate", tag: "crate");
		crate.AddComponent<Rigidbody> ();
		crate.AddComponent<Cargo> ();
		// The value is in place before any frame, so it comes from Awake, which AddComponent runs.
		Assert.Equal (-0.35f, crate.GetComponent<Rigidbody> ().centerOfMass.y);
		Host.Frame (0.1f);
		Hit (crate, Obj ("trailer", tag: "trailer"));
		Hit (crate, Obj ("crate2", tag: "crate"));
		Assert.False (car.lostObj);
		Hit (crate, Obj ("road"));
		// Trailer and crate contacts keep the cargo and the road loses it. The cone crash after
		// that leaves the first outcome in place, since Game keeps only its first.
		Hit (car.gameObject, Obj ("cone", tag: "cone"));
		Assert.True (car.lostObj);
		Assert.Equal ("lost: cargo lost", game.outcome);
	}

	[Fact]
	public void ParkingInTheSpotClearsTheRound ()
	{
		Car car = PlayerCar ();
		Spot ();
		car.transform.position = new Vector3 (10, 0, 10);
		// Two frames pass before the check: carParked is set during a frame, and Game.Update acts
		// on it.
		Host.Frame (0.1f);
		Host.Frame (0.1f);
		Assert.Equal ("won: car parked", game.outcome);
		Assert.True (car.clear);
	}

	[Fact]
	public void FewerSensorsOrAMovingCarDoNotPark ()
	{
		Car car = PlayerCar ();
		Spot ();
		car.transform.position = new Vector3 (10, 0, 10);
		// One corner moved to the origin leaves the spot. Moved back to (9, 0, 8) it is inside
		// again, but a car moving at 1 m/s still does not park.
		GameObject.FindGameObjectsWithTag ("carsensor")[0].transform.position = new Vector3 (0, 0, 0);
		Host.Frame (0.1f);
		Assert.False (game.carParked);
		GameObject.FindGameObjectsWithTag ("carsensor")[0].transform.position = new Vector3 (9, 0, 8);
		car.GetComponent<Rigidbody> ().velocity = new Vector3 (0, 0, 1);
		Host.Frame (0.1f);
		Host.Frame (0.1f);
		Assert.Null (game.outcome);
	}

	[Fact]
	public void CarOnlyRunsInItsOwnScene ()
	{
		// Under "Menu" the car keeps speed 0 and its signal off, yet a crash still ends the round.
		Application.loadedLevelName = "Menu";
		Car car = PlayerCar ();
		car.vc.steerInput = 1;
		car.GetComponent<Rigidbody> ().velocity = new Vector3 (4, 0, 0);
		Host.Frame (0.1f);
		Assert.Equal (0, car.carSpeed);
		Assert.False (car.rightSignal[0].activeSelf);
		Hit (car.gameObject, Obj ("cone", tag: "cone"));
		Assert.Equal ("lost: crashed", game.outcome);
	}

	[Fact]
	public void ContactTriggerSeesOtherRootsOnly ()
	{
		GameObject barrier = Obj ("barrier");
		TriggerControl trigger = Obj ("sensor", barrier).AddComponent<TriggerControl> ();
		Host.Frame (0.1f);
		// A collider under the trigger's own root and one tagged "trigger" leave trigged false; a
		// car's body sets it, and its exit sets exit.
		trigger.gameObject.SendMessage ("OnTriggerEnter", Body (barrier));
		trigger.gameObject.SendMessage ("OnTriggerEnter", Obj ("zone", tag: "trigger").AddComponent<Collider> ());
		Assert.False (trigger.trigged);
		Collider car = Body (Obj ("PlayerCar", tag: "car"));
		trigger.gameObject.SendMessage ("OnTriggerEnter", car);
		Assert.True (trigger.trigged);
		trigger.gameObject.SendMessage ("OnTriggerExit", car);
		Assert.True (trigger.exit);
	}

	[Fact]
	public void InterstitialsAlternateNetworks ()
	{
		AdLoader ads = Ads ();
		// The counters are static and never cleared, so the test compares differences. Three calls
		// give one network two interstitials and the other one, and AdMob is loaded again after
		// the first.
		int admob = GoogleMobileAd.interstitialsShown, startapp = StartAppWrapper.adsShown;
		ads.ShowAD ();
		Assert.True (GoogleMobileAd.IsInterstitialReady);
		ads.ShowAD ();
		ads.ShowAD ();
		Assert.Equal ((admob + 2, startapp + 1), (GoogleMobileAd.interstitialsShown, StartAppWrapper.adsShown));
	}

	[Fact]
	public void BannerUsesTheOtherNetworkOneAtATime ()
	{
		AdLoader ads = Ads ();
		// Before any interstitial the banner is AdMob's. After one it is StartApp's, at the top,
		// with AdMob's hidden, and HideBanner takes it down.
		ads.ShowBanner ();
		Assert.True (GoogleMobileAd.banner.IsOnScreen);
		Assert.Null (StartAppWrapper.banner);
		ads.ShowAD ();
		ads.ShowBanner ();
		Assert.False (GoogleMobileAd.banner.IsOnScreen);
		Assert.Equal (StartAppWrapper.BannerPosition.TOP, StartAppWrapper.banner);
		ads.HideBanner ();
		Assert.Null (StartAppWrapper.banner);
	}

	[Fact]
	public void AdButtonSendsItsMethodToTheAdLoader ()
	{
		AdLoader ads = Ads ();
		UnityADsMessage button = Obj ("button").AddComponent<UnityADsMessage> ();
		button.methodName = "ShowAD";
		Host.Frame (0.1f);
		button.gameObject.SendMessage ("OnClick");
		Assert.True (ads.admob);
	}

	[Fact]
	public void FinishedRewardedVideoAddsTheRewardOnce ()
	{
		GameObject moreGame = Obj ("MoreGame"), moreScore = Obj ("MoreScore");
		PlayerPrefs.SetFloat ("MaxScore1", 200000);
		UnityADLoader unityAds = Ads ().GetComponent<UnityADLoader> ();
		unityAds.ShowRewardedAD ();
		Host.Frame (0.1f);
		unityAds.ShowNonRewardedAD ();
		Host.Frame (0.1f);
		Assert.Equal (350000, PlayerPrefs.GetFloat ("MaxScore1"));
		Assert.True (moreGame.activeSelf && moreScore.activeSelf);
	}

	[Fact]
	public void NoAdReadyHidesTheButtonsAndGivesNoReward ()
	{
		(Advertisement.isSupported, Advertisement.initialized) = (false, false);
		// With Unity Ads unsupported and uninitialized, the rewarded show earns nothing: MaxScore1
		// stays 0 and MoreGame is switched off.
		GameObject moreGame = Obj ("MoreGame");
		Ads ().GetComponent<UnityADLoader> ().ShowRewardedAD ();
		Host.Frame (0.1f);
		Assert.Equal (0, PlayerPrefs.GetFloat ("MaxScore1"));
		Assert.False (moreGame.activeSelf);
	}

	[Fact]
	public void GooglePlaySignInConnectsAndTheButtonToggles ()
	{
		// The connection state is static, so it is set to disconnected first. One frame connects,
		// the button press disconnects, and Connect connects again.
		GooglePlayConnection.state = GPConnectionState.STATE_DISCONNECTED;
		Obj ("GooglePlay").AddComponent<GooglePlayService> ();
		LeaderBoardController board = Obj ("LeaderBoard").AddComponent<LeaderBoardController> ();
		Host.Frame (0.1f);
		Assert.Equal (GPConnectionState.STATE_CONNECTED, GooglePlayConnection.state);
		board.gameObject.SendMessage ("ConncetButtonPress");
		Assert.Equal (GPConnectionState.STATE_DISCONNECTED, GooglePlayConnection.state);
		board.Connect ();
		Assert.Equal (GPConnectionState.STATE_CONNECTED, GooglePlayConnection.state);
	}

	[Theory]
	[InlineData (0, "START")]
	[InlineData (100000, "100000")]
	[InlineData (300000, "250000")]
	[InlineData (500000, "500000")]
	[InlineData (750000, "750000")]
	[InlineData (1000000, "1000000")]
	public void ScorePicksOneAchievementTier (float score, string tier)
	{
		// Each score reports one tier: 300000 falls back to 250000, while 100000, 500000, 750000
		// and 1000000 match their own tier and 0 reports START.
		PlayerPrefs.SetFloat ("MaxScore1", score);
		Obj ("LeaderBoard").AddComponent<LeaderBoardController> ().Connect ();
		Assert.Equal ("YOUR_ACHIEVEMENT_ID_" + tier, SA_Singleton<GooglePlayManager>.instance.reportedAchievement);
	}

	[Fact]
	public void ScoreIsSentRoundedUpAndTheListsOpen ()
	{
		PlayerPrefs.SetFloat ("MaxScore1", 1234.2f);
		LeaderBoardController board = Obj ("LeaderBoard").AddComponent<LeaderBoardController> ();
		board.SendScore ();
		board.OpenUI ();
		board.showAchievement ();
		GooglePlayManager manager = SA_Singleton<GooglePlayManager>.instance;
		Assert.Equal (1235, manager.GetLeaderBoard ("YOUR_LEADERBOARD_ID").score);
		Assert.Equal ("YOUR_LEADERBOARD_ID", manager.shownLeaderBoard);
		Assert.True (manager.achievementsShown);
	}
}
