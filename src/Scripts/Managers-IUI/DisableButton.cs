/*
 * Each frame, greys out whichever button parts are assigned and disables the collider while the
 * game is paused; any unassigned part is skipped.
 */
using UnityEngine;

public class DisableButton : MonoBehaviour 
{
	public tk2dSlicedSprite ButtonSlicedSprite;
	public tk2dSprite ButtonSprite;
	public Collider ButtonCollider;
	public Color DisabledColour;
	public Color EnabledColour;

	// Update is called once per frame
	void Update () 
	{
		bool paused = MenuManager.Instance.GamePaused;

		if(ButtonCollider!=null)
		{
			ButtonCollider.enabled = !paused;
		}

		if(ButtonSlicedSprite!=null)
		{
			ButtonSlicedSprite.color = paused?DisabledColour:EnabledColour;
		}


		if(ButtonSprite != null)
		{
			ButtonSprite.color = paused?DisabledColour:EnabledColour;
		}
	}
}
