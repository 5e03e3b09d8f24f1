// The host's scene: shop, purchasables popup, coin packs (area owner fills this in).
using UnityEngine;

namespace ShortFusedHost
{
	public partial class SceneBuilder
	{
		partial void BuildShop()
		{
		}
	}
}
