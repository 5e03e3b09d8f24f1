using UnityEngine;

/// <summary>
/// The splash shown when the game starts (MenuManager.State.SplashScreen).
/// After a short time it moves on by itself: to the first-play tutorial when the
/// tutorial has never been shown, else to the main menu.
/// </summary>
public class SplashScreen : MonoBehaviour
{
	[SerializeField]
	private float duration = 2f;

	private Timer.Handle _pending;

	public void Show()
	{
		gameObject.SetActive(true);

		CancelPending();
		_pending = Timer.In(duration, MoveOn, new Timer.Handle());
	}

	public void Hide()
	{
		CancelPending();
		gameObject.SetActive(false);
	}

	private void CancelPending()
	{
		if (_pending != null)
		{
			_pending.Cancel();
			_pending = null;
		}
	}

	private void MoveOn()
	{
		_pending = null;

		var menu = MenuManager.Instance;
		if (menu == null || menu.MenuState != MenuManager.State.SplashScreen)
		{
			return;
		}

		if (!UserDetails.hasShownTutorial)
		{
			menu.FirstPlayThrough();
		}
		else
		{
			menu.MenuState = MenuManager.State.Menu_Main;
		}
	}
}
