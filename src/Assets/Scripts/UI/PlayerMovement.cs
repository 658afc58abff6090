/*
 * Turns stick input into physics movement, a timed dodge with a refilling stamina bar, footstep
 * sounds and a single use of the interact key that opens weapon, potion and anvil menus or takes
 * the stairs. Update reads input every frame and FixedUpdate applies it; dodging is driven by
 * three flags that the dodge coroutine clears in a set order. An interact press first acts inside
 * whatever PlayerMenuManager menu is open, then opens a short window in which OnTriggerStay2D may
 * react to the object the player is standing on. Buying and drinking rely on the price and coin
 * check that PlayerMenuManager worked out when the menu opened.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Handles player movement, dodging, weapon interactions and related UI.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
    // ─────────────────────────────
    //  Singleton & Components
    // ─────────────────────────────
    [Header("----- Singleton & Components ----")]
    private static PlayerMovement instance;
    private InputSystem_Actions inputActions;
    private Rigidbody2D rb;
    public Animator animator;

    // ─────────────────────────────
    //  Input Actions
    // ─────────────────────────────
    [Header("----- Input Actions ----")]
    private InputAction move;
    private InputAction interact;
    private InputAction look;
    private InputAction dodge;

    // ─────────────────────────────
    //  UI References
    // ─────────────────────────────
    [Header("----- UI References ----")]
    [SerializeField] private Slider dashSlider;
    [SerializeField] private Image fillColor;

    // ─────────────────────────────
    //  Movement
    // ─────────────────────────────
    [Header("----- Movement ----")]
    public Vector2 moveInput;
    public Vector2 lookInput;

    private bool isDodging = false;       // True during dodge.
    private bool isDodgePressed = false;  // True when dodge key is pressed.
    private bool dodgeCooldown = false;   // True when dodge is in cooldown.

    private bool isInteractPressed = false; // Prevents multiple interactions in one frame.
    [SerializeField] private PlayerMenuManager playerMenuManager;

    // ─────────────────────────────
    //  Weapon handling
    // ─────────────────────────────
    public GameObject switchingWeapon;       // Weapon pickup reference.
    [Header("----- Weapon Handling ----")]
    public GameObject activeWeapon;          // Currently held weapon.
    public CardName activeWeaponInformation; // Weapon info (ability & multiplier).
    public GameObject empowerIcon;             // Shows if weapon is empowered.
    private bool isHoldingWeapon = false;      // True if a weapon is equipped.

    // ─────────────────────────────
    //  Resources
    // ─────────────────────────────
    [Header("----- Resources ----")]
    public bool hasEnoughCoins = false;
    private GameObject healthPotion; // Reference to a health potion object.

    // ─────────────────────────────
    //  Clips
    // ─────────────────────────────
    [Header("----- Clips ----")]
    public AudioClip walk1;
    public AudioClip walk2;
    public AudioClip walk3;

    public AudioClip dash;

    public AudioClip pickUp;

    private Coroutine walkCoroutine;

    private Coroutine speedBoostCoroutine;

    private void Awake()
    {
        // The first instance survives scene loads; any later copy is queued for destruction, so
        // only one player keeps existing across dungeons.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }

        // A vSyncCount of 0 turns off vertical sync, so the frame rate is no longer tied to the
        // display refresh.
        QualitySettings.vSyncCount = 0;

        inputActions = new InputSystem_Actions();
        rb = GetComponent<Rigidbody2D>();
    }

    // ----- Enable Input Actions -----
    private void OnEnable()
    {
        move = inputActions.Player.Move;
        move.Enable();

        interact = inputActions.Player.Interact;
        interact.Enable();
        interact.started += Interact;

        look = inputActions.Player.Look;
        look.Enable();

        dodge = inputActions.Player.Dodge;
        dodge.Enable();
        dodge.performed += CheckDodgeValidity;
    }

    // ----- Disable Input Actions -----
    private void OnDisable()
    {
        move?.Disable();
        interact?.Disable();
        look?.Disable();
        dodge?.Disable();

        // The handlers are unhooked only when the actions exist, because OnDisable may run before
        // OnEnable has assigned them.
        if (interact != null)
            interact.started -= Interact;
        if (dodge != null)
            dodge.performed -= CheckDodgeValidity;
    }

    // ----- Handle Player Input -----
    private void Update()
    {
        // Input is only sampled here; FixedUpdate uses the latest value on the next physics step.
        moveInput = move.ReadValue<Vector2>();
        lookInput = look.ReadValue<Vector2>();
    }

    // ----- Base Speed -----
    public static float moveSpeed = 9f;
    public int speedState = 1;

    // ----- Apply Movement & Animations -----
    private void FixedUpdate()
    {
        if (!isDodging)
        {
            // This is a distance per physics step, not a velocity: at moveSpeed 9 and a 0.02 s
            // step, full input moves 0.18 units a step, which is 9 units a second.
            Vector2 finalVelocity = moveSpeed * Time.fixedDeltaTime * moveInput;

            // Update speedState to track movement speed for walk sound effects.
            speedState = (moveSpeed == 9f) ? 1 : 2; 

            // The footstep coroutine is started once when motion begins and stopped when input
            // drops to zero, so steps never overlap.
            if (finalVelocity.sqrMagnitude > 0)
            {
                animator.CrossFade("CyrusWalkingV2", 0);

                if (walkCoroutine == null)    // Starts coroutine when player starts walking.
                {
                    walkCoroutine = StartCoroutine(PlayWalkSounds());
                }
            }
            else
            {
                if (walkCoroutine != null)    // Stops walk coroutine if player stops walking.
                {
                    StopCoroutine(walkCoroutine);
                    walkCoroutine = null;
                }

                animator.CrossFade("CyrusIdleV2", 0);
            }

            // MovePosition is skipped while dodging so it does not overwrite the dodge impulse.
            rb.MovePosition(rb.position + finalVelocity);
        }

        // Also checked during a dodge, but dodgeCooldown is already true by then, so each press
        // gives only one dodge.
        if (isDodgePressed && !dodgeCooldown)
        {
            PerformDodge();
        }
    }

    // ----- Walk Sound Coroutine -----
    private IEnumerator PlayWalkSounds()
    {
        // Wait for player movement to start before playing sounds.
        yield return new WaitForSeconds(0.1f);

        AudioClip[] walkClips = { walk1, walk2, walk3 };
        System.Random rand = new System.Random();

        while (true)
        {
            // The delay below is 0.4 s only at base speed (speedState 1); speed boost and dodge
            // states all use 0.22 s.
            MusicManager.PlaySFX(walkClips[rand.Next(walkClips.Length)], 0.7f, 1.3f);

            // Walk sound cooldown that changes based on movement speed.
            yield return new WaitForSeconds(speedState == 1 ? 0.4f : 0.22f); 
        }
    }

    // ----- Check Dodge Validity -----
    private void CheckDodgeValidity(InputAction.CallbackContext context)
    {
        // Prevent dodging if the game is paused.
        if (Time.timeScale == 0) return;
        // The dodge itself waits for the next FixedUpdate, so the impulse is applied on a physics
        // step.
        isDodgePressed = true;
    }

    // ----- Dodge Action -----
    private void PerformDodge()
    {
        MusicManager.PlaySFX(dash, 1.5f, 1.9f);
        dashSlider.value = 0;
        // The bar shows white at alpha 180 of 255 while empty, and StaminaCooldown turns it back
        // to red when it is full.
        fillColor.color = new Color32(255, 255, 255, 180);
        isDodging = true;
        animator.CrossFade("CyrusDodge", 0);

        // With no input the dodge goes along the facing set by the x scale, so a still player
        // dodges forward.
        Vector2 dashDirection = (moveInput.sqrMagnitude > 0) ? moveInput.normalized : new Vector2(Mathf.Sign(transform.localScale.x), 0);
        // Velocity is cleared first so earlier momentum does not add to the impulse; at base speed
        // the impulse is 9 × 2.5 = 22.5.
        rb.linearVelocity = Vector2.zero;

        speedState = (moveSpeed == 9f) ? 3 : 4;     // Update speedState to track dash speed for walk sound effects.
        rb.AddForce(dashDirection * (moveSpeed * 2.5f), ForceMode2D.Impulse);

        StartCoroutine(DodgeCooldown());
    }

    // ----- Dodge Cooldown -----
    private IEnumerator DodgeCooldown()
    {
        // Set at once so FixedUpdate cannot start a second dodge. Timeline: the dodge lasts 0–0.3
        // s, the bar refills over 0.3–1.0 s, the press is cleared at 0.9 s and the cooldown ends
        // at 1.0 s. A press before 0.9 s is lost; one between 0.9 and 1.0 s fires right when the
        // cooldown ends.
        dodgeCooldown = true;
        // These are scaled waits, so a pause holds the cooldown where it is.
        yield return new WaitForSeconds(0.3f);
        isDodging = false;

        StartCoroutine(StaminaCooldown());

        yield return new WaitForSeconds(0.6f);
        isDodgePressed = false;

        yield return new WaitForSeconds(0.1f);
        dodgeCooldown = false;
        isDodging = false;
    }

    // ----- Stamina Cooldown UI -----
    private IEnumerator StaminaCooldown()
    {
        float duration = 0.7f;
        float elapsed = 0f;

        while (elapsed < duration)
        {
            // Scaled time, so the bar stops filling while the game is paused.
            elapsed += Time.deltaTime;
            dashSlider.value = Mathf.Lerp(0, 1, elapsed / duration);
            yield return null;
        }

        dashSlider.value = 1;
        fillColor.color = new Color32(255, 0, 12, 255);
    }

    // ----- Start Interaction -----
    private void Interact(InputAction.CallbackContext context)
    {
        CheckInteractInMenus();
    }

    // ----- Interact Within Menus -----
    public void CheckInteractInMenus()
    {
        // A menu that is open takes the press first: buy when affordable, otherwise show the coin
        // message. Blacksmith actions use the button the UI has selected.
        if (playerMenuManager.cardsOpen && hasEnoughCoins) PickUpWeapon();
        else if (playerMenuManager.cardsOpen) playerMenuManager.NotEnoughMoney(true);
        else if (playerMenuManager.healthPotionCardsOpen && hasEnoughCoins) DrinkPotion();
        else if (playerMenuManager.healthPotionCardsOpen) playerMenuManager.NotEnoughMoney(false);
        else if (playerMenuManager.blacksmithOpen) playerMenuManager.CheckBlacksmithPrice(UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject);

        // Whatever the menu did, the press also opens a 0.3 s window, through isInteractPressed,
        // for the trigger handler; canInteract keeps presses inside that window from restarting
        // it.
        if (canInteract && !isInteractPressed)
        {
            canInteract = false;
            isInteractPressed = true;
            StartCoroutine(ResetInteract());
        }
    }

    private bool canInteract = true;

    // ----- Reset Interact -----
    private IEnumerator ResetInteract()
    {
        yield return new WaitForSeconds(0.3f);
        canInteract = true;
        isInteractPressed = false;
    }

    // ----- Interactions -----
    private void OnTriggerStay2D(Collider2D other)
    {
        // Prevent interactions if the game is paused.
        if (Time.timeScale == 0) return;

        // Each branch clears isInteractPressed, so one press triggers at most one interaction even
        // though this runs every physics step.
        if (other.CompareTag("Weapon") && isInteractPressed)
        {
            isInteractPressed = false;
            switchingWeapon = other.gameObject;
            // Prices and hasEnoughCoins have to be worked out before the menu opens, because a
            // press inside the menu reads them.
            playerMenuManager.UpdateCards();
            playerMenuManager.Cards();
        }

        else if (other.CompareTag("Staircase") && isInteractPressed && staircaseInteraction)
        {
            isInteractPressed = false;
            // Cleared so that staying on the stairs cannot load the dungeon again until the flag
            // is set back to true.
            staircaseInteraction = false;
            GameObject.Find("RoomManager").GetComponent<SingletonManager>().LoadNewDungeon();
        }

        else if (other.CompareTag("HealthPotion") && isInteractPressed)
        {
            isInteractPressed = false;
            healthPotion = other.gameObject;
            playerMenuManager.PotionCards(other.gameObject);
        }

        else if (other.CompareTag("Anvil") && isInteractPressed)
        {
            isInteractPressed = false;
            playerMenuManager.BlacksmithCard();
        }
    }

    // ----- Pick Up Weapon -----
    public void PickUpWeapon()
    {
        // Charges the price only if UpdateCards marked this weapon as a shop item. Cards() then
        // toggles the menu shut and sets time scale back to 1.
        playerMenuManager.UpdateCoins(true);
        playerMenuManager.Cards();
        hasEnoughCoins = false;

        // Replace existing weapon.
        if (isHoldingWeapon)
        {
            // The old weapon is left where the new one lay, under the same parent, with its
            // collider back on so it can be picked up again.
            activeWeapon.transform.parent = switchingWeapon.transform.parent;
            activeWeapon.transform.position = switchingWeapon.transform.position;
            activeWeapon.transform.localScale = new Vector3(1, activeWeapon.transform.localScale.y, activeWeapon.transform.localScale.z);
            activeWeapon.transform.rotation = Quaternion.Euler(0, 0, 0);
            activeWeapon.GetComponent<BoxCollider2D>().enabled = true;
            activeWeapon.GetComponent<SwitchWeaponManager>().Switch();
        }

        switchingWeapon.transform.position = transform.position;

        // Mark weapon as purchased.
        if (switchingWeapon != null)
            switchingWeapon.transform.parent.GetComponent<WeaponGenerator>().purchased = true;

        // Mount new weapon.
        switchingWeapon.transform.parent = transform;
        MusicManager.PlaySFX(pickUp, 0.9f, 1f);
        activeWeapon = switchingWeapon;
        // The collider is turned off so the held weapon no longer counts as a weapon pickup.
        activeWeapon.GetComponent<BoxCollider2D>().enabled = false;
        activeWeaponInformation = activeWeapon.GetComponentInChildren<CardName>();
        activeWeapon.GetComponent<SwitchWeaponManager>().Switch();

        if (transform.localScale.x == -1)
            activeWeapon.transform.localScale = new Vector3(transform.localScale.x * -1, activeWeapon.transform.localScale.y, activeWeapon.transform.localScale.z);

        isHoldingWeapon = true;
    }

    // ----- Drink Potion -----
    private void DrinkPotion()
    {
        // A small potion is priced at 0 when the menu opens, so this charge only costs coins for a
        // shop potion.
        playerMenuManager.UpdateCoins(false);
        // Passing null is fine here: the menu is open, so this call closes it and returns before
        // it uses the potion.
        playerMenuManager.PotionCards(null);
        hasEnoughCoins = false;

        HealthPotionScale healthPotionScale = healthPotion.GetComponent<HealthPotionScale>();

        if (healthPotionScale.isShopPotion)
        {
            PlayerHealth.health += 35;
            // Raises that potion's next price: the multiplier max(1, 1.5 × count) gives 1× at 0
            // purchases, 1.5× at 1 and 3× at 2. A shop potion is kept, so it can be bought again.
            healthPotionScale.purchaseCount++;
        }
        else
        {
            PlayerHealth.health += 15;
            Destroy(healthPotion);
        }

        // Cap player health at 100.
        if (PlayerHealth.health > 100)
            PlayerHealth.health = 100;
    }

    // ----- Speed Boost -----
    public void TriggerSpeedBoost()
    {
        // Stop previous coroutine to prevent multiple speed boosts.
        if (speedBoostCoroutine != null)
        {
            // Restarting means a new pickup resets the full 2 s instead of stacking boosts.
            StopCoroutine(speedBoostCoroutine);
        }
        speedBoostCoroutine = StartCoroutine(SpeedBoost()); // Start a new speed boost coroutine.
    }

    private IEnumerator SpeedBoost()
    {
        // Static, so it sets the speed for every PlayerMovement. 13.95 is 1.55 × 9, and any value
        // other than 9 switches footsteps to the fast rate.
        moveSpeed = 13.95f; // Speed boost for 2 seconds.
        yield return new WaitForSeconds(2f);
        moveSpeed = 9f;
        speedBoostCoroutine = null; // Allow new speed increases when player gets another speedup.
    }

    // Prevents the staircase from loading a new dungeon more than once.
    [Header("----- Interaction ----")]
    public bool staircaseInteraction = true;
}
