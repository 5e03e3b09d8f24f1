/*
 * Animates a character walking a square loop over a set of bits. As the character passes each bit,
 * the bit is hidden in the scene and its matching UI sprite switches from the grey variant to the
 * coloured one. ShowTutorial repeats forever and calls ResetTutorial at the start of each lap,
 * which puts the character back at the start corner, shows every bit and gives every UI sprite its
 * grey suffix.
 */
using System.Collections;
using UnityEngine;

public class TutorialBits : ITutorial
{
    [SerializeField]
    private Transform character;
    [SerializeField]
    private GameObject[] bits;
    [SerializeField]
    private tk2dSprite[] uiBits;

    protected override IEnumerator ShowTutorial()
    {
        AtlasAnimator animator = character.GetComponentInChildren<AtlasAnimator>();
        SpriteRenderer renderer = animator.GetComponent<SpriteRenderer>();

        // The waits in each leg add up to 1.5 s, the tween duration, so each move ends as the next
        // begins; a lap takes 6 s and finishes at the start corner that ResetTutorial uses.
        while (true)
        {
            ResetTutorial();
            Go.to(character, 1.5f, new GoTweenConfig().localPosition(new Vector3(1.5f, 0, -1.5f)));

            //Left
            yield return new WaitForSeconds(0.75f);
            // bits and uiBits are indexed together, so both need at least eight entries here, and
            // uiBits needs at least as many as bits for ResetTutorial.
            bits[0].SetActive(false);
            // Removing "_Grey" from the current sprite name selects the coloured sprite; a name
            // without the suffix is set unchanged.
            uiBits[0].SetSprite(uiBits[0].CurrentSprite.name.Replace("_Grey", string.Empty));
            yield return new WaitForSeconds(0.375f);
            bits[1].SetActive(false);
            uiBits[1].SetSprite(uiBits[1].CurrentSprite.name.Replace("_Grey", string.Empty));
            yield return new WaitForSeconds(0.375f);

            //Forwards
            animator.Animation = AtlasAnimation.GetAnimation("FrontMove");
            // flipX combined with the front or back animation gives the four facings, matching how
            // PlayerAnimations maps directions.
            renderer.flipX = true;
            Go.to(character, 1.5f, new GoTweenConfig().localPosition(new Vector3(-1.5f, 0, -1.5f)));
            yield return new WaitForSeconds(0.375f);
            bits[2].SetActive(false);
            uiBits[2].SetSprite(uiBits[2].CurrentSprite.name.Replace("_Grey", string.Empty));
            yield return new WaitForSeconds(0.375f);
            bits[3].SetActive(false);
            uiBits[3].SetSprite(uiBits[3].CurrentSprite.name.Replace("_Grey", string.Empty));

            //north
            yield return new WaitForSeconds(0.75f);
            animator.Animation = AtlasAnimation.GetAnimation("BackMove");
            renderer.flipX = true;
            Go.to(character, 1.5f, new GoTweenConfig().localPosition(new Vector3(-1.5f, 0, 1.5f)));
            yield return new WaitForSeconds(0.375f);
            bits[4].SetActive(false);
            uiBits[4].SetSprite(uiBits[4].CurrentSprite.name.Replace("_Grey", string.Empty));

            //post-north
            yield return new WaitForSeconds(0.375f);
            bits[5].SetActive(false);
            uiBits[5].SetSprite(uiBits[5].CurrentSprite.name.Replace("_Grey", string.Empty));
            yield return new WaitForSeconds(0.375f);
            bits[6].SetActive(false);
            uiBits[6].SetSprite(uiBits[6].CurrentSprite.name.Replace("_Grey", string.Empty));
            yield return new WaitForSeconds(0.375f);

            //Back
            animator.Animation = AtlasAnimation.GetAnimation("BackMove");
            renderer.flipX = false;
            Go.to(character, 1.5f, new GoTweenConfig().localPosition(new Vector3(1.5f, 0, 1.5f)));

            yield return new WaitForSeconds(0.375f);
            bits[7].SetActive(false);
            uiBits[7].SetSprite(uiBits[7].CurrentSprite.name.Replace("_Grey", string.Empty));

            yield return new WaitForSeconds(1.125f);
        }
    }

    protected override void ResetTutorial()
    {
        character.localPosition = new Vector3(1.5f, 0, 1.5f);
        AtlasAnimator animator = character.GetComponentInChildren<AtlasAnimator>();
        SpriteRenderer renderer = animator.GetComponent<SpriteRenderer>();
        animator.Animation = AtlasAnimation.GetAnimation("FrontMove");
        renderer.flipX = false;

        for (int i = 0; i < bits.Length; i++)
        {
            bits[i].SetActive(true);
            // The suffix is stripped before being appended, so repeated resets never stack
            // "_Grey".
            uiBits[i].SetSprite(uiBits[i].CurrentSprite.name.Replace("_Grey", string.Empty) + "_Grey");
        }
    }
}
