/*
 * Button handlers for a tracking consent popup: each one passes the choice to AnalyticsHelper and
 * then closes the popup.
 */
using UnityEngine;

public class TrackingConsentPopup : MonoBehaviour
{
    [SerializeField]
    private PopUpPanel _popup;

    public void AllowTracking()
    {
        AnalyticsHelper.Instance.AllowTrackingConsent();
        _popup.ClosePanelPressed();
    }

    public void DisableTracking()
    {
        AnalyticsHelper.Instance.DisallowTrackingConsent();
        _popup.ClosePanelPressed();
    }
}
