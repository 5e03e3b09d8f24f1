/*
 * Draws a countdown as a burning fuse. A row of pieces is built behind the character in Awake. As
 * CurrentTime runs down from TotalTime, fewer pieces show and the fire marker moves toward the
 * character. Green means paused, and red means less than 20% of the time remains.
 */
using UnityEngine;

public class TutorialTimerWidget : MonoBehaviour
{
    [SerializeField]
    int fuseCount;
    [SerializeField]
    GameObject fuseElement;
    [SerializeField]
    Transform character;
    [SerializeField]
    Transform fire;

    GameObject[] fuseInstances;
    static readonly Vector3 fuseSpacing = new Vector3(0.25f, 0f, -0.001f);

    public bool Paused { get; set; } = false;
    public float TotalTime { get; set; }
    public float CurrentTime { get; set; }


    void Awake()
    {
        fuseInstances = new GameObject[fuseCount];
        for (int i = 0; i < fuseInstances.Length; i++)
        {
            fuseInstances[i] = Instantiate(fuseElement, transform, false);
            // Pieces sit 0.25 units apart along x, starting one spacing from the character. Each
            // step also shifts z by -0.001, which keeps every piece at a different depth.
            fuseInstances[i].transform.localPosition = character.localPosition + (fuseSpacing * (i + 1));
        }
        if (fuseInstances.Length > 0)
        {
            fire.localPosition = fuseInstances[Mathf.Max(0, fuseInstances.Length - 1)].transform.localPosition + fuseSpacing;
        }
    }

    void Update()
    {
        if (!Paused)
        {
            // Unscaled time keeps the countdown independent of Time.timeScale.
            CurrentTime -= Time.unscaledDeltaTime;
        }
        var clr = Paused ? Color.green : CurrentTime / TotalTime < 0.2f ? Color.red : Color.white;
        // Maps remaining time to a piece index. With 10 pieces and 4.5 of 10 s left, floor(4.5) =
        // 4, so pieces 0 to 3 show and the fire sits on piece 4. A full timer gives 10, which is
        // clamped to 9, and negative time gives 0.
        int fuseIndex = Mathf.Clamp(Mathf.FloorToInt(fuseCount * Mathf.Clamp01(CurrentTime / TotalTime)), 0, fuseInstances.Length - 1);
        for (int i = 0; i < fuseInstances.Length; i++)
        {
            fuseInstances[i].SetActive(i < fuseIndex);
            fuseInstances[i].GetComponent<tk2dSprite>().color = clr;
        }
        if (fuseInstances.Length > 0)
        {
            fire.localPosition = fuseInstances[fuseIndex].transform.localPosition;
        }
    }
}
