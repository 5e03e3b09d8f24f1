/*
 * On enable, applies the current character's atlas with the HappyFront animation;
 * ChangeToScreamAnim switches to CrazyFront.
 */
using UnityEngine;

public class MenuCharacter : MonoBehaviour
{
	[SerializeField]
	private AtlasAnimator _animator;

	public void ChangeToScreamAnim()
	{
		_animator.Animation = AtlasAnimation.GetAnimation("CrazyFront");
	}

	private void OnEnable()
	{
		var manager = CharacterManager.Instance;
		if (manager == null) {
			return;
		}

		_animator.Atlas = manager.CurrentCharacter.Atlas;
		_animator.Animation = AtlasAnimation.GetAnimation("HappyFront");
	}
}
