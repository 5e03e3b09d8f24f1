/*
 * Decides when to show a rating prompt and handles its answers. Awake restores a permanent opt-out
 * flag and the next prompt time from PlayerPrefs, and the time is saved back on pause and quit.
 * Update opens the prompt a second after a level completes, once the player has reached level 5,
 * and counts down to re-arm it. The answer methods either opt out for good, postpone by
 * ReshowTime, or pass on to a feedback panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RateMe : MonoBehaviour
{
	public PopUpPanel RateMePopUp;

	public PopUpPanel FeedbackPopup;

	public bool Disabled;

	/// <summary>
	/// 172800 seconds is two days.
	/// </summary>
	public const float ReshowTime = 172800f;

	public int SecondsUntilNextPopUp;

	/// <summary>
	/// Stays true when no saved time exists, so a first-time player can be prompted at the first
	/// eligible level complete.
	/// </summary>
	public bool Triggered = true;

	public DateTime PopUpTime = DateTime.UtcNow;

	private bool opening;

	private void Awake()
	{
		if (PlayerPrefs.HasKey("RateMeDisabled"))
		{
			if (PlayerPrefs.GetInt("RateMeDisabled") == 1)
			{
				this.Disabled = true;
			}
			else
			{
				this.Disabled = false;
			}
		}
		if (PlayerPrefs.HasKey("RateMeTimer"))
		{
			// The saved time is a DateTime.ToBinary value stored as text; while it is in the
			// future, the prompt waits for the countdown in Update.
			this.PopUpTime = DateTime.FromBinary(long.Parse(PlayerPrefs.GetString("RateMeTimer")));
			this.Triggered = false;
		}
		else
		{
			this.Triggered = true;
		}
	}

	private void OnApplicationPause(bool loseFocus)
	{
		PlayerPrefs.SetString("RateMeTimer", this.PopUpTime.ToBinary().ToString());
	}

	private void OnApplicationQuit()
	{
		PlayerPrefs.SetString("RateMeTimer", this.PopUpTime.ToBinary().ToString());
	}

	private void Update()
	{
		if (!MenuManager.Instance.PopUpActivated)
		{
			if (UserDetails.playerdetails.HighestLevel >= 5 && !this.Disabled && this.Triggered && !MenuManager.Instance.PopUpActivated)
			{
				if (MenuManager.Instance.MenuState == MenuManager.State.LevelComplete && !this.opening)
				{
					this.opening = true;
					// opening stays set through the one-second wait so later frames do not
					// schedule a second open.
					Timer.In(1f, delegate { this.opening = false; RateMePopUp.OpenPanelPressed(); }, null);
				}
			}
		}
		if (!this.Triggered && !this.Disabled)
		{
			// Rounds the remaining time up, so 0.2 seconds left reads as 1 and re-arming waits
			// until the time has fully passed.
			this.SecondsUntilNextPopUp = Mathf.CeilToInt((float)(this.PopUpTime - DateTime.UtcNow).TotalSeconds);
			if (this.SecondsUntilNextPopUp <= 0)
			{
				this.Triggered = true;
				// Re-arming also sets the next time two days ahead, and that is the time saved if
				// the prompt goes unanswered.
				this.PopUpTime = DateTime.UtcNow.AddSeconds(ReshowTime);
			}
		}
	}

	private void Yes()
	{
		this.Disabled = true;
		PlayerPrefs.SetInt("RateMeDisabled", 1);
		// The opt-out is stored before the store page opens, so this prompt does not return.
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.rentalia.shortfused");
		this.RateMePopUp.ClosePanelPressed();
		AnalyticsHelper.Instance.Event("Rating_Pop_Up", new Dictionary<string, object>
		{
			{ "Response", "Yes" }
		});
	}

	private void Maybe()
	{
		this.Triggered = false;
		// Postponing clears Triggered and moves the time two days ahead, which the countdown in
		// Update then waits out.
		this.PopUpTime = DateTime.UtcNow.AddSeconds(ReshowTime);
		this.RateMePopUp.ClosePanelPressed();
		AnalyticsHelper.Instance.Event("Rating_Pop_Up", new Dictionary<string, object>
		{
			{ "Response", "Maybe" }
		});
	}

	private void No()
	{
		this.RateMePopUp.ClosePanelPressed();
		this.FeedbackPopup.OpenPanelPressed();
	}

	private void OpenFeedback()
	{
		this.RateMePopUp.ClosePanelPressed();
		this.FeedbackPopup.ClosePanelPressed();
		MenuManager.Instance.FeedbackButton();
	}

	private void Close()
	{
		this.FeedbackPopup.ClosePanelPressed();
		// Declining feedback also opts out for good and is logged as a No answer.
		this.Disabled = true;
		PlayerPrefs.SetInt("RateMeDisabled", 1);
		AnalyticsHelper.Instance.Event("Rating_Pop_Up", new Dictionary<string, object>
		{
			{ "Response", "No" }
		});
	}
}
