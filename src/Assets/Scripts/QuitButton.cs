/*
 * Asks for confirmation before quitting from the pause menu. Quit swaps the pause menu for the
 * confirmation and No swaps back. Yes restores the pause menu's visibility, unpauses through
 * MenuManager and starts the failure sequence.
 */
using UnityEngine;

public class QuitButton : MonoBehaviour
{
	[SerializeField]
	private MenuManager menuManager;

	[SerializeField]
	private GameManager gameManager;

	[SerializeField]
	private GameObject PauseMenu;

	[SerializeField]
	private GameObject AreYouSureMenu;

	public void QuitButtonPressed()
	{
		this.PauseMenu.SetActive(false);
		this.AreYouSureMenu.SetActive(true);
	}

	public void YesPressed()
	{
		this.PauseMenu.SetActive(true);
		this.AreYouSureMenu.SetActive(false);
		this.menuManager.TogglePause();
		this.gameManager.StartFailure();
	}

	public void NoPressed()
	{
		this.PauseMenu.SetActive(true);
		this.AreYouSureMenu.SetActive(false);
	}
}
