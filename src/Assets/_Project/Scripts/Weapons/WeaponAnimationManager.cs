/*
 * Attack plays a swing sound, starts a new attack on WeaponDamage, sets isAttacking and advances
 * the weapon's animation, unless a starting or return-to-idle flag is set. The other public
 * methods only set flags, and Update keeps the box collider enabled exactly while isAttacking is
 * true.
 */
using UnityEngine;

public class WeaponAnimationManager : MonoBehaviour
{
  /// <summary>
  /// Interfaces can't be assigned in the Inspector, so the weapon is set as a MonoBehaviour and
  /// cast to IWeapon in Awake.
  /// </summary>
  public MonoBehaviour IWeaponReference;
  
  private IWeapon weapon;
  private BoxCollider2D weaponCollider;
  
  [Header("---- States ----")]
  public bool isAttacking = false;
  public bool isTransitioningAnimation = false;
  public bool isStartingAnimation = false;
  /// <summary>
  /// Static, so every instance shares one value.
  /// </summary>
  public static bool disableRotate = false;
  [Header("---- Audio ----")]
  public AudioClip swing;
  public float minPitch;
  public float maxPitch;
  
  private WeaponDamage weaponDamage;

  private void Awake()
  {
   weapon = IWeaponReference as IWeapon;
   weaponDamage = GetComponent<WeaponDamage>();
   weaponCollider = GetComponent<BoxCollider2D>();
  }

  public void DisableDamage()
  {
   isAttacking = false;
  }

  public void Attack()
  {
   if (isStartingAnimation || isTransitioningAnimation) { return; }
   
   MusicManager.PlaySFX(swing, minPitch, maxPitch);

   weaponDamage.NewAttack();
   isAttacking = true;
   weapon.PlayAnimation();
  }

  public void StartingSwingAnimation()
  {
	  // Toggles rather than sets, so calls must come in pairs to clear the flag.
	  isStartingAnimation = !isStartingAnimation;
  }

  public void EnableTransitionToIdle()
  {
   isTransitioningAnimation = true;
  }

  public void DisableTransitionToIdle()
  {
   isTransitioningAnimation = false;
  }
  
  public void DisableRotate()
  {
	  disableRotate = true;
  }
  
  public void EnableRotate()
  {
	  disableRotate = false;
  }

  private void Update()
  {
	  if (weaponCollider == null) { return; }
	  
   // slight bug on animator side
   // animation is unable to trigger the collider to turn itself back off
   // so instead, the collider is turned on/off based on
   // whether attacking is turned on/off
   if (isAttacking)
   {
    weaponCollider.enabled = true;
   }
   else
   {
    weaponCollider.enabled = false;
   }
  }
}
