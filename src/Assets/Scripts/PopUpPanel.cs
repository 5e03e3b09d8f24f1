/*
 * Shows or hides one panel object and reports each open and close to MenuManager; the panel starts
 * hidden from Awake.
 */
using UnityEngine;

public class PopUpPanel : MonoBehaviour
{
	[SerializeField]
	private GameObject DisplayPanel;

	private void Awake()
	{
		DisplayPanel.SetActive(false);
	}

	public void OpenPanelPressed()
	{
		DisplayPanel.SetActive(true);
		MenuManager.Instance.OpenPopup(this);
	}

	public virtual void ClosePanelPressed()
	{
		DisplayPanel.SetActive(false);
		MenuManager.Instance.ClosePopup();
	}
}
