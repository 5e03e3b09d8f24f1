using System;
using UnityEngine;

/// <summary>
/// The gatcha screen's roll: free every 12 hours (UserDetails.ClaimFreeGatcha) or with a free roll won elsewhere,
/// else it costs coins; it draws a prize from the GatchaHelper, awards it and shows it.
/// </summary>
public class GatchaScreen : MonoBehaviour
{
	[SerializeField]
	private GatchaHelper helper;
	[SerializeField]
	private int cost = 300;
	[SerializeField]
	private tk2dTextMesh resultText;

	public void Roll()
	{
		var details = UserDetails.playerdetails;
		if (!UserDetails.Instance.ClaimFreeGatcha())
		{
			if (details.FreeGatchaRolls > 0)
			{
				details.FreeGatchaRolls--;
			}
			else if (details.Currency >= cost)
			{
				UserDetails.Instance.RemoveCoins(cost);
			}
			else
			{
				MusicManager.Instance.PlayUISound(MusicManager.eUISound.Negative);
				resultText.text = "Not enough coins";
				return;
			}
		}

		GatchaHelper.Prize prize = helper.GetPrize();
		switch (prize.type)
		{
			case GatchaHelper.ePrizeType.Character:
				var character = Array.FindAll(CharacterManager.Instance.Characters, c => c.GatchaOnly && !c.Unlocked).Random();
				if (character == null)
				{
					goto case GatchaHelper.ePrizeType.Coin;
				}
				character.Unlocked = true;
				CharacterManager.Instance.CheckAchievements();
				resultText.text = "You won " + character.Name + "!";
				break;
			case GatchaHelper.ePrizeType.Coin:
				details.Currency += prize.amount;
				resultText.text = "You won " + prize.amount + " coins!";
				break;
			case GatchaHelper.ePrizeType.Detonator:
				details.amountOfDetonators += prize.amount;
				resultText.text = "You won " + prize.amount + " detonators!";
				break;
			default:
				resultText.text = "No prize this time";
				break;
		}

		MusicManager.Instance.PlayUISound(MusicManager.eUISound.Positive);
		UserDetails.Instance.SaveGameProgress();
	}
}
