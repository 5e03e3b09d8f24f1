/*
 * Gives a bonus score a two-step pulse: DoPulseEffect calls ScorePulse.PulseOut and starts a
 * timer, and after just over 0.85 s Update calls PulseIn and stops.
 */
using UnityEngine;

public class BonusScorePulse : MonoBehaviour
{
    private float time;

    private bool DoEffect;

    void Update()
    {
        if (DoEffect)
        {
            time += Time.deltaTime;
            if (time > 0.85f)
            {
                time = .0f;
                if (GetComponent<ScorePulse>())
                {
                    GetComponent<ScorePulse>().PulseIn();
                    DoEffect = false;
                }
            }
        }
    }

    public void DoPulseEffect()
    {
        if (GetComponent<ScorePulse>())
        {
            GetComponent<ScorePulse>().PulseOut(1.3f);
            DoEffect = true;
        }
    }
}
