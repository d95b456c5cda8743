/*
 * Each frame it checks whether the car sits in this spot. It first looks up the Game and the car
 * by tag if they are missing. It then counts the "carsensor" objects whose positions fall inside
 * this object's collider bounds. Game.carParked is set true only when at least four are inside and
 * the car is nearly stopped.
 */
using UnityEngine;

public class CarParkingSpot : MonoBehaviour {
    bool parked;
    private Game gameScript;

    GameObject car;

    private GameObject[] sens;
    void Start()
    {


    }
    void Update()
    {
        if (!gameScript)
            gameScript = GameObject.FindGameObjectWithTag("game").GetComponent<Game>();
        if (!car)
            car = GameObject.FindGameObjectWithTag("car");
        int sayac = 0;
        if (car && gameScript)
        {
            Bounds bounds = this.gameObject.GetComponent<Collider>().bounds;
            // This searches the whole scene each frame, so every object tagged "carsensor" is
            // counted.
            sens = GameObject.FindGameObjectsWithTag("carsensor");

            foreach (GameObject car_sensor in sens)
            {
                if (bounds.Contains(car_sensor.transform.position))
                    sayac++;
            }
            float speed;
            if (sayac >= 4)
            {
                // Converts m/s to km/h, so the 0.5 limit is about 0.14 m/s.
                speed = car.GetComponent<Rigidbody>().velocity.magnitude * 3.6f;
                if (speed < 0.5f)
                {
                    gameScript.carParked = true;
                }


                else
                    gameScript.carParked = false;

            }
            else gameScript.carParked = false;

        }
    }
}
