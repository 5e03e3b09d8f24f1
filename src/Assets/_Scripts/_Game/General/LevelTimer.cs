/*
 * Counts a level's time down every frame once the player has moved, shows it as rounded seconds,
 * and burns a fuse of sprite sections down in 48 equal steps with a flame sprite riding the
 * current section. Reset, hooked to level spawning, picks the start time from bonus mode, the
 * current level or a default, and makes it the cap. At five seconds or less the fuse and text turn
 * red, the text pulses and a clip ticks on each pulse. At zero the timer hides itself and kills
 * the player. Pauses, forced times and revives clear the pulse so that it can start again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelTimer : MonoBehaviour
{
	private const float AdditionalReviveTime = 10f;
	private const float BonusModeLevelTime = 15f;
	private const float DefaultLevelTime = 30f;
	
	/// <summary>
	/// Inclusive: InWarningTime is true at five seconds or less, zero included.
	/// </summary>
	private const float WarningTime = 5f;
	
	[SerializeField]
	private AudioSource AudioSrc;
	
	[SerializeField]
	private AudioClip CountdownClip;
	
	[SerializeField]
	private AudioClip FinalCountdownClip;
	
	[SerializeField]
	private tk2dTextMesh TimerDisplayText;
	
	[SerializeField]
	private Transform TimerDisplayTextTransform;
	
	[SerializeField]
	private List<tk2dSprite> FuseSections = new List<tk2dSprite>();
	
	[SerializeField]
	private tk2dSprite Flame;
	
	private Color defaultTimerColor = Color.white;
	
	/// <summary>
	/// GameTimer value at which the fuse last stepped; the next step comes notchTime seconds below
	/// it.
	/// </summary>
	private float lastNotchTime;
	private float notchTime;
	/// <summary>
	/// Index into FuseSections of the section the flame sits on.
	/// </summary>
	private int notchIndex;
	
	private bool paused;
	private bool pulsingTimer;
	private bool finalCountdownPlayed;
	
	private Timer.Handle timerPaused;
	/// <summary>
	/// Set false when the warning window starts; only Stablise sets it true again.
	/// </summary>
	private bool stable = true;
	
	public float GameTimer { get; private set; }
	public float MaxTimer { get; private set; }
	
	/// <summary>
	/// A duration of zero or less pauses until UnpauseTimer runs, for example through a shield; a
	/// positive one cancels any pending unpause and schedules a new one, so the latest call's
	/// duration wins.
	/// </summary>
	public void PauseTimer(float pauseDuration = -1f)
	{
		if (AudioSrc.isPlaying && InWarningTime()) {
			AudioSrc.Pause();
		}
		
		paused = true;
		// Clearing pulsingTimer lets OnTimeRunningOut restart the pulse once the pause ends.
		ResetScale();
		
		var pausedColor = new Color32(140, 224, 72, 255);
		ChangeFuseColor(pausedColor);
		TimerDisplayText.color = pausedColor;
		
		if (pauseDuration > 0f) {
			if (timerPaused != null) {
				timerPaused.Cancel();
			}
			timerPaused = Timer.In(pauseDuration, UnpauseTimer, timerPaused);
		}
	}
	
	private void UnpauseTimer()
	{
		if (!AudioSrc.isPlaying && InWarningTime()) {
			AudioSrc.UnPause();
		}
		
		if (timerPaused != null) {
			timerPaused.Cancel();
		}
		paused = false;
		timerPaused = null;
		ChangeFuseColor(Color.white);
		TimerDisplayText.color = defaultTimerColor;
	}
	
	/// <summary>
	/// Can push GameTimer above MaxTimer; Update clamps it back on the next unpaused frame after
	/// the player has moved.
	/// </summary>
	public void Increase(float time = 1f)
	{
		GameTimer += time;
	}
	
	public bool IsStable()
	{
		return stable;
	}
	
	public bool InWarningTime()
	{
		return GameTimer <= WarningTime;
	}
	
	void CancelTimerPowerup()
	{
		ChangeFuseColor(Color.white);
		TimerDisplayText.color = defaultTimerColor;
		UnpauseTimer();
	}
	
	private void SetTimerByGameMode()
	{
		// Bonus mode overrides the level's own time; the default is used only when no level data
		// exists.
		if (GameManager.Instance != null && GameManager.Instance.IsBonusLevel) {
			GameTimer = BonusModeLevelTime;
		} else {
			var level = LevelController.Instance;
			if (level != null && level.CurrentLevel != null) {
				GameTimer = level.CurrentLevel.Time;
			} else {
				GameTimer = DefaultLevelTime;
			}
		}
		
		MaxTimer = GameTimer;
	}
	
	public void Reset()
	{
		finalCountdownPlayed = false;
		pulsingTimer = false;
		TimerDisplayText.color = defaultTimerColor;
		
		SetTimerByGameMode();
		ResetFuzeSections();
		ResetScale();
		// A coroutine cannot start on an inactive object, such as after OnTimeRanOut has hidden
		// it.
		if (gameObject.activeInHierarchy) {
			StartCoroutine(FadeIn());
		}
	}
	
	IEnumerator FadeIn()
	{
		var target = Color.white;
		target.a = 0f;
		while (target.a < 1f) {
			yield return null;
			// Alpha rises 1.5 per real second, so the fuse and flame reach full opacity in about
			// 0.67 s even at a time scale of zero.
			target.a = Mathf.Min(1f, target.a + 1.5f * Time.unscaledDeltaTime);
			ChangeFuseColor(target);
			Flame.color = target;
		}
	}

	void Start()
	{
		Player.OnShieldApplied += CancelTimerPowerup;
		LevelController.OnLevelSpawning += Reset;
		
		lastNotchTime = MaxTimer;
		notchTime = MaxTimer / 48f;
		// Reversed before Reset so that ResetFuzeSections puts the flame on the last serialized
		// section and the fuse burns from that end.
		FuseSections.Reverse();
		Reset();
	}

	void OnDestroy()
	{
		Player.OnShieldApplied -= CancelTimerPowerup;
		LevelController.OnLevelSpawning -= Reset;
		if (timerPaused != null) {
			timerPaused.Cancel();
		}
	}
	
	void Update()
	{
		// Rounds to the nearest second: 4.6 shows 5, whereas ForceSetTime truncates.
		TimerDisplayText.text = Mathf.Round(GameTimer).ToString();
		
		// Until the player moves, the time is frozen and any warning sound and pulse are cleared.
		if (!UserDetails.PlayerMoved) {
			if (AudioSrc.isPlaying) {
				AudioSrc.Stop();
			}
			
			TimerDisplayText.color = defaultTimerColor;
			ResetScale();
			
		} else {
			if (!paused) {
				// Decrement by time since last frame to ensure device independence
				// Clamp to max time so we don't go over the top
				GameTimer = Mathf.Clamp(GameTimer - Time.deltaTime, 0f, MaxTimer);
			}
			
			// At most one notch per frame; with MaxTimer 30, notchTime is 0.625, so the first step
			// comes when GameTimer reaches 29.375.
			if (GameTimer <= lastNotchTime - notchTime) {
				MoveFuseDownANotch();
			}
			
			// Zero wins over the warning; OnTimeRanOut clears PlayerMoved and deactivates the
			// object, so this branch does not repeat.
			if (GameTimer <= 0f) {
				OnTimeRanOut();
				
			} else if (InWarningTime() && !paused) {
				OnTimeRunningOut();
			}
		}
	}
	
	private void OnTimeRanOut()
	{
		UserDetails.PlayerMoved = false;
		ResetScale();
		TimerDisplayText.text = "0";
		TimerDisplayText.color = defaultTimerColor;
		gameObject.SetActive(false);
		
		var player = LevelController.Instance.Player;
		if (player) {
			player.Kill(true);
		}
	}
	
	private void OnTimeRunningOut()
	{
		stable = false;
		
		var col = new Color32(255, 45, 45, 255);
		ChangeFuseColor(col);
		TimerDisplayText.color = col;
		// Runs on every warning frame, so the flag keeps a single pulse loop going.
		if (!pulsingTimer) {
			PulseScale();
		}
	}
	
	private void MoveFuseDownANotch()
	{
		lastNotchTime = lastNotchTime - notchTime;
		FuseSections[notchIndex].gameObject.SetActive(false);
		
		notchIndex++;
		// The flame is re-parented only while a further section remains.
		if (notchIndex < FuseSections.Count) {
			Flame.transform.parent = FuseSections[notchIndex].transform;
			Flame.transform.localPosition = new Vector3(0.15f, 0.15f, -0.1f);
		}
	}

	private void ChangeFuseColor(Color color)
	{
		foreach (var fuzeSection in FuseSections) {
			fuzeSection.color = color;
		}
	}
	
	public void Stablise()
	{
		stable = true;
		AudioSrc.Stop();
		TimerDisplayText.color = defaultTimerColor;
		ResetScale();
		ChangeFuseColor(Color.white);
		Flame.color = Color.white;
	}
	
	private void PulseScale()
	{
		pulsingTimer = true;
		// Grows to 1.5 over 0.5 s, then ScaleDown and ScaleUp call each other, giving one pulse
		// and one tick per second until ResetScale kills the tweens.
		Go.to(TimerDisplayTextTransform, 0.5f, new GoTweenConfig().scale(new Vector3(1.5f, 1.5f, 1.5f)).setEaseType(GoEaseType.QuadInOut).onComplete(ScaleDown));
	}
	
	public void ScaleUp(AbstractGoTween tween)
	{
		Go.to(TimerDisplayTextTransform, 0.5f, new GoTweenConfig().scale(new Vector3(1.5f, 1.5f, 1.5f)).setEaseType(GoEaseType.QuadInOut).onComplete(ScaleDown));
	}
	
	public void ScaleDown(AbstractGoTween tween)
	{
		Go.to(TimerDisplayTextTransform, 0.5f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.QuadInOut).onComplete(ScaleUp));

		// Play countdown audio
		if (!UserDetails.AudioOn || paused) {
			return;
		}

		AudioClip clip = null;
		// At one second or more each pulse ticks; below that the final clip plays once, re-armed
		// by Reset and OnPlayerRevives.
		if (GameTimer >= 1) {
			clip = CountdownClip;
		} else if (!finalCountdownPlayed) {
			clip = FinalCountdownClip;
			finalCountdownPlayed = true;
		}

		if (clip != null) {
			AudioSrc.clip = clip;
			AudioSrc.Play();
		}
	}
	
	public void ResetScale()
	{
		pulsingTimer = false;
		Go.killAllTweensWithTarget(TimerDisplayTextTransform);
		TimerDisplayTextTransform.localScale = Vector3.one;
	}
	
	public void ForceSetTime(int time)
	{
		ResetScale();
		TimerDisplayText.color = defaultTimerColor;
		// Clamped to the range from 0 to MaxTimer; the text is truncated, not rounded.
		GameTimer = Mathf.Clamp(time, 0f, MaxTimer);
		TimerDisplayText.text = ((int)GameTimer).ToString();
	}
	
	private void ResetFuzeSections()
	{
		foreach (var fuzeSection in FuseSections) {
			fuzeSection.gameObject.SetActive(true);
			fuzeSection.color = Color.white;
		}
		
		// Reset flame
		Flame.transform.parent = FuseSections[0].transform;
		Flame.transform.localPosition = new Vector3(0.15f, 0.15f, -0.1f);
		
		// Steps are recomputed from the current MaxTimer, so a level with a new time gets its own
		// notch size.
		lastNotchTime = MaxTimer;
		notchTime = MaxTimer / 48f;
		notchIndex = 0;
	}
	
	public void OnPlayerRevives()
	{
		finalCountdownPlayed = false;
		
		// For example, MaxTimer 30 and GameTimer 0 give 10; the fuse resets to full, and Update
		// then steps it down one notch per frame until it matches.
		GameTimer = Mathf.Min(GameTimer + AdditionalReviveTime, MaxTimer);
		ResetScale();
		ResetFuzeSections();
		pulsingTimer = false;
		TimerDisplayText.color = defaultTimerColor;
		
		if (gameObject.activeInHierarchy) {
			StartCoroutine(FadeIn());
		}
	}
}
