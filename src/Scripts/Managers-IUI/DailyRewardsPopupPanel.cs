/*
 * Popup that, when opened from the shop through OpenViaShop, reopens the shop popup on close; the
 * flag is cleared so later ordinary openings close normally.
 */
using UnityEngine;

public class DailyRewardsPopupPanel : PopUpPanel
{
    [SerializeField] private PopUpPanel _shopPopup;

    private bool _openedViaShop;

    public override void ClosePanelPressed()
    {
        base.ClosePanelPressed();
        if (_openedViaShop)
        {
            _openedViaShop = false;
            MenuManager.Instance.OpenPopup(_shopPopup);
        }
    }
    
    public void OpenViaShop()
    {
        _openedViaShop = true;
        OpenPanelPressed();
    }
}
