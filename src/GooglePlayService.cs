/*
 * Starts a Google Play connection on scene start unless one is already connected.
 */
using UnityEngine;

public class GooglePlayService : MonoBehaviour {

	void Start () {
	    if(GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED) {
            SA_Singleton<GooglePlayConnection>.instance.connect();
        }
	}
}
