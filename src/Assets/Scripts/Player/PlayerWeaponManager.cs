using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerWeaponManager : MonoBehaviour
{
    //Variables
    //New Input System Support
    private InputSystem_Actions inputActions;
    InputAction attack;
    //Other

    [Header("---------- Weapon Variables ----------")]
    [SerializeField] private PlayerMovement playerMovement;
    public static float abilityDamage;
    public bool attackDamageEnabled;

    //Awake Is Called When Instantiated
    void Awake()
    {
        // Created in Awake, which runs before OnEnable uses it.
        inputActions = new InputSystem_Actions();
    }

    //Consumes Input With New System
    void OnEnable()
    {
        attack = inputActions.Player.Attack;
        attack.Enable();
        attack.performed += Attack;
    }

    //Disables Input
    void OnDisable()
    {
        attack.Disable();
        // Unsubscribing here keeps a later re-enable from attaching Attack twice.
        attack.performed -= Attack;
    }

    //Animation For Attack
    void Attack(InputAction.CallbackContext context)
    {
        // Input is ignored with no weapon equipped or while timeScale is 0.
        if (playerMovement.activeWeapon == null || Time.timeScale == 0)
            return;
        playerMovement.activeWeapon.GetComponentInChildren<WeaponAnimationManager>().Attack();
    }
}
