/*
 * Shows a horizontal strip of selectable characters: a Random slot first, one slot per character
 * from CharacterManager, and a Coming Soon slot last. OnEnable builds the strip and picks a
 * starting slot, and OnDisable destroys it. Each frame, Update runs UpdateScroll and then
 * UpdateSelection. UpdateScroll turns mouse or touch drags into a scroll offset with momentum,
 * bounce and snapping, and moves this transform. UpdateSelection reads the slot under the
 * transform's position and refreshes the labels and buttons. The Buy and Play handlers read that
 * same slot, and OpenAtSpecificCharacter must be called before enabling for its choice to apply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.Analytics;

public class CharacterSelectionUI : MonoBehaviour
{
    /// <summary>
    /// How far, in local units, the strip may be dragged past either end before it is clamped;
    /// overshoot is eased back once input stops.
    /// </summary>
    public const float scrollBounce = 3f;
    [SerializeField]
    private float spacing;
    /// <summary>
    /// Fraction of screen height, centred vertically, in which a press starts a drag; for example
    /// 0.5 on a 1000 px screen accepts presses from 250 to 750 px.
    /// </summary>
    [SerializeField]
    private float scrollHeightPercent;
    [SerializeField]
    private float scrollSpeed;
    [SerializeField]
    private float scrollFriction;
    [Header("UI")]
    [SerializeField]
    private tk2dCamera uiCamera;
    [SerializeField]
    private tk2dTextMesh nameText;
    [SerializeField]
    private tk2dTextMesh bonusText;
    [SerializeField]
    private tk2dTextMesh priceText;
    [SerializeField]
    private tk2dTextMesh unlockText;
    [SerializeField]
    private GameObject playButton;
    [SerializeField]
    private GameObject buyButton;
    [SerializeField]
    private ColourCycle buyColourCycle;
    [SerializeField]
    private GameObject disabledButton;
    [SerializeField]
    private GameObject starIcon;
    [SerializeField]
    private GameObject coinIcon;
    [Header("Audio")]
    [SerializeField]
    private AudioSource audioScrollSource;
    [SerializeField]
    private AudioClip audioError;
    [SerializeField]
    private AudioClip audioScroll;
    [SerializeField]
    private AudioClip audioUnlock;
    [SerializeField]
    private AudioClip audioUnlockFireworks;
    [Header("Prefabs")]
    [SerializeField]
    private CharacterSelectionCharacter characterPrefab;
    [SerializeField]
    private ParticleSystem unlockParticles;

    /// <summary>
    /// One slot per strip position, placed at i * spacing; null while the component is disabled.
    /// </summary>
    private CharacterSelectionCharacter[] instances;

    /// <summary>
    /// Last pointer x in screen pixels, used to measure the drag delta between frames.
    /// </summary>
    private float inputPosition;
    private bool scrollInputEnabled;
    /// <summary>
    /// Scroll offset in local units; the transform is moved to -scroll on x, so slot i is centred
    /// when scroll equals i * spacing.
    /// </summary>
    private float scroll;
    private float scrollVelocity;
    
    private bool canUnlockForStars = false;
    private bool _cameFromOverworld = false;
        
    /// <summary>
    /// Character to centre on the next OnEnable; it is read there but not cleared afterwards.
    /// </summary>
    private CharacterManager.Character openAtSelectedCharacter;

    public void BackButton()
    {
        MenuManager menuManager = MenuManager.Instance;
        if (menuManager == null)
            return;
        // Arcade mode bypasses the menu stack and restarts arcade play directly.
        if (UserDetails.ARCADEMODE)
        {
            GameManager.Instance.PlayArcade();
            return;
        }

        menuManager.BackButtonPressed();

        // When the screen was opened from the overworld, the overworld is refreshed after the menu
        // goes back.
        if (_cameFromOverworld == true)
        {
            GameManager.Instance.ReturnOverworld().Refresh();
            
        }
    }

    public void BuyButton()
    {
        // Finds the slot nearest the current position, the same formula used by UpdateSelection;
        // for example, with spacing 2 and localPosition.x -3.2, (3.2 + 1) / 2 = 2.1 gives slot 2.
        int index = Mathf.FloorToInt(Mathf.Clamp((-transform.localPosition.x + spacing * .5f) / spacing, 0, instances.Length - 1));
        CharacterSelectionCharacter selectionCharacter = instances[index];
        CharacterManager.Character character = selectionCharacter.Character;

        // Gatcha-only and daily-reward characters cannot be bought; the matching screen is opened
        // instead.
        if (character.GatchaOnly && character.Unlocked == false)
        {
            MenuManager.Instance.OpenGatchaInCharacterSelect();
            MusicManager.Instance.PlayUISound(MusicManager.eUISound.Positive);
            return;

        }

        if (character.DailyRewardOnly && character.Unlocked == false)
        {
            MenuManager.Instance.DailyRewardsOpen();
            MusicManager.Instance.PlayUISound(MusicManager.eUISound.Positive);
            return;

        }

        CharacterManager characterManager = CharacterManager.Instance;
        // Rejects the purchase with an error sound if the character is already owned, data is
        // missing, or the matching balance (coins or total stars, chosen by PriceIsStars) is below
        // the price.
        if (character == null || character.Unlocked || UserDetails.playerdetails == null || characterManager == null || (UserDetails.playerdetails.Currency < character.Price && character.PriceIsStars == false) || (UserDetails.playerdetails.totalStars < character.Price && character.PriceIsStars ==true ))
        {
            MusicManager.Instance.PlayUISound(audioError);
            return;
        }
        
        character.Unlocked = true;
        // Only coin prices are deducted here; for star prices the total only has to reach the
        // price.
        if (character.PriceIsStars == false)
        {
            UserDetails.Instance.RemoveCoins(character.Price);
        }
        // Selection and save happen before the ceremony starts, so the unlock is recorded even if
        // the screen closes during the animation.
        characterManager.SelectCharacter(character);
        characterManager.SaveCharacters();
        characterManager.CheckAchievements();
        
        // The buttons swap at once, while the slot sprite only updates at the end of
        // UnlockCeremony.
        playButton.SetActive(true);
        buyButton.SetActive(false);
        StartCoroutine(UnlockCeremony(selectionCharacter));
    }
    
    public void PlayButton()
    {
        // select current character
        CharacterManager characterManager = CharacterManager.Instance;
        if (characterManager != null)
        {
            int index = Mathf.FloorToInt(Mathf.Clamp((-transform.localPosition.x + spacing * .5f) / spacing, 0, instances.Length - 1));
            CharacterSelectionCharacter selectionCharacter = instances[index];
            // The Random slot asks the manager to pick a character, while the Coming Soon slot
            // leaves the current selection unchanged.
            if (selectionCharacter.IsRandom)
                characterManager.SelectRandom();
            else if (selectionCharacter.IsComingSoon == false)
                characterManager.SelectCharacter(selectionCharacter.Character);
        }

        // move to pregame menu
        MenuManager menuManager = MenuManager.Instance;

        if (menuManager == null)
            return;

        if (UserDetails.ARCADEMODE)
        {
            GameManager.Instance.PlayArcade();

            return;
        }

        if (!_cameFromOverworld)
            menuManager.MenuButtonPressed();
        else
        {
            // From the overworld, play starts straight away after a short control delay instead of
            // going to the pregame menu.
            menuManager.PlayGameWithControlDelay(0.1f);
            GameManager.Instance.ReturnOverworld().Refresh();
        }
    }

    public void ReturnHome()
    {
        MenuManager.Instance.MenuState = MenuManager.State.Menu_Main;
    }

    void UpdateScroll()
    {
        // Scrolling is ignored outside this menu state and while a popup or the gatcha is open, so
        // drags on those do not move the strip.
        if (MenuManager.Instance.MenuState != MenuManager.State.Menu_CharacterSelection)
            return;

        if (MenuManager.Instance.PopUpActivated || MenuManager.Instance.GatchaOpen())
            return;

        bool hasInput = true;

        if (Input.GetMouseButtonDown(0))
        {
            float y = Input.mousePosition.y;

            float center = Screen.height * .5f;
            float bounds = Screen.height * scrollHeightPercent * .5f;

            // A drag only starts if the press lands inside the vertical band; presses outside
            // leave scrolling disabled until the button is released.
            scrollInputEnabled = y >= center - bounds && y <= center + bounds;
            if (scrollInputEnabled)
            {
                inputPosition = Input.mousePosition.x;
                scrollVelocity = 0;
            }
        }
        else if (Input.GetMouseButton(0))
        {
            if (scrollInputEnabled)
            {
                float x = Input.mousePosition.x;
                float delta = inputPosition - x;

                // Converts the pixel delta into UI world units using the camera's visible width,
                // so the strip follows the finger one-to-one.
                scroll += delta / Screen.width * uiCamera.ScreenExtents.width;

                inputPosition = x;
            }
        }
        else if (Input.GetMouseButtonUp(0))
        {
            if (scrollInputEnabled)
            {
                float x = Input.mousePosition.x;
                float delta = inputPosition - x;
                // Falls back to 100 when the platform reports no DPI, avoiding a division by zero.
                float dpi = Screen.dpi > 0 ? Screen.dpi : 100;

                // Release speed is the last frame's delta, normalised by screen width and DPI,
                // scaled by scrollSpeed and divided by unscaled frame time, so it is independent
                // of frame rate and time scale.
                scrollVelocity = delta / Screen.width / dpi * scrollSpeed / Time.unscaledDeltaTime;
            }
        }
        else
        {
            hasInput = false;
            // With no button activity, the next press is allowed to re-test the band.
            scrollInputEnabled = true;
        }
        
        int charactercount = instances == null ? 0 : instances.Length;
        // Largest in-range scroll value, the centre of the last slot; with no instances it becomes
        // -spacing.
        float max = (charactercount - 1) * spacing;

        scrollVelocity *= scrollFriction;

        if (scroll < 0)
        {
            // Past an end, momentum is cut in proportion to the overshoot; at the full
            // scrollBounce distance the velocity reaches zero.
            scrollVelocity = Mathf.Lerp(scrollVelocity, 0f, scroll / -scrollBounce);
        }
        else if (scroll > max)
        {
            scrollVelocity = Mathf.Lerp(scrollVelocity, 0f, (scroll - max) / scrollBounce);
        }

        // Tiny residual velocity is zeroed so the snap step below can start.
        if (Mathf.Abs(scrollVelocity) < 0.01f)
        {
            scrollVelocity = 0;
        }

        scroll += scrollVelocity;
        // Clamp guarantees the overshoot never exceeds scrollBounce, which keeps the Lerp factors
        // above within 0 to 1.
        scroll = Mathf.Clamp(scroll, -scrollBounce, max + scrollBounce);

        // Once released and at rest, the offset eases back into range or onto the nearest slot
        // centre; a factor of unscaled delta / 0.1 is about 0.17 per frame at 60 fps.
        if (!hasInput && scrollVelocity == 0)
        {
            if (scroll < 0)
            {
                scroll = Mathf.Lerp(scroll, 0f, Time.unscaledDeltaTime / 0.1f);
            }
            else if (scroll > max)
            {
                scroll = Mathf.Lerp(scroll, max, Time.unscaledDeltaTime / 0.1f);
            }
            else
            {
                // Nearest slot: with spacing 2 and scroll 2.9, floor(3.9 / 2) gives slot 1, so the
                // strip eases toward 2.
                int index = Mathf.FloorToInt(Mathf.Clamp((scroll + spacing * .5f) / spacing, 0, charactercount - 1));
                scroll = Mathf.Lerp(scroll, index * spacing, Time.unscaledDeltaTime / 0.1f);
            }
        }

        // The transform trails scroll smoothly, and selection is read from the transform, so the
        // highlighted slot changes only as the strip visibly moves.
        transform.localPosition = Vector3.Lerp(transform.localPosition, Vector3.left * scroll, Time.unscaledDeltaTime / 0.1f);
    }

    private void UpdateSelection(bool force = false)
    {
        int index = Mathf.FloorToInt(Mathf.Clamp((-transform.localPosition.x + spacing * .5f) / spacing, 0, instances.Length - 1));
        // Nothing is done while the slot under the strip is already selected, unless force is set,
        // as on enable.
        if (instances[index].IsSelected && !force)
            return;

        // Clears every selected flag, which also resolves several slots being flagged in OnEnable;
        // the scroll sound plays only when a different slot had been selected.
        for (int i = 0; i < instances.Length; ++i)
        {
            if (instances[i].IsSelected)
            {
                instances[i].IsSelected = false;
                instances[i].UpdateSprite();

                if (i != index && UserDetails.AudioOn)
                    audioScrollSource.PlayOneShot(audioScroll);
            }
        }

        CharacterSelectionCharacter selectionCharacter = instances[index];
        selectionCharacter.IsSelected = true;

        if (selectionCharacter.IsComingSoon)
        {
            nameText.text = "Coming Soon";
            bonusText.text = string.Empty;
            playButton.SetActive(false);
            buyButton.SetActive(false);
            disabledButton.SetActive(true);
        }
        else if (selectionCharacter.IsRandom)
        {
            nameText.text = "Random";
            bonusText.text = string.Empty;
            playButton.SetActive(true);
            buyButton.SetActive(false);
            disabledButton.SetActive(false);
        }
        else
        {
            nameText.text = selectionCharacter.Character.Name;
            switch (selectionCharacter.Character.Bonus)
            {
                case CharacterManager.CharacterBonus.DoubleCoins: bonusText.text = "x2 Coin Bonus"; break;
                case CharacterManager.CharacterBonus.DoubleScore: bonusText.text = "x2 Points Bonus"; break;
                case CharacterManager.CharacterBonus.MoreCoins: bonusText.text = "More Coins Bonus"; break;
                case CharacterManager.CharacterBonus.RageOnly: bonusText.text = "Destruction Bonus"; break;
                case CharacterManager.CharacterBonus.SpeedOnly: bonusText.text = "Overcharged Bonus"; break;
                case CharacterManager.CharacterBonus.SlowMo: bonusText.text = "Slow-Mo Bonus"; break;
                case CharacterManager.CharacterBonus.SpeedUp: bonusText.text = "Speed-Up Bonus"; break;
                default: bonusText.text = string.Empty; break;
            }

            //select bonus colour cycle text
            ColourCycle bonusCycle = bonusText.GetComponent<ColourCycle>();
            // Resets the bonus text's colour cycle to its first colour when the shown character
            // changes.
            if (bonusCycle)
            {
                bonusCycle.SetColourManually(bonusCycle.ColourstoCycle[0]);
            }

            priceText.text = selectionCharacter.Character.Price.ToString();
            playButton.SetActive(selectionCharacter.Character.Unlocked);
            buyButton.SetActive(!selectionCharacter.Character.Unlocked);

            if (buyButton.activeSelf)
            {
                // Label precedence for a locked character: affordable star price shows UNLOCK!,
                // then gatcha WIN!, then daily reward EARN!, and otherwise the plain price with a
                // coin or star icon.
                if(selectionCharacter.Character.PriceIsStars == true && UserDetails.playerdetails.totalStars >= selectionCharacter.Character.Price)
                {
                    unlockText.text = "UNLOCK!";
                    canUnlockForStars = true;
                    unlockText.gameObject.SetActive(true);
                    priceText.gameObject.SetActive(false);
                    starIcon.gameObject.SetActive(false);
                    coinIcon.gameObject.SetActive(false);
                    buyColourCycle.enabled = true;
                }
                else if (selectionCharacter.Character.GatchaOnly == true)
                {
                    unlockText.text = "WIN!";
                    canUnlockForStars = false;
                    unlockText.gameObject.SetActive(true);
                    priceText.gameObject.SetActive(false);
                    starIcon.gameObject.SetActive(false);
                    coinIcon.gameObject.SetActive(false);
                    buyColourCycle.enabled = true;
                }
                else if (selectionCharacter.Character.DailyRewardOnly == true)
                {
                    unlockText.text = "EARN!";
                    canUnlockForStars = false;
                    unlockText.gameObject.SetActive(true);
                    priceText.gameObject.SetActive(false);
                    starIcon.gameObject.SetActive(false);
                    coinIcon.gameObject.SetActive(false);
                    buyColourCycle.enabled = true;
                }
                else
                {
                    // The buy button's cycle is stopped and set to white so a plain price button
                    // does not keep the colour it had while pulsing.
                    buyColourCycle.SetColourManually(Color.white);
                    buyColourCycle.enabled = false;
                    canUnlockForStars = false;
                    priceText.gameObject.SetActive(true);
                    unlockText.gameObject.SetActive(false);
                    coinIcon.SetActive(selectionCharacter.Character.PriceIsStars == false);
                    starIcon.SetActive(selectionCharacter.Character.PriceIsStars == true);
                }
            }

            disabledButton.SetActive(false);
        }
    }

    IEnumerator UnlockCeremony(CharacterSelectionCharacter character)
    {
        // Waits use realtime so the ceremony runs even when the game's time scale is zero.
        ParticleSystem particles = Instantiate(unlockParticles);

        MusicManager.Instance.PlayUISound(audioUnlock);
        yield return new WaitForSecondsRealtime(0.25f);
        MusicManager.Instance.PlayUISound(audioUnlockFireworks);
        yield return new WaitForSecondsRealtime(0.75f);
        // The slot sprite changes to its unlocked look only after the 1 second of sounds and
        // fireworks.
        character.UpdateSprite();
        AnalyticsHelper.Instance.Event("Purchased_Character", new Dictionary<string, object>()
        {
            { "Name", character.Character.Name },
            { "Price", character.Character.Price },
        });
    }

    public void OpenAtSpecificCharacter(bool cameFromOverworld, CharacterManager.Character character = null)
    {
        // Only stored here; OnEnable uses these values, so this call has to come before the panel
        // is enabled.
        _cameFromOverworld = cameFromOverworld;
        openAtSelectedCharacter = character;
    }

    void OnDisable()
    {
        // The slots are rebuilt on every enable, so they are destroyed here to avoid duplicates.
        if (instances != null)
        {
            foreach (var instance in instances)
            {
                if (instance != null)
                {
                    Destroy(instance.gameObject);
                }
            }

            instances = null;
        }
    }

    void OnEnable()
    {
        CharacterManager characterManager = CharacterManager.Instance;
        var customCharacters = characterManager.Characters;
        // Two extra slots: index 0 for Random and the last index for Coming Soon, so character i -
        // 1 sits in slot i.
        instances = new CharacterSelectionCharacter[customCharacters.Length + 2];

        // The prefab is disabled while cloning so each copy starts inactive and is configured
        // before it activates; it is re-enabled after the loop.
        characterPrefab.gameObject.SetActive(false);
        for (int i = 0; i < instances.Length; ++i)
        {
            CharacterSelectionCharacter selectionCharacter = Instantiate(characterPrefab, transform, false);
            selectionCharacter.transform.localPosition = Vector3.right * i * spacing;
            instances[i] = selectionCharacter;

            // these are random/coming soon characters
            if (i == 0)
            {
                selectionCharacter.IsRandom = true;
            }
            else if (i == instances.Length - 1)
            {
                selectionCharacter.IsComingSoon = true;
            }
            else
            {
                // setup the character data
                selectionCharacter.Character = customCharacters[i -1];

                // select the current character straight away
                if (openAtSelectedCharacter != null && selectionCharacter.Character == openAtSelectedCharacter)
                {
                    selectionCharacter.IsSelected = true;
                    scroll = i * spacing;
                    transform.localPosition = Vector3.left * scroll;
                }
                else if(UserDetails.playerdetails.totalStars >= selectionCharacter.Character.Price && selectionCharacter.Character.PriceIsStars == true && selectionCharacter.Character.Unlocked == false && openAtSelectedCharacter == null)
                {
                    selectionCharacter.IsSelected = true;
                    scroll = i * spacing;
                    transform.localPosition = Vector3.left * scroll;
                }
                else if (selectionCharacter.Character == characterManager.CurrentCharacter && openAtSelectedCharacter == null)
                {
                    selectionCharacter.IsSelected = true;
                    scroll = i * spacing;
                    transform.localPosition = Vector3.left * scroll;
                }
            }

            selectionCharacter.UpdateSprite();
            selectionCharacter.gameObject.SetActive(true);
        }
        characterPrefab.gameObject.SetActive(true);

        // Forced so labels and buttons are filled in even though a slot may already be flagged as
        // selected.
        UpdateSelection(true);
    }

    void Update()
    {
        UpdateScroll();
        UpdateSelection();
    }
}
