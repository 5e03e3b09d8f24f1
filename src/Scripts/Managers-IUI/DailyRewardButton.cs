/*
 * Drives the daily reward button from energyRefillTime, polled each frame. Once that UTC time has
 * passed, the button shows "CLAIM!", animates the bomb, and a press opens the claim. Before that,
 * it shows an hh:mm:ss countdown and burns down a fuse, made of fuse and flame renderers,
 * according to the fraction of a four-hour window still left.
 */
using UnityEngine;

public class DailyRewardButton : MonoBehaviour 
{
	public tk2dSpriteAnimator BombIcon;
	public UnityEngine.MeshRenderer[] Fuse = new UnityEngine.MeshRenderer[4];
	public UnityEngine.MeshRenderer[] Flame = new UnityEngine.MeshRenderer[4];
	public tk2dTextMesh TimerText;
	private bool isAvailable = false;

	public void OnButtonPress()
	{
		if (isAvailable)
		{
			MusicManager.Instance.PlayUISound(MusicManager.eUISound.Positive);
			MenuManager.Instance.ClaimDailyReward();
		}
		else
		{
			MusicManager.Instance.PlayUISound(MusicManager.eUISound.Negative);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		var nextRefillTime = UserDetails.playerdetails.energyRefillTime; 
		var now = System.DateTime.UtcNow;


		// Compared in UTC, as both values are DateTime and now comes from UtcNow.
		if (nextRefillTime < now)
		{
			TimerText.text = "CLAIM!";
			BombIcon.Play();
			isAvailable = true;

			for (int i = 0; i < 5; i++)			
			{
				Fuse[i].enabled = false;
				Flame[i].enabled = false;
			}
			Fuse[4].enabled = true;
			Flame[4].enabled = true;
		}
		else 
		{
			// Every fuse is lit and every flame hidden first; the branch below then removes burnt
			// segments and lights one flame.
			for (int i = 0; i < 5; i++)
			{
				Fuse[i].enabled = true;
				Flame [i].enabled = false;
			}
			BombIcon.Stop();
			BombIcon.Sprite.SetSprite("DailyReward");
			isAvailable = false;
			var timeLeft = nextRefillTime - now ;
			
			// Only the Hours component is shown, which covers the four-hour window the fuse
			// assumes.
			TimerText.text = string.Format("{0:00}:{1:00}:{2:00}",timeLeft.Hours,timeLeft.Minutes,timeLeft.Seconds);
			

			// 14400 s is 4 hours. For example, 2 hours left gives 0.5, so Fuse 0 and 1 go out and
			// Flame 2 lights.
			float fractionLeft = (float)timeLeft.TotalSeconds/14400;

			if (fractionLeft > 0.8f)
			{
				Flame[0].enabled = true;
			}
			else if (fractionLeft > 0.6f)
			{
				Fuse[0].enabled = false;
				Flame[1].enabled = true;
			}
			else if (fractionLeft > 0.4f)
			{
				Fuse[0].enabled = false;
				Fuse[1].enabled = false;
				Flame[2].enabled = true;
			}
			else if (fractionLeft > 0.2f)
			{
				Fuse[0].enabled = false;
				Fuse[1].enabled = false;
				Fuse[2].enabled = false;
				Flame[3].enabled = true;
			}
			else if (fractionLeft > 0f)
			{
				Fuse[0].enabled = false;
				Fuse[1].enabled = false;
				Fuse[2].enabled = false;
				Fuse[3].enabled = false;
				Flame[4].enabled = true;
			}
		}
	}
}
