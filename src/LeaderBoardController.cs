/*
 * Reports Google Play achievements and a leaderboard score from the float stored under MaxScore1,
 * which UnityADLoader also raises after a finished rewarded video. Connect requests a connection
 * and then reports one achievement chosen from that score. SendScore submits the same score to the
 * single leaderboard.
 */
using UnityEngine;

public class LeaderBoardController : MonoBehaviour {

	const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";

	private float maxScore;
	private string achivmentID;
	
    GPLeaderBoard loadedLeaderBoard;

    public void Connect()
    {
        if (GooglePlayConnection.state != GPConnectionState.STATE_CONNECTED)
        {
            SA_Singleton<GooglePlayConnection>.instance.connect();
        }
        _UnlockAchivment();
    }

	public void _UnlockAchivment()
    {
		// GetFloat returns 0 when the key is absent, which lands in the final branch.
		maxScore = PlayerPrefs.GetFloat ("MaxScore1");

		// Branches are checked from the top, so a boundary value takes the higher tier. For
		// example, 750000 unlocks the 750000 achievement, 300000 the 250000 one, and anything
		// under 100000 the start one. Only one achievement is reported per call.
		if (maxScore >= 1000000) {
			achivmentID = "YOUR_ACHIEVEMENT_ID_1000000";
			unlockAchievement(achivmentID);
		}
		else if (maxScore >= 750000 && maxScore <= 1000000) {
			achivmentID = "YOUR_ACHIEVEMENT_ID_750000";
			unlockAchievement(achivmentID);
		}
		else if (maxScore >= 500000 && maxScore <= 750000) {
			achivmentID = "YOUR_ACHIEVEMENT_ID_500000";
			unlockAchievement(achivmentID);
        }
		else if (maxScore >= 250000 && maxScore <= 500000) {
			achivmentID = "YOUR_ACHIEVEMENT_ID_250000";
			unlockAchievement(achivmentID);
        }
		else if (maxScore >= 100000 && maxScore <= 250000) {
			achivmentID = "YOUR_ACHIEVEMENT_ID_100000";
			unlockAchievement(achivmentID);
        }
		else {
			achivmentID = "YOUR_ACHIEVEMENT_ID_START";
			unlockAchievement(achivmentID);
        }
    }

	public void showAchievement() {
		SA_Singleton<GooglePlayManager>.instance.showAchievementsUI ();
	}

    private void unlockAchievement(string achivmentid)
    {
        SA_Singleton<GooglePlayManager>.instance.reportAchievementById(achivmentid);
    }


	public void OpenUI() {
		SA_Singleton<GooglePlayManager>.instance.showLeaderBoardById (LEADERBOARD_ID);
	}

    private void ConncetButtonPress() {
        if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
            SA_Singleton<GooglePlayConnection>.instance.disconnect();
        } else {
            SA_Singleton<GooglePlayConnection>.instance.connect();
        }
    }

	public void SendScore () {
		
        // The score is rounded up before submission, so 1234.2 is sent as 1235.
        SubmitScore(Mathf.CeilToInt(PlayerPrefs.GetFloat ("MaxScore1")));
	}

    private void OnScoreListLoaded() {
        loadedLeaderBoard = SA_Singleton<GooglePlayManager>.instance.GetLeaderBoard(LEADERBOARD_ID);
    }

    private void SubmitScore(long score) {
        SA_Singleton<GooglePlayManager>.instance.submitScoreById(LEADERBOARD_ID, score);
    }
}
