/*
 * Stores a potion's purchase count and shop flag, with no behavior.
 */
using UnityEngine;

public class HealthPotionScale : MonoBehaviour
{
    public int purchaseCount;
    public bool isShopPotion;
}
