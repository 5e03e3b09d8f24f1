/*
 * Calls Play on a serialized tk2dSpriteAnimator through a parameterless public method.
 */
using UnityEngine;

public class tk2dAnimatorPlayer : MonoBehaviour
{
    [SerializeField]
    tk2dSpriteAnimator animator;

    public void PlayAnimation()
    {
        animator.Play();
    }
}
