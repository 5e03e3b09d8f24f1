/*
 * Configures an overworld level tile from its index, its unlock and current flags and a star bit
 * field, and can tie it to a required character found through CharacterManager. SetLevel stores
 * the state and lets identifyCharacterStatus override IsUnlocked for character levels. It then
 * picks the material, tile height and number position, and Refresh repeats SetLevel from the saved
 * player details. An unlocked, current level keeps the component enabled so Update flashes its
 * material.
 */
using UnityEngine;

public class OverworldLevel : MonoBehaviour
{
	public static readonly Vector3 tileScaleLocked = new Vector3(1f, 0.1f, 1f);
	public static readonly Vector3 tileScaleUnlocked = new Vector3(1f, 1f, 1f);
	public static readonly Vector3 numberOffsetLocked = new Vector3(-0.4f, 0.1f, -0.4f);
	public static readonly Vector3 numberOffsetUnlocked = new Vector3(-0.4f, 0.55f, -0.4f);
	
	[SerializeField]
	private Renderer tile;
	[SerializeField]
	private tk2dTextMesh text;
	
	[SerializeField]
	private GameObject banner;
	
	[SerializeField]
	private AtlasAnimator _characterAnimator;

	
	[SerializeField]
	private tk2dTextMesh starCost;

	[SerializeField]
	private tk2dSprite[] stars;
	
	[Header("Materials")]
	[SerializeField]
	private Material locked;
	[SerializeField]
	private Material flashing;
	[SerializeField]
	private Material unlocked;
	
	public bool IsCurrent { get; private set; }
	public bool IsUnlocked { get; private set; }
	public int Level { get; private set; }
	public CharacterManager.Character CharacterRequired {get; private set; }
	
	public void Refresh()
	{
		// Refresh always passes unlocked as true and treats the level as current only when it
		// equals the player's HighestLevel.
		SetLevel( Level, true, (Level == UserDetails.playerdetails.HighestLevel), UserDetails.playerdetails.levelStars[Level] );
	}
	
	public void SetLevel(int level, bool isUnlocked, bool isCurrent, int starsBitField)
	{
		Level = level;
		IsUnlocked = isUnlocked;
		IsCurrent = isCurrent;

		CharacterManager.Character character = null;
		bool isCharacterLocked = false;
		
		// Indices past the end of the Levels array skip the character setup, leaving the animator
		// and banner as they were.
		if (level < GameManager.Instance.Levels.Length)
		{
			Level levelData = GameManager.Instance.Levels[level];

			if (levelData != null)
			{
				//see if we need to attach a character to this level
				if (levelData.RequiresCharacter)
				{
					identifyCharacterStatus(out isCharacterLocked, out character, levelData);
				}
				else
				{
					_characterAnimator.gameObject.SetActive(false);
					
					banner.SetActive(IsUnlocked);		
				}
			}
		}

		// This loop runs after identifyCharacterStatus, so for an unlocked character the earned
		// sprites replace the backdrops set there.
		if (IsUnlocked || (CharacterRequired != null && CharacterRequired.Unlocked) )
		{
			for(int i = 0; i < stars.Length; ++i)
			{
				// Bit i marks star i as earned, so 5 (binary 101) fills stars 0 and 2 and leaves
				// star 1 as a backdrop.
				int mask = 1 << i;
				stars[i].SetSprite((mask & starsBitField) == mask ?  "Star_Icon" : "StarBackdrop_Icon");
			}	
		}
		
		text.text = (level + 1).ToString();

        if (IsUnlocked)
        {
            tile.material = unlocked;

            text.transform.localPosition = numberOffsetUnlocked;
            tile.transform.parent.localScale = tileScaleUnlocked;
        }
        else if(isCharacterLocked)
        {
            tile.material = locked;

            text.transform.localPosition = numberOffsetUnlocked;
            tile.transform.parent.localScale = tileScaleUnlocked;
        }
        else
        {
            tile.material = locked;

            text.transform.localPosition = numberOffsetLocked;
            tile.transform.parent.localScale = tileScaleLocked;
        }

        // Only the unlocked current level flashes, and every other tile leaves Update off.
        enabled = IsUnlocked && IsCurrent;
    }

    void identifyCharacterStatus(out bool isCharacterLocked, out CharacterManager.Character character, Level levelData)
    {
        isCharacterLocked = true;
        banner.SetActive(true);
        
        character = CharacterManager.Instance.ReturnCharacterById(levelData.CharacterID);
        
        _characterAnimator.gameObject.SetActive(true);
        _characterAnimator.Atlas = character.Atlas;
        
        // This overrides the isUnlocked argument: a character level counts as unlocked only when
        // the selected character matches and HighestLevel has reached this level.
        IsUnlocked = CharacterManager.Instance.CurrentCharacter.CharacterID == character.CharacterID &&
                     !(UserDetails.playerdetails.HighestLevel < Level);
        
        CharacterRequired = character;
        
        // A locked character shows one star beside its price and hides the other two; an unlocked
        // one restores three backdrops and hides the price.
        if (!character.Unlocked)
        {
            stars[0].SetSprite("Star_Icon");
            stars[1].color = Color.clear;
            stars[2].color = Color.clear;
            
            starCost.text = character.Price.ToString();
        }
        else
        {
            stars[0].SetSprite("StarBackdrop_Icon");
            stars[1].color = Color.white;
            stars[2].color = Color.white;
            stars[1].SetSprite("StarBackdrop_Icon");
            stars[2].SetSprite("StarBackdrop_Icon");
            starCost.gameObject.SetActive(false);
            banner.SetActive(true);
        }
        
        // The level number is hidden on character levels.
        text.color = Color.clear;
    }
    
    private void Update()
    {
        // Alternates materials each whole second of real time: even seconds show unlocked, odd
        // seconds show flashing.
        tile.material = Mathf.FloorToInt(Time.realtimeSinceStartup) % 2 == 0 ? unlocked : flashing;
    }
}
