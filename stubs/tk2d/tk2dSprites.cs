// Stand-in for 2D Toolkit sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite, tk2dSpriteDefinition): keep the sprite name, colour and flip; draw nothing.
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;

	public tk2dSpriteDefinition(string name)
	{
		this.name = name;
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField]
	private Color _color = new Color(1f, 1f, 1f, 1f);
	[SerializeField]
	private string _spriteName = string.Empty;
	[SerializeField]
	private bool _flipX;

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public bool FlipX
	{
		get { return _flipX; }
		set { _flipX = value; }
	}

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return new tk2dSpriteDefinition(_spriteName); }
	}

	public bool SetSprite(string spriteName)
	{
		_spriteName = spriteName ?? string.Empty;
		return true;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
}
