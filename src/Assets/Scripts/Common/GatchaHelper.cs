/*
 * Picks a random prize from a serialized list, with each entry weighted by its chance.
 */
using UnityEngine;

public class GatchaHelper : MonoBehaviour
{

    public enum ePrizeType
    {
        None,
        Character,
        Coin,
        Detonator
    }

    [System.Serializable]
    public struct Prize
    {
        public ePrizeType type;
        public int amount;
        public float weight;

        public static Prize None
        {
            get
            {
                return new Prize()
                {
                    type = ePrizeType.None,
                    amount = 0
                };
            }

        }
    }

    [SerializeField]
    private Prize[] prizes;

    public Prize GetPrize()
    {
        float totalWeight = 0;

        for (int i = 0; i < prizes.Length; i++)
        {
            totalWeight += prizes[i].weight;
        }

        float rnd = Random.Range(0f, totalWeight);
        float current = 0;

        for (int i = 0; i < prizes.Length; i++)
        {
            current += prizes[i].weight;

            // Example: weights 1 and 3 give a total of 4. A roll of 2.5 passes the first
            // cumulative value 1 and stops at 4, so the second prize is chosen. A roll of exactly
            // 1 picks the first. When every weight is 0 the roll is 0, so the first prize is
            // picked.
            if (rnd <= current)
            {
                return prizes[i];
            }
        }

        // This is reached when the prizes array is empty, because the loop then has nothing to
        // return.
        throw new System.ArithmeticException("GatchaHelper.GetPrize: could not find a prize with with weights; current = " + current + ", weight = " + rnd + ", totalWeight = " + totalWeight);
    }
}
