// The host's scene: level prefabs, themes, tiles, collectables, in-game HUD (area owner fills this in).
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		partial void BuildLevel()
		{
			// TODO (Level area): GameManager's levels/bonusLevels/arcadeLevels come from the shipped level JSON.
			// Managers.cs calls a static Level.LoadAll(string folder) (Data/Levels, Data/BonusLevels, Data/ArcadeLevels)
			// when Level has one; else set them here: Set(Get<GameManager>(), "levels", ...).
		}
	}
}
