using UnityEngine;

/// <summary>
/// Music and sound effects (on the "MusicManager" object, with its AudioSource).
/// Skeleton: the members the game uses; the playing comes later.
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

	public AudioClip DetonateClip;

	/// <summary>
	/// Set when the arcade high score jingle has played this run.
	/// </summary>
	public bool AlreadyReachedHighScore { get; set; }

	public void GetSFXSources()
	{
	}

	public void UpdateAudioSettings()
	{
	}

	public void PauseAllAudio()
	{
	}

	public void UnpauseAllAudio()
	{
	}

	public void PlayUISound(eUISound sound)
	{
	}

	public void PlayUISound(AudioClip clip)
	{
	}

	public void PlayPowerUp(AudioClip clip)
	{
	}

	public void StopPowerUp()
	{
	}

	public void PlayFailure()
	{
	}

	public void PlayVictory()
	{
	}

	public void PlayHighscoresJingle()
	{
	}

	public void PlayMatchLit()
	{
	}

	public void PlayScream()
	{
	}

	public void PlayTeleport()
	{
	}

	public void PlayEnemyExplosion()
	{
	}

	public void PlayYaySound()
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
