// The host's scene: enemy prefabs (area owner fills this in).
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		partial void BuildEnemies()
		{
		}
	}
}
