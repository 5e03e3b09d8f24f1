/*
 * Turns a back press into a click on this object's tk2d UI item or, failing that, its interactable
 * Unity button; it is registered with BackButtonController only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackButtonHandler : MonoBehaviour, IBackButtonHandler
{
    /// <summary>
    /// Returning true makes the controller stop before offering the press to handlers registered
    /// earlier.
    /// </summary>
    public bool OnBackButton()
    {
        var uiItem = GetComponent<tk2dUIItem>();
        if (uiItem && uiItem.isActiveAndEnabled)
        {
            uiItem.SimulateClick();
            return true;
        }
        var button = GetComponent<Button>();
        if (button && button.isActiveAndEnabled && button.IsInteractable())
        {
            button.onClick.Invoke();
            return true;
        }
        return false;
    }
    private void OnEnable() => BackButtonController.AddHandler(this);
    private void OnDisable() => BackButtonController.RemoveHandler(this);
}
