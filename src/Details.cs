using System;

namespace AssemblyCSharp
{
	/// <summary>
	/// The player's progress, held in UserDetails.playerdetails.
	/// UserDetails loads and saves it (PlayerPrefs) and sizes the arrays.
	/// </summary>
	[Serializable]
	public class Details
	{
		public int Currency;
		public int PiggyBankCoins;
		public int FreeGatchaRolls;
		public int Highscore;
		public int HighestLevel;
		public int ArcadeHighscore;
		public int ArcadeHighestLevel;
		public int amountOfDetonators;

		public int PowerupTimerLevel;
		public int PowerupRageLevel;
		public int PowerupScoreLevel;
		public int PowerupSpeedLevel;
		public int PowerupShieldLevel;

		public int totalStars;

		// Not saved; below 0 means no level played this session
		public int LastLevelPlayed = -1;

		// Next daily "Bonus Boom" (UTC)
		public DateTime energyRefillTime;
		// Next free gatcha roll (UTC)
		public DateTime freeGatchaTime;

		// One entry per level: stars as bits (bit i = star i)
		public int[] levelStars;
		public int[] levelScores;
		public int[] bonuslevelScores;
		// One entry per bonus level: when it opens again (UTC)
		public DateTime[] bonusLevelTimes;
	}
}
