// Stand-in for 2D Toolkit animation (tk2dSpriteAnimator, tk2dSpriteAnimationClip): remembers which clip plays; frames are not drawn.
using UnityEngine;

public class tk2dSpriteAnimationClip
{
	public string name;

	public tk2dSpriteAnimationClip(string name)
	{
		this.name = name;
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	[SerializeField]
	private string _clipName = string.Empty;
	private bool _playing;

	public tk2dSpriteAnimationClip CurrentClip
	{
		get { return new tk2dSpriteAnimationClip(_clipName); }
	}

	public bool Playing
	{
		get { return _playing; }
	}

	public tk2dBaseSprite Sprite
	{
		get { return GetComponent<tk2dBaseSprite>(); }
	}

	public void Play()
	{
		_playing = true;
	}

	public void Play(string name)
	{
		_clipName = name ?? string.Empty;
		_playing = true;
	}

	public void Stop()
	{
		_playing = false;
	}
}
