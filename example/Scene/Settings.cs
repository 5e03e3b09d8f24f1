// The host's scene: settings menu, pause, credits, consent, rate-me popups (area owner fills this in).
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		partial void BuildSettings()
		{
		}
	}
}
