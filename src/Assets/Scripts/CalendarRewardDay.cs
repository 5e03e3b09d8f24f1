/*
 * Represents one cell of the reward calendar: it holds the configured reward type and amount and
 * switches its visuals between hidden, available and claimed. SetCharacter rebinds the cell
 * between a coin reward and a character reward using the named children "Icon", "Name", "Coins"
 * and "Value". It rewrites _reward so that CalendarReward grants whatever the cell shows.
 */
using UnityEngine;

public class CalendarRewardDay : MonoBehaviour
{
    public enum eState
    {
        /// <summary>
        /// Hidden is the default, so a fresh cell's State starts hidden.
        /// </summary>
        Hidden = default,
        Available,
        Claimed
    }
    public enum eReward : int
    {
        Coin = default,
        Detonator,
        Gatcha,
        Character
    }
    [SerializeField]
    private eReward _reward;
    [SerializeField]
    private int _amount;
    [SerializeField]
    private tk2dBaseSprite _background = null;
    [SerializeField]
    private GameObject _icon = null, _value = null, _tick = null;
    [SerializeField]
    private tk2dUIItem _button = null;

    public eState State { get; private set; }
    public eReward Reward => _reward;
    public int Amount => _amount;
    public GameObject Icon => _icon;

    public void SetCharacter(CharacterManager.Character character)
    {
        // All four named children must exist, because a failed Find returns null and .gameObject
        // then throws.
        var iconCharacter = transform.Find("Icon").gameObject;
        var nameCharacter = transform.Find("Name").gameObject;
        var iconCoins = transform.Find("Coins").gameObject;
        var valueCoins = transform.Find("Value").gameObject;

        if (character == null)
        {
            // A null character makes the cell a coin reward that still uses its configured
            // _amount.
            _reward = eReward.Coin;
            iconCharacter.SetActive(false);
            nameCharacter.SetActive(false);
            _icon = iconCoins;
            _value = valueCoins;
        }
        else
        {
            _reward = eReward.Character;
            iconCoins.SetActive(false);
            valueCoins.SetActive(false);
            _icon = iconCharacter;
            _value = nameCharacter;

            var animator = _icon.GetComponentInChildren<AtlasAnimator>();
            if (animator != null)
            {
                animator.Atlas = character.Atlas;
                animator.Sprite = "front4";
                animator.Animation = AtlasAnimation.GetAnimation("FrontMove");
            }

            var nameText = _value.GetComponent<tk2dTextMesh>();
            if (nameText)
            {
                nameText.text = character.Name;
            }
        }

        _icon.SetActive(true);
        // A character's name stays visible while hidden, but a coin value shows only once the day
        // is Available or Claimed.
        _value.SetActive(State != eState.Hidden || _reward == eReward.Character);
    }
    public void SetState(eState state)
    {
        // Starts by turning cycling off and resetting the background to the cycle's first colour,
        // so only Available re-enables cycling. Hidden then overrides the colour with translucent
        // purple.
        var colourCycle = _background.GetComponent<ColourCycle>();

        if (colourCycle)
        {
            colourCycle.enabled = false;
            _background.color = colourCycle.ColourstoCycle[0];
        }

        switch (state)
        {
            case eState.Hidden:
                _background.color = new Color32(114, 26, 180, 128);
                _value.SetActive(_reward == eReward.Character);
                _tick.SetActive(false);
                // The cell's button is enabled only in the Available state.
                _button.enabled = false;
                break;

            case eState.Available:
                _value.SetActive(true);
                _tick.SetActive(false);
                _button.enabled = true;

                if (colourCycle)
                {
                    colourCycle.enabled = true;
                    _background.color = colourCycle.ColourstoCycle[0];
                }
                break;

            case eState.Claimed:
                _value.SetActive(true);
                _tick.SetActive(true);
                _button.enabled = false;
                break;
        }

        State = state;
    }
}
