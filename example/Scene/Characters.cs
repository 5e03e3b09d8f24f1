// The host's scene: character data and the character select screen (area owner fills this in).
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		partial void BuildCharacters()
		{
		}
	}
}
