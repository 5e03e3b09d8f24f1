/*
 * Cycles the colour of whichever of the text, sprite or sliced sprite are assigned through
 * ColourstoCycle. By default it steps to the next colour every TimeToChange seconds. With
 * GradualPulse it eases toward the current target instead. CycleForTime limits cycling to a
 * countdown set by ResetCycleForTime, after which the targets are held black. SetColourManually
 * sets all targets directly, but a running cycle will overwrite it.
 */
using UnityEngine;

public class ColourCycle : MonoBehaviour {

    public Color[] ColourstoCycle = new Color[6];

    public tk2dTextMesh Text;
    public tk2dSprite sprite;
    public tk2dSlicedSprite slicedsprite;

    public float TimeToChange = 1;
    float time;

    int index = 0;

    public bool CycleForTime;
    float CycleTime;

    public bool GradualPulse;
    Color targetColour;

    public bool PauseEnabled = false;

	// Use this for initialization
	void Start () {
        // Needs at least one colour in the array, since the first entry is read here.
        targetColour = ColourstoCycle[0];
	}
	
	// Update is called once per frame
	void Update () {

        // This branch adds a fixed 0.01 per frame, independent of frame time, and runs in addition
        // to the timed cycling below, which also advances the same timer and index.
        if (PauseEnabled)
        {
            time += (0.01f);

            if (time > TimeToChange)
            {
                time = 0;
                index++;

                if (index > ColourstoCycle.Length - 1)
                {
                    index = 0;
                }

                if (Text != null)
                    Text.color = ColourstoCycle[index];
                if (sprite != null)
                    sprite.color = ColourstoCycle[index];

                if (slicedsprite != null)
                    slicedsprite.color = ColourstoCycle[index];
            }
        }

        if (CycleForTime)
        {
            CycleTime -= Time.deltaTime;
            // After the countdown, targets are set black every frame and the return skips all
            // cycling until ResetCycleForTime gives a positive duration.
            if (CycleTime <= 0)
            {
                if (Text != null)
                    Text.color = Color.black;
                if (sprite != null)
                    sprite.color = Color.black;

                if (slicedsprite != null)
                    slicedsprite.color = Color.black;

                return;
            }
        }

        if (!GradualPulse)
        {
            time += Time.deltaTime;

            if (time > TimeToChange)
            {
                time = 0;
                index++;

                if (index > ColourstoCycle.Length - 1)
                {
                    index = 0;
                }

                if (Text != null)
                    Text.color = ColourstoCycle[index];
                if (sprite != null)
                    sprite.color = ColourstoCycle[index];

                if (slicedsprite != null)
                    slicedsprite.color = ColourstoCycle[index];
            }
        }
        else
        {
            time += Time.deltaTime;

            if (time > TimeToChange)
            {
                time = 0;
                index++;

                if (index > ColourstoCycle.Length - 1)
                {
                    index = 0;
                }

                targetColour = ColourstoCycle[index];
            }

            if (Text != null)
            {
                // Moves a fraction of deltaTime * 3 toward the target each frame, about 5 percent
                // at 60 fps, so colours blend rather than jump.
                Text.color = Color.Lerp(Text.color, targetColour, Time.deltaTime * 3.0f);
            }
            if (sprite != null)
            {
                sprite.color = Color.Lerp(sprite.color, targetColour, Time.deltaTime * 3.0f);
            }
            if (slicedsprite != null)
            {
                slicedsprite.color = Color.Lerp(slicedsprite.color, targetColour, Time.deltaTime * 3.0f);
            }
        }

	}

    public void ResetCycleForTime(float duration)
    {
        CycleTime = duration;
    }

    public void SetColourManually(Color colour)
    {
        if (Text != null)
            Text.color = colour;
        if (sprite != null)
            sprite.color = colour;
        if (slicedsprite != null)
            slicedsprite.color = colour;
    }
}
