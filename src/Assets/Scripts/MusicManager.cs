using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Music and sound effects, on the object named "MusicManager": its AudioSource plays the music
/// (ToggleMuteButton finds it by name), sound effects play on SFXSource, the power-up sound on PowerUpSource.
/// UserDetails.MusicOn pauses the music, UserDetails.AudioOn mutes every other source in the scene.
/// </summary>
public class MusicManager : MonoBehaviour
{
	public enum eUISound
	{
		Positive,
		Negative
	}

	private static MusicManager _instance;

	public static MusicManager Instance
	{
		get
		{
			return _instance != null ? _instance : (_instance = FindObjectOfType<MusicManager>());
		}
	}

	[Header("Sources")]
	public AudioSource MusicSource;
	public AudioSource SFXSource;
	public AudioSource PowerUpSource;

	[Header("Clips")]
	public AudioClip PositiveClip;
	public AudioClip NegativeClip;
	public AudioClip DetonateClip;
	public AudioClip VictoryClip;
	public AudioClip FailureClip;
	public AudioClip HighscoresJingleClip;
	public AudioClip MatchLitClip;
	public AudioClip ScreamClip;
	public AudioClip YayClip;
	public AudioClip EnemyExplosionClip;
	public AudioClip TeleportClip;

	/// <summary>
	/// Set when the arcade high score jingle has played this run (GameManager.PlayArcade resets it).
	/// </summary>
	public bool AlreadyReachedHighScore { get; set; }

	private readonly List<AudioSource> sfxSources = new List<AudioSource>();
	private readonly List<AudioSource> pausedSources = new List<AudioSource>();
	private bool allPaused;

	private void Awake()
	{
		if (_instance != null && _instance != this)
		{
			Destroy(gameObject);
			return;
		}
		_instance = this;

		if (MusicSource == null)
		{
			MusicSource = GetComponent<AudioSource>();
		}
	}

	private void Start()
	{
		if (MusicSource != null && !MusicSource.isPlaying)
		{
			MusicSource.Play();
		}
		GetSFXSources();
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	/// <summary>
	/// Collects every sound source in the scene but the music (sources seen before are kept, so that
	/// ones on objects hidden since then still follow the settings) and applies the mute settings.
	/// </summary>
	public void GetSFXSources()
	{
		sfxSources.RemoveAll(source => source == null);
		AudioSource[] sources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		foreach (AudioSource source in sources)
		{
			if (source != MusicSource && !sfxSources.Contains(source))
			{
				sfxSources.Add(source);
			}
		}
		UpdateAudioSettings();
	}

	/// <summary>
	/// Music plays while UserDetails.MusicOn (and no ad pauses it); every other source is muted unless UserDetails.AudioOn.
	/// </summary>
	public void UpdateAudioSettings()
	{
		if (MusicSource != null)
		{
			if (UserDetails.MusicOn && !allPaused)
			{
				MusicSource.UnPause();
				if (!MusicSource.isPlaying)
				{
					MusicSource.Play();
				}
			}
			else
			{
				MusicSource.Pause();
			}
		}

		foreach (AudioSource source in sfxSources)
		{
			if (source != null)
			{
				source.mute = !UserDetails.AudioOn;
			}
		}
	}

	/// <summary>
	/// While an ad shows: every playing source pauses, to go on where it was in UnpauseAllAudio.
	/// </summary>
	public void PauseAllAudio()
	{
		if (allPaused)
		{
			return;
		}
		allPaused = true;
		pausedSources.Clear();

		AudioSource[] sources = FindObjectsOfType(typeof(AudioSource)) as AudioSource[];
		foreach (AudioSource source in sources)
		{
			if (source.isPlaying)
			{
				source.Pause();
				pausedSources.Add(source);
			}
		}
	}

	public void UnpauseAllAudio()
	{
		if (!allPaused)
		{
			return;
		}
		allPaused = false;

		foreach (AudioSource source in pausedSources)
		{
			if (source != null && (source != MusicSource || UserDetails.MusicOn))
			{
				source.UnPause();
			}
		}
		pausedSources.Clear();
		UpdateAudioSettings();
	}

	public void PlayUISound(eUISound sound)
	{
		PlaySFX(sound == eUISound.Positive ? PositiveClip : NegativeClip);
	}

	public void PlayUISound(AudioClip clip)
	{
		PlaySFX(clip);
	}

	public void PlayPowerUp(AudioClip clip)
	{
		if (!CanPlay(clip) || PowerUpSource == null)
		{
			return;
		}
		PowerUpSource.clip = clip;
		PowerUpSource.Play();
	}

	public void StopPowerUp()
	{
		if (PowerUpSource != null)
		{
			PowerUpSource.Stop();
		}
	}

	public void PlayFailure()
	{
		PlaySFX(FailureClip);
	}

	public void PlayVictory()
	{
		PlaySFX(VictoryClip);
	}

	/// <summary>
	/// Once a run: the first arcade score above the high score plays it, later ones don't.
	/// </summary>
	public void PlayHighscoresJingle()
	{
		if (AlreadyReachedHighScore)
		{
			return;
		}
		AlreadyReachedHighScore = true;
		PlaySFX(HighscoresJingleClip);
	}

	public void PlayMatchLit()
	{
		PlaySFX(MatchLitClip);
	}

	public void PlayScream()
	{
		PlaySFX(ScreamClip);
	}

	public void PlayTeleport()
	{
		PlaySFX(TeleportClip);
	}

	public void PlayEnemyExplosion()
	{
		PlaySFX(EnemyExplosionClip);
	}

	public void PlayYaySound()
	{
		PlaySFX(YayClip);
	}

	private bool CanPlay(AudioClip clip)
	{
		return clip != null && UserDetails.AudioOn && !allPaused;
	}

	private void PlaySFX(AudioClip clip)
	{
		if (!CanPlay(clip) || SFXSource == null)
		{
			return;
		}
		SFXSource.PlayOneShot(clip);
	}
}
