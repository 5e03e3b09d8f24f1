/*
 * Opens and closes the PopUpPanel on the same GameObject, which must carry one for Show and Hide
 * to work.
 */
using UnityEngine;

public class PowerupUpgrade : MonoBehaviour
{
	public void Show()
	{
		PopUpPanel panel = GetComponent<PopUpPanel>();
		panel.OpenPanelPressed();
	}

	public void Hide()
	{
		PopUpPanel panel = GetComponent<PopUpPanel>();
		panel.ClosePanelPressed();
	}
}
