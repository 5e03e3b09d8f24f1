using System;
using UnityEngine;
using UnityEngine.U2D;

/// <summary>
/// The playable characters (set in the scene): which are unlocked, which is selected, and their bonuses.
/// Free characters (price 0, not gatcha or daily reward only) are always unlocked; the others once bought or won.
/// </summary>
public class CharacterManager : MonoBehaviour
{
	public enum CharacterBonus
	{
		None,
		DoubleCoins,
		DoubleScore,
		MoreCoins,
		RageOnly,
		SpeedOnly,
		SlowMo,
		SpeedUp
	}

	[Serializable]
	public class Character
	{
		public string Name;
		public string CharacterID;
		public CharacterBonus Bonus;
		// Coins, or stars when PriceIsStars
		public int Price;
		public bool PriceIsStars;
		public bool GatchaOnly;
		public bool DailyRewardOnly;
		public SpriteAtlas Atlas;

		public bool Unlocked { get; set; }
	}

	private const string k_selectedKey = "SelectedCharacter";
	private const string k_unlockedKey = "CharacterUnlocked-";

	private static CharacterManager _instance;

	public static CharacterManager Instance
	{
		get
		{
			return _instance != null ? _instance : (_instance = FindObjectOfType<CharacterManager>());
		}
	}

	[SerializeField]
	private Character[] characters = new Character[0];

	private Character current;

	// Stands in while no character is set up, so CurrentCharacter is never null
	private readonly Character placeholder = new Character
	{
		Name = "Fuse",
		CharacterID = "default",
		Unlocked = true
	};

	public Character[] Characters { get { return characters ?? (characters = new Character[0]); } }

	public Character CurrentCharacter
	{
		get
		{
			return current ?? (Characters.Length > 0 ? Characters[0] : placeholder);
		}
	}

	public CharacterBonus CurrentBonus { get { return CurrentCharacter.Bonus; } }

	public void SelectCharacter(Character character)
	{
		if (character != null && character.Unlocked)
		{
			current = character;
		}
	}

	public void SelectRandom()
	{
		SelectCharacter(Array.FindAll(Characters, c => c.Unlocked).Random());
	}

	public Character ReturnCharacterById(string id)
	{
		return Array.Find(Characters, c => c.CharacterID == id);
	}

	// A locked star-priced character that the stars earned so far pay for
	public bool CanUnlockStarCharacter()
	{
		return Array.Exists(Characters, c => !c.Unlocked && c.PriceIsStars && UserDetails.playerdetails.totalStars >= c.Price);
	}

	public void LoadCharacters()
	{
		foreach (Character c in Characters)
		{
			c.Unlocked = (c.Price == 0 && !c.GatchaOnly && !c.DailyRewardOnly) || PlayerPrefs.GetInt(k_unlockedKey + c.CharacterID, 0) == 1;
		}
		current = null;
		SelectCharacter(ReturnCharacterById(PlayerPrefs.GetString(k_selectedKey, null)));
	}

	public void SaveCharacters()
	{
		foreach (Character c in Characters)
		{
			PlayerPrefs.SetInt(k_unlockedKey + c.CharacterID, c.Unlocked ? 1 : 0);
		}
		PlayerPrefs.SetString(k_selectedKey, CurrentCharacter.CharacterID);
	}

	// Each unlocked character is an achievement of the game services (when signed in)
	public void CheckAchievements()
	{
		UM_GameServiceManager services = UM_GameServiceManager.Instance;
		if (!services.IsConnected)
		{
			return;
		}

		foreach (Character c in Characters)
		{
			if (c.Unlocked)
			{
				services.UnlockAchievement(c.CharacterID);
			}
		}
	}

	private void Awake()
	{
		if (_instance == null)
		{
			_instance = this;
		}
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}
}
