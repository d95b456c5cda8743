/*
 * Forwards a click to the object named AdLoader by sending methodName, ignoring a missing
 * receiver.
 */
using UnityEngine;

public class UnityADsMessage : MonoBehaviour {

    GameObject reciever;
    public string methodName;

    void Update()
    {
        if (!reciever)
        {
            reciever = GameObject.Find("AdLoader");
        }
    }

    void OnClick()
    {
        reciever.SendMessage(methodName, SendMessageOptions.DontRequireReceiver);
    }
}
