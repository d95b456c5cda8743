// Stand-in for the Google Play plugin (SA_Singleton, GooglePlayConnection, GooglePlayManager,
// GPLeaderBoard), a sign-in and games service that is not rebuilt: it connects at once and keeps
// what it was asked to report, submit and show.
using System.Collections.Generic;

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public class SA_Singleton<T> where T : new ()
{
	public static readonly T instance = new T ();
}

public class GooglePlayConnection
{
	public static GPConnectionState state;

	public void connect () { state = GPConnectionState.STATE_CONNECTED; }

	public void disconnect () { state = GPConnectionState.STATE_DISCONNECTED; }
}

public class GPLeaderBoard
{
	public long score;
}

public class GooglePlayManager
{
	readonly Dictionary<string, GPLeaderBoard> leaderBoards = new Dictionary<string, GPLeaderBoard> ();
	public string reportedAchievement;
	public string shownLeaderBoard;
	public bool achievementsShown;

	public void showAchievementsUI () { achievementsShown = true; }

	public void reportAchievementById (string achievementId) { reportedAchievement = achievementId; }

	public void showLeaderBoardById (string leaderboardId) { shownLeaderBoard = leaderboardId; }

	public void submitScoreById (string leaderboardId, long score) { leaderBoards[leaderboardId] = new GPLeaderBoard { score = score }; }

	public GPLeaderBoard GetLeaderBoard (string leaderboardId) => leaderBoards.TryGetValue (leaderboardId, out GPLeaderBoard board) ? board : null;
}
