using UnityEngine;

public class PowerupUpgrade : MonoBehaviour
{
	public void Show()
	{
		PopUpPanel component = GetComponent<PopUpPanel>();
		component.OpenPanelPressed();
	}

	public void Hide()
	{
		PopUpPanel component = GetComponent<PopUpPanel>();
		component.ClosePanelPressed();
	}
}
