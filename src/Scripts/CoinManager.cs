/*
 * Keeps a static coin total shared by all scripts, zeroed on Start.
 */
using UnityEngine;

public class CoinManager : MonoBehaviour
{
    public static float coins;

    void Start()
    {
        coins = 0f;
    }
}
