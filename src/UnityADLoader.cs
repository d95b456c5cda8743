/*
 * Shows Unity Ads and grants a score reward for finished rewarded videos, and the object survives
 * scene loads. ShowAD only records the zone and, through the callback, the result text. Update
 * polls these each frame, adds 150000 to MaxScore1 after a finished rewarded video, then
 * overwrites the result so the reward applies once. It also looks up MoreGame and MoreScore by
 * name until found and shows them only while the default zone is ready.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class UnityADLoader : MonoBehaviour {

    public string androidID;
    public string iosID;
    public string deviceID;

    GameObject moreScore;
    GameObject moreGame;

    string _result;
    string currentZoneID;

    void Awake()
    {
        if (Advertisement.isSupported)
        {
            Advertisement.allowPrecache = true;
            Advertisement.Initialize(androidID, false);

        }
        else
        {
            Debug.Log("Platform not supported");
        }
        
        DontDestroyOnLoad(gameObject);
    }

    void ShowAD(string zone)
    {
        currentZoneID = zone;

        var options = new ShowOptions
        {
            pause = true,
            resultCallback = result => {
                _result = result.ToString ();
                }
        };

        Advertisement.Show(zone, options);
    }

    public void ShowNonRewardedAD()
    {
        ShowAD(null);
    }

    public void ShowRewardedAD()
    {
        ShowAD("rewardedVideoZone");
    }

    void Update()
    {
        if(!moreGame)
        {
            moreGame = GameObject.Find("MoreGame");
        }
        if (!moreScore)
        {
            moreScore = GameObject.Find("MoreScore");
        }

        if (moreGame)
        {
            moreGame.SetActive(Advertisement.isReady(null));
        }

        if (moreScore)
        {
            moreScore.SetActive(Advertisement.isReady(null));
        }

        if (currentZoneID == "rewardedVideoZone" && _result == "Finished")
        {
            PlayerPrefs.SetFloat ("MaxScore1", PlayerPrefs.GetFloat ("MaxScore1")  + 150000f);
            PlayerPrefs.Save () ;
            _result = "blank";
        }
    }


}
