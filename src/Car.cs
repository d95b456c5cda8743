/*
 * Controls feedback for the player's car. Each physics step sets exhaust emission from speed and
 * throttle. Each frame it casts four short rays from sensor objects, plays a beep for each hit,
 * and switches the turn, brake and back lights from the VehicleController inputs. Hitting an
 * obstacle with a listed tag, or anything whose root object is named "City", calls Crashed, which
 * sets a flag and reports to the Game component found by the "game" tag. Awake disables the script
 * outside the named scene but still runs Start, so that reference is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using EVP;

public class Car : MonoBehaviour
{
    /// <summary>
    /// NoSignal skips light switching in Update, NoSensor skips the rays and beeps, and NoEmiter
    /// skips exhaust emission.
    /// </summary>
    public bool NoSignal;
    public bool NoSensor;
    public bool NoSpeedometer;
    public bool NoEmiter;

    /// <summary>
    /// Compared with the loaded level name in Awake; in any other scene the script disables itself.
    /// </summary>
    public string SceneName = "Scene";

    /// <summary>
    /// Set by Crashed, LostObject, OutOfTime and Clear respectively.
    /// </summary>
    public bool lostObj;
    public bool crashed;
    public bool outOfTime;
    public bool clear;
    Game gameScript;
    /// <summary>
    /// Rigidbody speed times five, truncated to an int in FixedUpdate.
    /// </summary>
    public int carSpeed;
    public VehicleController vc;
    public ParticleSystem egzoz;
    public GameObject[] rightSignal = new GameObject[0];
    public GameObject[] leftSignal = new GameObject[0];
    public GameObject[] stopLight = new GameObject[0];
    public GameObject[] backLight = new GameObject[0];

    public GameObject rightSensor; 
    public GameObject leftSensor;
    public GameObject backRightSensor;
    public GameObject backLeftSensor;

    public AudioSource as_rightSensor;
    public AudioSource as_leftSensor;
    public AudioSource as_backRightSensor;
    public AudioSource as_backLeftSensor;

    public bool _rightSensor;
    public bool _leftSensor;
    public bool _backRightSensor;
    public bool _backLeftSensor;

    public AudioClip beep;

    /// <summary>
    /// Shared by all four ControlCollision calls, so after Update's calls they hold the back-left
    /// ray's result, and every beep uses that hitDis.
    /// </summary>
    public bool RayHit;
    public float hitDis;
    private RaycastHit hit;

 
    private void Awake()
    {
		if (Application.loadedLevelName != SceneName){
            this.enabled = false;
            // Start does not run on a disabled script, and Crashed and LostObject still need the game.
            Start();
		}
    }

    void Start()
    {
        gameScript = GameObject.FindGameObjectWithTag("game").GetComponent<Game>();
    }
    void FixedUpdate()
    {
        if (!NoEmiter)
            egzoz.emissionRate = carSpeed * vc.throttleInput;
        
        // The product is truncated: 3.7 m/s gives 18. Emission above uses last step's value.
        carSpeed = (int)(GetComponent<Rigidbody>().velocity.magnitude * 5);
    }


    void LightOn(GameObject[] lightArray, bool on)
    {
        foreach (GameObject light in lightArray)
        {
            light.SetActive(on);
        }
    }

    /// <summary>
    /// Activates every light in the array, waits two seconds, then deactivates them.
    /// </summary>
    IEnumerator Signal(GameObject[] lightArray)
    {
        foreach (GameObject light in lightArray)
        {
            if (!light.activeSelf)
                light.SetActive(true);
        }
        yield return new WaitForSeconds(2);
        foreach (GameObject light in lightArray)
        {
            if (light.activeSelf)
                light.SetActive(false);
        }
    }

    IEnumerator Beep(float second)
    {
        yield return new WaitForSeconds(2);
    }

    void Update()
    {
        if (!NoSensor)
        {
            // Each direction is diagonal in the sensor's local space, and each ray reaches 0.5
            // units.
            _rightSensor = ControlCollision(rightSensor, (Vector3.forward + Vector3.right), 0.5f);
            _leftSensor = ControlCollision(leftSensor, (Vector3.forward + Vector3.left), 0.5f);
            _backRightSensor = ControlCollision(backRightSensor, (Vector3.back + Vector3.right), 0.5f);
            _backLeftSensor = ControlCollision(backLeftSensor, (Vector3.back + Vector3.left), 0.5f);

            // The hit distance clamped to 0..1 is the volume scale, so a hit at 0.3 plays the beep
            // at 0.3 volume.
            if (_rightSensor && !as_rightSensor.isPlaying)
                as_rightSensor.PlayOneShot(beep, hitDis);

            if (_leftSensor && !as_leftSensor.isPlaying)
                as_leftSensor.PlayOneShot(beep, hitDis);

            if (_backRightSensor && !as_backRightSensor.isPlaying)
                as_backRightSensor.PlayOneShot(beep, hitDis);

            if (_backLeftSensor && !as_backLeftSensor.isPlaying)
                as_backLeftSensor.PlayOneShot(beep, hitDis);
        }

        if (!NoSignal)
        {
            // The sign of the steering input picks the side to blink; exactly zero turns both
            // sides off.
            if (vc.steerInput > 0)
                StartCoroutine(Signal(rightSignal));
            else if (vc.steerInput < 0)
                StartCoroutine(Signal(leftSignal));
            else if (vc.steerInput == 0)
            {
                LightOn(rightSignal, false);
                LightOn(leftSignal, false);
            }

            // The back lights are switched on and then off again whenever throttle is at least 0,
            // so they stay lit only for negative throttle: -1 stays on, 0.5 ends off.
            if (vc.throttleInput < 1)
                LightOn(backLight, true);

            // Stop lights stay lit only while brake input is positive.
            if (vc.brakeInput > 0)
                LightOn(stopLight, true);

            if (vc.throttleInput >= 0)
                LightOn(backLight, false);

            if (vc.brakeInput == 0)
                LightOn(stopLight, false);
        }
    }

    void OnCollisionEnter(Collision col)
    {
        string tag = col.gameObject.tag;
        string parentName = col.transform.root.name;

        // Collisions with objects carrying these tags count as crashes.
        if (tag == "cone" || tag == "ai" || tag == "baricade" || tag == "crate" || tag == "fence" || tag == "pole" || tag == "wall" || tag == "block" || tag == "pipe")
        {
            Crashed();
        }
        // Checked independently of the tag test, so one contact that matches both calls Crashed
        // twice.
        if (parentName == "City")
        {
            Crashed();
        }
    }

    public void Crashed()
    {
        crashed = true;
        gameScript.Crashed();
    }
    /// <summary>
    /// Called by Cargo when the cargo touches anything other than the trailer or a crate.
    /// </summary>
    public void LostObject()
    {

        lostObj = true;
        gameScript.CargoLost();
    }
    /// <summary>
    /// Unlike Crashed and LostObject, these two only set a flag and do not notify Game.
    /// </summary>
    public void OutOfTime()
    {
        outOfTime = true;
    }
    public void Clear()
    {
        clear = true;
    }
    bool ControlCollision(GameObject sensor, Vector3 yon, float Reach)
    {
        // Turns the local diagonal into world space so the ray follows the car's rotation.
        Vector3 forward = sensor.transform.TransformDirection(yon);

        Debug.DrawRay(sensor.transform.position, forward * Reach, Color.red);

        if (Physics.Raycast(sensor.transform.position, forward, out hit, Reach))
        {
            // Hits on objects tagged "trigger" do not set RayHit.
            if (hit.transform.tag != "trigger")
            {
                RayHit = true;
                
            }
        }
        else
            RayHit = false;

        // A distance of 0.42 stays 0.42, and anything above 1 becomes 1.
        hitDis = Mathf.Clamp(hit.distance, 0, 1);
        return RayHit;
    }
}
