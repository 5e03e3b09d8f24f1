using System;
using System.Collections.Generic;

/// <summary>
/// What happened in the level being played (GameManager.sessionStats).
/// </summary>
[Serializable]
public class SessionStats
{
	// Level index; -1 when no level is played
	public int level = -1;
	public bool isBonusLevel;
	public int score;

	public List<int> bitColoursCollected = new List<int>();
	public bool ContinueTaken;

	public int bitsCollected;
	public int bitCombo;
	public int coinsCollected;
	public int fruitsCollected;
	public int lettersCollected;
	public int powerupsCollected;
	public int enemiesKilled;
	public int coinsThiefsKilled;

	// Whole seconds left on the fuse when the level was won
	public int timeLeft;
	public bool allTilesPainted;
	public bool wordComplete;
	public string wordCollected = "";
}
