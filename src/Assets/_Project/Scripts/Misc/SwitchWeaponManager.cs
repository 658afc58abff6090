/*
 * Toggles between a weapon's pickup sprite and the equipped weapon object: each call flips a held
 * flag, marks the weapon purchased and swaps which object is active.
 */
using UnityEngine;

public class SwitchWeaponManager : MonoBehaviour
{
    [SerializeField] private WeaponStatsGenerator weaponStatsGenerator;
    [SerializeField] private GameObject weapon;
    public GameObject sprite;
    
    private bool isHeld = false;
    public void Switch()
    {
        isHeld = !isHeld;
        
        if (isHeld)
        {
            // Only taking the weapon copies its evade chance into the static PlayerHealth field;
            // putting it down leaves that value as it was.
            PlayerHealth.evadeChance = weaponStatsGenerator.evadeChance;
        }
        
        weaponStatsGenerator.purchased = true;
        
        if (!isHeld)
        {
	        // On put-down, the y scale is reset to 1 and the attack flags are cleared, so the
	        // weapon is not left mid-swing.
	        weapon.transform.localScale = new Vector3(weapon.transform.localScale.x, 1f, weapon.transform.localScale.z);
	        // reset animations
	        WeaponAnimationManager animationManager = weapon.GetComponent<WeaponAnimationManager>();
	        animationManager.isAttacking = false;
           animationManager.isTransitioningAnimation = false;
           animationManager.isStartingAnimation = false;
        }
        
        sprite.SetActive(!isHeld);
        weapon.SetActive(isHeld);
    }
}
