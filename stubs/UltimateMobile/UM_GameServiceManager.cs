// Stand-in for Ultimate Mobile game services (UM_GameServiceManager, UM_ConnectionState): sign-in, scores, achievements and the leaderboard/achievement screens, recorded.
using System;
using System.Collections.Generic;

public enum UM_ConnectionState
{
	UNDEFINED = 0,
	CONNECTING = 1,
	CONNECTED = 2,
	DISCONNECTED = 3,
}

public class UM_SubmittedScore
{
	public string LeaderboardId;
	public long Score;

	public UM_SubmittedScore(string leaderboardId, long score)
	{
		LeaderboardId = leaderboardId;
		Score = score;
	}
}

public class UM_GameServiceManager
{
	private static UM_GameServiceManager _instance;

	public static event Action<UM_ConnectionState> OnConnectionStateChnaged;

	public static UM_GameServiceManager Instance
	{
		get
		{
			if (_instance == null)
				_instance = new UM_GameServiceManager();
			return _instance;
		}
	}

	// What the game asked for, for the host and tests to read.
	public readonly List<UM_SubmittedScore> SubmittedScores = new List<UM_SubmittedScore>();
	public int LeaderboardsShown;
	public int AchievementsShown;
	public readonly List<string> UnlockedAchievements = new List<string>();

	public UM_ConnectionState ConnectionState { get; private set; }

	public bool IsConnected
	{
		get { return ConnectionState == UM_ConnectionState.CONNECTED; }
	}

	public void Connect()
	{
		if (IsConnected)
			return;
		ConnectionState = UM_ConnectionState.CONNECTED;
		if (OnConnectionStateChnaged != null)
			OnConnectionStateChnaged(ConnectionState);
	}

	public void SubmitScore(string leaderboardId, long score)
	{
		SubmittedScores.Add(new UM_SubmittedScore(leaderboardId, score));
	}

	public void UnlockAchievement(string id)
	{
		if (!UnlockedAchievements.Contains(id))
			UnlockedAchievements.Add(id);
	}

	public void ShowAchievementsUI()
	{
		AchievementsShown++;
		Console.WriteLine("GameServices: achievements shown");
	}

	public void ShowLeaderBoardsUI()
	{
		LeaderboardsShown++;
		Console.WriteLine("GameServices: leaderboards shown");
	}

	// Host/test side: forget the connection, the records and the listeners (between tests).
	public static void Reset()
	{
		_instance = null;
		OnConnectionStateChnaged = null;
	}
}
