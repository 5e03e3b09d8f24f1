/*
 * Shows a "something to buy" marker on one menu. Each frame it hides the marker, then scans the
 * locked characters the player can afford: star-priced ones with stars, or ordinary coin-priced
 * ones with coins. It shows the marker if this instance's IndicatorLocation matches the current
 * menu state. While the character selection screen is open, each frame retires the last affordable
 * index found, so the retired characters stop triggering the marker.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterSelectIndicator : MonoBehaviour
{
    [SerializeField]
    private GameObject SelectionIndicator;
    [SerializeField]
    private GameObject StarCharacterIndicator;
    private CharacterManager.Character[] allCharacters;
    [SerializeField]
    private IndicatorLocationEnum IndicatorLocation = IndicatorLocationEnum.MainMenu;
    /// <summary>
    /// Retired indices. The list is never cleared, so it lasts for this object's lifetime.
    /// </summary>
    List<int> hasBeenChecked = new List<int>();
    /// <summary>
    /// 999 is the sentinel for no indicated character.
    /// </summary>
    int currentIndicatedIndex = 999; // starting / invalid index;

    void Update()
    {
        SelectionIndicator.SetActive(false);
        CheckIndicator();

        if(MenuManager.Instance.MenuState == MenuManager.State.Menu_CharacterSelection)
        {
            SetViewedCharacter();
        }
    }

    private void OnEnable()
    {
        allCharacters = CharacterManager.Instance.Characters;
    }

    void CheckIndicator()
    {
        for (int i = 0; i < allCharacters.Length; i++)
        {
            if (hasBeenChecked.Contains(i))
                continue;

            CharacterManager.Character c = allCharacters[i];
            if (c.Unlocked == true)
                continue;
            
            // Gatcha-only and daily-reward-only characters never count as affordable. A character
            // that fails both tests leaves the marker unchanged.
            if (UserDetails.playerdetails.totalStars >= c.Price && c.PriceIsStars == true)
            {
                SetIndicatorAtIndex(i, true); //true = can buy with stars
            }
            else if (UserDetails.playerdetails.Currency >= c.Price && c.PriceIsStars == false && c.GatchaOnly == false && c.DailyRewardOnly == false)
            {
                SetIndicatorAtIndex(i, false); //false = cannot buy with stars
            }
        }
    }

    void SetIndicatorAtIndex(int index, bool canBuyWithStars)
    {
        if(IndicatorLocation == IndicatorLocationEnum.MainMenu && MenuManager.Instance.MenuState == MenuManager.State.Menu_Main)
        {
            SelectionIndicator.SetActive(true);
        }
        if(IndicatorLocation == IndicatorLocationEnum.Overworld && MenuManager.Instance.MenuState == MenuManager.State.Overworld)
        {
            SelectionIndicator.SetActive(true);
        }
        if (IndicatorLocation == IndicatorLocationEnum.LevelComplete && MenuManager.Instance.MenuState == MenuManager.State.LevelComplete)
        {
            SelectionIndicator.SetActive(true);
        }

        // The star marker reflects the last affordable character in the scan, because each hit
        // overwrites both it and currentIndicatedIndex.
        StarCharacterIndicator.SetActive(canBuyWithStars);

        currentIndicatedIndex = index;
    }

    void SetViewedCharacter()
    {
        // Retires one index per call. With three affordable characters, three frames on the
        // selection screen retire all three.
        if (currentIndicatedIndex != 999) {
            hasBeenChecked.Add(currentIndicatedIndex);
            currentIndicatedIndex = 999;
        }
    }

    public enum IndicatorLocationEnum
    {
        MainMenu = 1,
        Overworld,
        LevelComplete
    }
}
