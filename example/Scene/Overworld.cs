// The host's scene: overworld screen and its level buttons (area owner fills this in).
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		partial void BuildOverworld()
		{
		}
	}
}
