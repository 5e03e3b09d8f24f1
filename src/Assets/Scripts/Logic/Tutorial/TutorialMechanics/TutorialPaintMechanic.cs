/*
 * Loops the player walking across a row of tiles and painting each one it reaches. The paint
 * colour comes from a random theme and the other tiles use greyscale materials. The first tile
 * starts painted.
 */
using System.Collections;
using UnityEngine;

public class TutorialPaintMechanic : ITutorial
{
    [SerializeField] MeshRenderer[] tiles;
    [SerializeField] Transform player;

    Material    paintMaterial;
    Material    standardMat;
    [SerializeField] Theme greyscaleTheme;

    [SerializeField] ThemeCollection themes;

    protected override void ResetTutorial()
    {
        // New materials are picked on every reset, so each loop can use a different colour.
        paintMaterial = themes.Random.Random;
        standardMat = greyscaleTheme.Random;

        tiles[0].material = paintMaterial;
        for (int i = 1; i < tiles.Length; ++i)
        {
            MeshRenderer tile = tiles[i];
            tile.material = standardMat;
        }

        player.transform.position = new Vector3(0f, 0f, 3f);
    }

    protected override IEnumerator ShowTutorial()
    {
        while (true)
        {
            ResetTutorial();

            for (int i = 1; i < tiles.Length; ++i)
            {
                MeshRenderer tile = tiles[i];
                Go.to(player, 0.25f, new GoTweenConfig().localPosition(tile.transform.localPosition).setEaseType(GoEaseType.Linear));
                // The tile is painted halfway through the 0.25 s step; with five tiles, a loop
                // takes 4 × 0.25 = 1 s.
                yield return new WaitForSeconds(0.125f);

                tile.material = paintMaterial;
                yield return new WaitForSeconds(0.125f);
            }
        }
    }
}
