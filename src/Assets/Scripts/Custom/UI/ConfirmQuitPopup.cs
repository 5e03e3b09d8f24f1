/*
 * A popup panel whose quit action closes the running application.
 */
using UnityEngine;

public class ConfirmQuitPopup : PopUpPanel
{
    public void QuitApplication()
    {
        Debug.Log("Quitting Application");
        Application.Quit();
    }
}
