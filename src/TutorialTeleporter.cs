/*
 * Loops a teleport demonstration. The character walks into the first teleporter, both teleporters
 * play their enter and exit particles and switch materials, and the character disappears for half
 * a second. It then reappears at the second teleporter and walks out, so each pass lasts 4 s.
 */
using System.Collections;
using UnityEngine;

public class TutorialTeleporter : ITutorial
{
    [SerializeField]
    Transform character;
    [SerializeField]
    LevelTeleporter teleporter1;
    [SerializeField]
    LevelTeleporter teleporter2;


    protected override IEnumerator ShowTutorial()
    {
        while (true)
        {
            ResetTutorial();
            Go.to(character, 1.5f, new GoTweenConfig().localPosition(new Vector3(-1f, 0f, -1.5f)).setEaseType(GoEaseType.BackIn));
            yield return new WaitForSeconds(1.5f);
            // Both new particle objects are moved onto the character's layer.
            teleporter1.InstantiateParticles(teleporter1.EnterParticles).layer = character.gameObject.layer;
            teleporter2.InstantiateParticles(teleporter2.ExitParticles).layer = character.gameObject.layer;
            teleporter1.SwitchMaterials();
            teleporter2.SwitchMaterials();
            character.gameObject.SetActive(false);
            yield return new WaitForSeconds(0.5f);
            character.gameObject.SetActive(true);
            // The exit path mirrors the entry path, 2 units to the right at x = 1 instead of -1.
            // It uses a BackOut ease to match the BackIn used on the way in.
            character.localPosition = new Vector3(1f, 0f, 1.5f);
            Go.to(character, 1.5f, new GoTweenConfig().localPosition(new Vector3(1f,    0f, -1.5f)).setEaseType(GoEaseType.BackOut));
            yield return new WaitForSeconds(2f);
        }
    }

    protected override void ResetTutorial()
    {
        character.localPosition = new Vector3(-1f, 0f, 1.5f);
    }
}
