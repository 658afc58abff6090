/*
 * Runs in three stages, one check per frame and never going back. It first waits until each of the
 * three pedestal transforms has exactly two children. Then it waits until any pedestal's
 * WeaponGenerator reports purchased. Finally it clears out the unbought pedestals once.
 */
using UnityEngine;

public class ShopWeaponLock : MonoBehaviour
{
    //Variables

    [SerializeField] Transform pedestal1;
    [SerializeField] Transform pedestal2;
    [SerializeField] Transform pedestal3;
    bool allPedestalsFilled = false;
    bool weaponPickedUp = false;
    bool cleared = false;
    [SerializeField] WeaponGenerator pedestal1Script;
    [SerializeField] WeaponGenerator pedestal2Script;
    [SerializeField] WeaponGenerator pedestal3Script;

    //Updates Pedestal Weapos If One Is Picked Up
    void Update()
    {
        if (!allPedestalsFilled)
            allPedestalsFilled = pedestal1.childCount == 2 && pedestal2.childCount == 2 && pedestal3.childCount == 2;
        else if (!weaponPickedUp)
            weaponPickedUp = pedestal1Script.purchased || pedestal2Script.purchased || pedestal3Script.purchased;
        else if (!cleared)
        {
            WeaponGenerator[] scripts = { pedestal1Script, pedestal2Script, pedestal3Script };
            Transform[] pedestals = { pedestal1, pedestal2, pedestal3 };
            for (int i = 0; i < scripts.Length; i++)
            {
                // Purchased pedestals keep their children, and every other pedestal loses all of
                // them. For example, buying from pedestal 2 empties pedestals 1 and 3.
                if (!scripts[i].purchased)
                {
                    for (int j = pedestals[i].childCount - 1; j >= 0; j--)
                    {
                        Destroy(pedestals[i].GetChild(j).gameObject);
                    }
                }
            }
            // Setting cleared ends the stages, so the destroy pass runs only once.
            cleared = true;
        }
    }
}
