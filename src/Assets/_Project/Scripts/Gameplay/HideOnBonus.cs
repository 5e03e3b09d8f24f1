/*
 * Each frame, deactivates ObjectToHide during a bonus level and reactivates it otherwise.
 */
using UnityEngine;

public class HideOnBonus : MonoBehaviour
{
    public GameObject ObjectToHide;

    private void Update()
    {
        if (GameManager.Instance.sessionStats.isBonusLevel)
        {
            ObjectToHide.SetActive(false);
        }
        else
        {
            ObjectToHide.SetActive(true);
        }
    }
}
