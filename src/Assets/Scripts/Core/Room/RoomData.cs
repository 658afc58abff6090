/*
 * Holds four flags marking which sides of a room have openings.
 */
using UnityEngine;

public class RoomData : MonoBehaviour
{
    //Variables
    public bool[] openings = new bool[4];
}
