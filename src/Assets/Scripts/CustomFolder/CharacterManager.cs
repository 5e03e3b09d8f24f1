using System;
using UnityEngine;
using UnityEngine.U2D;

/// <summary>
/// The playable characters: which are unlocked, which is selected, and their bonuses.
/// Skeleton: the members the game uses; loading, saving and buying come later.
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
			return Characters.Length > 0 ? Characters[0] : placeholder;
		}
	}

	public CharacterBonus CurrentBonus { get { return CurrentCharacter.Bonus; } }

	public void SelectCharacter(Character character)
	{
	}

	public void SelectRandom()
	{
	}

	public Character ReturnCharacterById(string id)
	{
		return null;
	}

	public bool CanUnlockStarCharacter()
	{
		return false;
	}

	public void LoadCharacters()
	{
	}

	public void SaveCharacters()
	{
	}

	public void CheckAchievements()
	{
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
