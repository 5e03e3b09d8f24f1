/*
 * Shows and sells upgrades for one powerup type. Setup reads the current level and fills the level
 * icons, price label and button from it. It runs on every OnEnable and after each purchase.
 * UpgradePressed checks price and level cap, takes the coins, raises the matching level field in
 * UserDetails.playerdetails and plays the purchase effect.
 */
using UnityEngine;

public class PowerupUpgradeWidget : MonoBehaviour
{
	[SerializeField]
	private Powerup.ePowerupType _powerupType;

	[SerializeField]
	private tk2dTextMesh _price;

	[SerializeField]
	private tk2dUIItem _upgradeButton;

	[SerializeField]
	private PowerupUpgradePurchasedEffect _purchaseEffect;

	[SerializeField]
	private tk2dBaseSprite[] _levels;

	public Powerup.ePowerupType PowerupType
	{
		get
		{
			return this._powerupType;
		}
	}

	public void UpgradePressed()
	{
		int powerupLevel = Powerup.GetPowerupLevel(this._powerupType);
		// A negative level is treated as an invalid type, and nothing is charged.
		if (powerupLevel < 0)
		{
			Debug.LogErrorFormat("Invalid ePowerupType: {0}", new object[] { this._powerupType });
			return;
		}
		int currency = UserDetails.playerdetails.Currency;
		int levelPrice = PowerupUpgradeWidget.GetLevelPrice(powerupLevel);
		bool canAfford = levelPrice <= currency;
		// Level 5 is the cap; GetLevelPrice returns -1 there, so canAfford is true and isMaxLevel
		// is what blocks the purchase.
		bool isMaxLevel = powerupLevel >= 5;
		if (!canAfford && UserDetails.AudioOn)
		{
			MusicManager.Instance.PlayUISound(MusicManager.eUISound.Negative);
		}
		else if (isMaxLevel || !canAfford)
		{
			MusicManager.Instance.PlayUISound(MusicManager.eUISound.Negative);
		}
		else
		{
			MusicManager.Instance.PlayUISound(MusicManager.eUISound.Positive);
			// Coins come off before the level rises, and Setup runs after the increment so the
			// icons and next price show the new level.
			UserDetails.Instance.RemoveCoins(levelPrice);
			switch (this._powerupType)
			{
			case Powerup.ePowerupType.Score:
				UserDetails.playerdetails.PowerupScoreLevel++;
				break;
			case Powerup.ePowerupType.Timer:
				UserDetails.playerdetails.PowerupTimerLevel++;
				break;
			case Powerup.ePowerupType.Rage:
				UserDetails.playerdetails.PowerupRageLevel++;
				break;
			case Powerup.ePowerupType.Speed:
				UserDetails.playerdetails.PowerupSpeedLevel++;
				break;
			case Powerup.ePowerupType.Shield:
				UserDetails.playerdetails.PowerupShieldLevel++;
				break;
			}
			this.Setup();
			this._purchaseEffect.Play(this._powerupType);
		}
	}

	private void Setup()
	{
		int powerupLevel = Powerup.GetPowerupLevel(this._powerupType);
		int currency = UserDetails.playerdetails.Currency;
		int levelPrice = PowerupUpgradeWidget.GetLevelPrice(powerupLevel);
		bool canAfford = levelPrice <= currency;
		bool isMaxLevel = powerupLevel >= 5;
		for (int i = 0; i < this._levels.Length; i++)
		{
			// Icons below the level are white and the rest half-transparent black; at level 2,
			// icons 0 and 1 are lit.
			this._levels[i].color = ((i >= powerupLevel) ? new Color(0f, 0f, 0f, 0.5f) : Color.white);
		}
		this._price.text = ((!isMaxLevel) ? levelPrice.ToString() : "MAX");
		// At the cap the button stops responding and turns grey; otherwise it keeps its active
		// colour.
		this._upgradeButton.enabled = !isMaxLevel;
		this._upgradeButton.GetComponent<tk2dBaseSprite>().color = ((!isMaxLevel) ? new Color32(byte.MaxValue, 87, 31, byte.MaxValue) : new Color32(160, 160, 160, byte.MaxValue));
	}

	private void OnEnable()
	{
		this.Setup();
	}

	public static int GetLevelPrice(int level)
	{
		// Price of buying the next level from the given one: from 0 it costs 100, from 4 it costs
		// 2000, and any other level gives -1.
		switch (level)
		{
		case 0:
			return 100;
		case 1:
			return 250;
		case 2:
			return 500;
		case 3:
			return 1000;
		case 4:
			return 2000;
		default:
			return -1;
		}
	}
}
