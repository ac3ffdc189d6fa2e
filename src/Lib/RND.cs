/*
 * Returns true when Random.value exceeds 0.5, logging each drawn value.
 */
using UnityEngine;

namespace Lib
{
    public class RND
    {
        static public bool FlipCoin()
        {
            float coin = Random.value;

            Debug.Log(coin);

            return coin > 0.5f;
        }
    }
}
