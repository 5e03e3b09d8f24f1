// Stand-in for 2D Toolkit UI (tk2dUIItem): a button; SimulateClick (the host's tap) raises OnClick while it is enabled and active.
using UnityEngine;

public class tk2dUIItem : MonoBehaviour
{
	public event System.Action OnClick;

	public void SimulateClick()
	{
		if (!enabled || !gameObject.activeInHierarchy)
			return;
		if (OnClick != null)
			OnClick();
	}
}
