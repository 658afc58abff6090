/*
 * Reacts to the player's first entry into a room trigger. It shows the POI object, has the
 * parent's RoomArtGenerator apply its color and expand the map, and disables its own
 * BoxCollider2D. The Blockades coroutine shows the blockades and destroys them once the POI's
 * child count leaves the three-child state.
 */
using System.Collections;
using UnityEngine;

public class NonSpawnerCollider : MonoBehaviour
{
    [SerializeField] private GameObject POI;
    [SerializeField] private GameObject blockades;
    public GameObject mapColor;
    
    private GameObject weapon;

    public bool playerEntered;
    private void OnTriggerEnter2D(Collider2D other)
    {
        // The playerEntered flag and the disabled collider both keep this from running more than
        // once per room.
        if (other.CompareTag("Player") && !playerEntered)
        {
            playerEntered = true;
            GetComponent<BoxCollider2D>().enabled = false;
            POI.SetActive(true);
            
            RoomArtGenerator roomArtGenerator = gameObject.transform.parent.GetComponent<RoomArtGenerator>();
            roomArtGenerator.ApplyColor();
            roomArtGenerator.ExpandMap();
        }
    }

    public IEnumerator Blockades()
    {
        blockades.SetActive(true);

        Transform pedestal = POI.GetComponent<Transform>();
        
        //Wait for weapon/item to spawn
        while (pedestal.childCount == 2)
        {
            yield return null;
        }

        while (true)
        {
            // The POI is treated as holding the item at child index 1 only while it has exactly
            // three children. With any other count, weapon is null and the blockades are removed.
            weapon = pedestal.childCount == 3 ? pedestal.GetChild(1).gameObject : null;
            if (weapon == null)
            {
                Destroy(blockades);
                break;
            }
            yield return null;
        }
    }
}
