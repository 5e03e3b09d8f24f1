// Stand-in for UnityEngine.U2D.SpriteAtlas: a blank placeholder atlas holding sprite names; GetSprites returns "<name>(Clone)" sprites as Unity does.
using System.Collections.Generic;

namespace UnityEngine.U2D
{
	public class SpriteAtlas : Object
	{
		private readonly List<string> m_SpriteNames = new List<string>();

		public SpriteAtlas() { }

		public SpriteAtlas(IEnumerable<string> spriteNames)
		{
			if (spriteNames != null) m_SpriteNames.AddRange(spriteNames);
		}

		public SpriteAtlas(string name, IEnumerable<string> spriteNames) : this(spriteNames)
		{
			this.name = name;
		}

		public int spriteCount => m_SpriteNames.Count;

		public bool isVariant => false;
		public string tag => name;

		public int GetSprites(Sprite[] sprites)
		{
			if (sprites == null) return 0;
			int n = System.Math.Min(sprites.Length, m_SpriteNames.Count);
			for (int i = 0; i < n; i++)
				sprites[i] = new Sprite(m_SpriteNames[i] + "(Clone)");
			return n;
		}

		public Sprite GetSprite(string name)
		{
			return m_SpriteNames.Contains(name) ? new Sprite(name + "(Clone)") : null;
		}
	}
}
