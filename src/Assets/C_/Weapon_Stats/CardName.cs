/*
 * Holds a card's name and its sprite object as plain public fields.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardName : MonoBehaviour
{
    public string cardName;
    public GameObject cardSprite;
}
