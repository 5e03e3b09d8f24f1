/*
 * Shows the cross-promotion only while it is ready and the main menu is open with no popup. It
 * hides it otherwise, and isShowing ensures each call is made once per transition.
 */
using SOLVEDEX;
using UnityEngine;

public class CrossPromoListener : MonoBehaviour {

    private bool isShowing;
    private float _minTime = 10;

	private bool ShouldShow()
    {
        return CPConfig.Instance.IsReady && !ShouldHide();
    }

    private bool ShouldHide()
    {
        return !MenuManager.Instance.CompareState(MenuManager.State.Menu_Main) || MenuManager.Instance.PopUpActivated;
    }

    private void Update()
    {
        if (!isShowing && ShouldShow())
        {
            CPConfig.Instance.ShowCrossPromo();
            isShowing = true;
        }
        else if (isShowing && ShouldHide())
        {
            CPConfig.Instance.HideCrossPromo();
            isShowing = false;
        }
    }
}
