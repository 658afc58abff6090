using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using TMPro;
using System.Collections;

/// <summary>
/// Manages in‑game menus (pause, options, cards, maps, shop cards, etc.) and related input actions.
/// </summary>
public class PlayerMenuManager : MonoBehaviour
{
    // ─────────────────────────────
    //  Input & References
    // ─────────────────────────────
    private InputSystem_Actions inputActions; // Player input actions.
    private InputAction escape;             // Action for pausing.
    private InputAction back;               // Action for closing nested menus.
    private InputAction map;                // Action for map display.
    private RoomManager roomManager;         // Reference to the room/level manager.
    [SerializeField] private PlayerMovement playerMovement;

    // ─────────────────────────────
    //  Serialized UI References
    // ─────────────────────────────
    [Header("-----Menus-----")]
    [SerializeField] private GameObject pauseMenu;   // Main pause menu.
    [SerializeField] private GameObject optionsMenu; // Options menu.
    [Header("-----Cards-----")]
    [SerializeField] private GameObject pauseMenuWeaponCard; // Weapon card in pause menu.
    [SerializeField] private GameObject cardsMenu;            // Weapon pickup card menu.
    public bool cardsOpen = false; // True when the weapon pickup card menu is open.
    [SerializeField] private GameObject healthPotionMenu;     // Health potion card menu.
    public bool healthPotionCardsOpen = false; // True when the potion card menu is open.
    private int healthPotionPrice;            // Price for purchasing a potion.
    [SerializeField] private GameObject blacksmithMenu;        // Blacksmith card menu.
    public bool blacksmithOpen = false; // True when the blacksmith menu is open.
    private GameObject qualityIcon;         // UI element for quality upgrade cost.
    private GameObject reforgeIcon;         // UI element for reforge cost.
    private WeaponStatsGenerator weaponStats; // Current weapon’s stats generator.
    [Header("-----Map-----")]
    [SerializeField] private GameObject mapMenu;  // Map display menu.
    [SerializeField] private GameObject cyrusIcon; // Icon for player on map.
    [Header("-----Buttons-----")]
    [SerializeField] private GameObject defaultButton;         // Button selected when the pause menu opens.
    [SerializeField] private GameObject defaultButtonOptions;  // Button selected when the options menu opens.
    [SerializeField] private GameObject blacksmithButton;      // Button in blacksmith menu.
    [Header("--- Audio ---")]
    public AudioClip poor;

    // ─────────────────────────────
    //  Runtime variables
    // ─────────────────────────────
    private bool isPaused = false; // Tracks if the game is paused.
    private bool mapOpen = false;  // Tracks if the map is open.
    private bool pauseOpen = false; // Tracks if the pause menu is open.
    private bool optionsOpen = false; // Tracks if the options menu is open.
    private WeaponStatsGenerator switchingWeaponStats; // Stats generator for weapon being switched.
    private GameObject priceIcon;     // UI icon displaying weapon price.
    private bool shopWeapon = false;  // Flag if the weapon is from the shop.
    private GameObject healthPotionPriceIcon; // UI icon for potion price.
    private Coroutine poorTextCoroutine; // Coroutine for showing "Not enough money" in weapon menu.

    // ----- Awake -----
    private void Awake()
    {
        inputActions = new InputSystem_Actions();
        // Needs a scene object named exactly "RoomManager" with a RoomManager component when Awake
        // runs, or this line throws.
        roomManager = GameObject.Find("RoomManager").GetComponent<RoomManager>();
    }

    // ----- Enable Input Actions -----
    private void OnEnable()
    {
        // The actions are looked up here rather than in Awake, but they rely on the asset built in
        // Awake, which Unity runs first.
        escape = inputActions.Player.Escape;
        escape.Enable();
        escape.performed += Pause;

        back = inputActions.Player.ControllerBack;
        back.Enable();
        back.performed += ControllerBack;

        map = inputActions.Player.Map;
        map.Enable();
        map.performed += Map;
    }

    // ----- Disable Input Actions -----
    private void OnDisable()
    {
        // The handlers are removed so a later OnEnable does not subscribe them a second time and
        // fire each callback twice.
        escape?.Disable();
        escape.performed -= Pause;

        back?.Disable();
        back.performed -= ControllerBack;

        map?.Disable();
        map.performed -= Map;
    }

    // Handles back button input for nested menus.
    private void ControllerBack(InputAction.CallbackContext context)
    {
        // Back only acts while something has set isPaused. The order below closes the innermost
        // menu first, and leaves the pause menu itself for last.
        if (!isPaused) return;

        // Back from options goes through Options(), which reopens the pause menu. Escape from
        // options (see Pause) resumes the game directly instead.
        if (optionsOpen) Options();
        else if (cardsOpen) Cards();
        else if (healthPotionCardsOpen) PotionCards(null);
        else if (blacksmithOpen) BlacksmithCard();
        else if (mapOpen) Map(context);
        else
        {
            ExitPauseMenu();
        }
    }

    /// <summary>
    /// Exits the pause menu and resumes the game.
    /// </summary>
    public void ExitPauseMenu()
    {
        // Resume the game and close the pause menu.
        isPaused = false;
        pauseOpen = false;
        MusicManager.MenuSFX(true);
        pauseMenu.SetActive(false);
        // Undoes the timeScale 0 set when the pause menu opened.
        Time.timeScale = 1f;
    }

    // Toggles the pause menu.
    private void Pause(InputAction.CallbackContext context)
    {
        // Open main pause menu if no other menus are open.
        if (roomManager.loadPlayer && !PlayerHealth.isDead && !mapOpen && !optionsOpen &&
            !cardsOpen && !healthPotionCardsOpen && !blacksmithOpen && !GhostWarning.playingGhostWarningAnimation)
        {
            // One key both opens and closes the pause menu. pauseOpen mirrors isPaused, and Map
            // checks it to stay blocked while paused.
            isPaused = !isPaused;
            pauseOpen = isPaused;
            // Needs a scene object named "GameCamera" with a CameraShake component.
            GameObject.Find("GameCamera").GetComponent<CameraShake>().StopShake(); // Stop any camera shake.
            pauseMenu.SetActive(isPaused);
            if (isPaused)
            {
                // The selection is set in a coroutine, a frame later. yield return null still
                // resumes while timeScale is 0.
                StartCoroutine(SelectButton(defaultButton));
                pauseMenuWeaponCard.GetComponent<PauseMenuCardsUpdater>().UpdateCard();
            }
            // timeScale 0 freezes physics and scaled timers, including WaitForSeconds, until the
            // menu closes.
            Time.timeScale = isPaused ? 0f : 1f;
        }
        // Close nested menus based on which are open.
        else if (optionsOpen)
        {
            // The pause menu is already hidden, because Options() hid it when options opened.
            // Escape here therefore leaves every menu closed and resumes play.
            isPaused = !isPaused;
            pauseOpen = isPaused;
            optionsOpen = !optionsOpen;
            optionsMenu.SetActive(false);
            Time.timeScale = 1f;
        }
        else if (cardsOpen) Cards();
        else if (healthPotionCardsOpen) PotionCards(null);
        else if (blacksmithOpen) BlacksmithCard();
    }

    // Opens/closes the options menu.
    public void Options()
    {
        // Only swaps which panel is visible. isPaused and timeScale are untouched, so the game
        // stays frozen.
        optionsOpen = !optionsOpen;
        MusicManager.MenuSFX(true);
        optionsMenu.SetActive(optionsOpen);
        pauseMenu.SetActive(!optionsOpen);

        if (optionsOpen) StartCoroutine(SelectButton(defaultButtonOptions));
        else StartCoroutine(SelectButton(defaultButton));
    }

    // Toggles the map display.
    private void Map(InputAction.CallbackContext context)
    {
        // While the map is open, loadPlayer is ignored so the map can always be closed. The map
        // sets isPaused but never changes timeScale, so play continues underneath it.
        if ((roomManager.loadPlayer || mapOpen) && !PlayerHealth.isDead &&
            !pauseOpen && !cardsOpen && !healthPotionCardsOpen && !blacksmithOpen &&
            !GhostWarning.playingGhostWarningAnimation)
        {
            isPaused = !isPaused;
            mapOpen = isPaused;
            mapMenu.SetActive(isPaused);
            cyrusIcon.SetActive(isPaused);
        }
    }

    // Opens/closes the weapon pickup card menu.
    public void Cards()
    {
        // Cannot open if the map is open.
        if (mapOpen) return;

        // These are toggles. Opening assumes isPaused was false, so any other path that sets
        // isPaused must close before this opens. The map is refused above because it already holds
        // isPaused true.
        cardsOpen = !cardsOpen;
        isPaused = !isPaused;
        cardsMenu.SetActive(cardsOpen);
        Time.timeScale = isPaused ? 0f : 1f;
    }

    // Opens/closes the health potion card menu.
    public void PotionCards(GameObject healthPotion)
    {
        // Cannot open if the map is open.
        if (mapOpen) return;

        // Toggles like Cards(). Callers close the menu with a null potion, which is only allowed
        // because the close path returns before the argument is used.
        healthPotionCardsOpen = !healthPotionCardsOpen;
        isPaused = !isPaused;
        healthPotionMenu.SetActive(healthPotionCardsOpen);
        Time.timeScale = isPaused ? 0f : 1f;

        if (!healthPotionCardsOpen)
            return;

        // Calculate purchase price based on depth (scales exponentially).
        shopWeapon = true;
        HealthPotionScale potionScale = healthPotion.GetComponent<HealthPotionScale>();

        // 250 × 1.2^(depth − 1), truncated. Depth 1 gives 250, depth 2 gives 300, depth 3 gives
        // 360.
        int exponentialPrice = (int)(250 * Mathf.Pow(1.2f, RoomManager.currentDepth - 1));
        // The purchase multiplier is 1 for the first buy, then 1.5 × count: at depth 1 that is
        // 250, 375, 750. Potions that are not from the shop are free.
        healthPotionPrice = potionScale.isShopPotion
            ? (int)(exponentialPrice * Mathf.Max(1, 1.5f * potionScale.purchaseCount))
            : 0;

        // Display price and update descriptions.
        healthPotionPriceIcon = healthPotionMenu.transform.Find("Arrow/PriceIcon").gameObject;
        healthPotionPriceIcon.transform.Find("PriceText")
            .GetComponent<TextMeshProUGUI>().text = healthPotionPrice.ToString();

        Transform recoverHealth = healthPotionMenu.transform.Find("OtherCardOutline");
        // Health restoration text depends on shop vs trash potion.
        recoverHealth.Find("HealthText")
            .GetComponent<TextMeshProUGUI>().text =
            potionScale.isShopPotion ? "Restores 35 <color=#FF7DC6>health" : "Restores 15 <color=#FF7DC6>health";

        recoverHealth.Find("NameText")
            .GetComponent<TextMeshProUGUI>().text =
            potionScale.isShopPotion ? "Large Health Potion" : "Small Health Potion";

        // PlayerMovement reads this flag on the next interact press to choose between buying and
        // the "not enough" message.
        playerMovement.hasEnoughCoins = CoinManager.coins >= healthPotionPrice;
    }

    // Updates user's amount of coins after clicking pick up weapon / drink big health potion.
    public void UpdateCoins(bool weapon)
    {
        // Price is the weapon's price or the cost of the health potion.
        int price = weapon ? switchingWeaponStats.price : healthPotionPrice;

        // Update coin amount only if a cost for the weapon or potion exists. 
        if(shopWeapon) CoinManager.coins -= price;
    }

    // Hard coded weapon card updating.
    public void UpdateCards()
    {
        // The menu must have children with these exact names, or Find returns null and UpdateCard
        // throws.
        GetCardUpdater<WeaponCardsUpdater>(cardsMenu.transform, "ActiveWeaponCardOutline").UpdateCard();
        GetCardUpdater<WeaponCardsUpdater>(cardsMenu.transform, "OtherCardOutline").UpdateCard();

        // Handle price display and payment condition.
        switchingWeaponStats = playerMovement.switchingWeapon.GetComponent<WeaponStatsGenerator>();
        // This is cached for ShowPoorText(true), so UpdateCards must run before
        // NotEnoughMoney(true).
        priceIcon = cardsMenu.transform.Find("Arrow/PriceIcon").gameObject;
        // If in a different depth and not already purchased, show the price.
        if (switchingWeaponStats.depth != RoomManager.currentDepth && !switchingWeaponStats.purchased)
        {
            // Only reached for an unpurchased weapon from another depth. The shopWeapon flag set
            // here makes UpdateCoins charge the price on pickup.
            playerMovement.hasEnoughCoins = CoinManager.coins >= switchingWeaponStats.price;
            ShowPriceText(priceIcon.transform.Find("PriceText").gameObject, switchingWeaponStats.price);
            shopWeapon = true;
            priceIcon.SetActive(true);
        }
        else
        {
            // Weapons from the current depth, or already paid for, count as affordable and cost
            // nothing.
            playerMovement.hasEnoughCoins = true;
            shopWeapon = false;
            priceIcon.SetActive(false);
        }
    }

    // Shows "Not enough money" message for weapon/potion.
    public void NotEnoughMoney(bool weapon)
    {
        // Restarting stops two fades from fighting over the same alpha.
        if (poorTextCoroutine != null) StopCoroutine(poorTextCoroutine);
        poorTextCoroutine = StartCoroutine(ShowPoorText(weapon));
        MusicManager.PlaySFX(poor, 1f, 1.05f);
            
    }

    // Coroutine that shows the "Not enough money" text for 0.5s then fades it out over 0.5s.
    private IEnumerator ShowPoorText(bool weapon)
    {
        // Select the correct "PoorText" (either for the weapon or the health potion).
        var priceIconTrans = weapon ? priceIcon.transform : healthPotionPriceIcon.transform;
        // The price icon needs a "PoorText" child. For weapons it comes from UpdateCards, for
        // potions from PotionCards.
        var poorTextTransform = priceIconTrans.Find("PoorText");
        var tmp = poorTextTransform.GetComponent<TextMeshProUGUI>();

        // Enable text and set full opacity.
        poorTextTransform.gameObject.SetActive(true);
        tmp.alpha = 1f;

        // Wait 0.5s until fading.
        yield return new WaitForSecondsRealtime(0.5f);

        // Fade text out over 0.5s.
        float duration = 0.5f, elapsed = 0f;
        while (elapsed < duration)
        {
            // Unscaled time is used because the menus hold timeScale at 0, and scaled time would
            // never advance.
            elapsed += Time.unscaledDeltaTime;
            // For example, 0.25 s into the fade gives alpha 0.5.
            tmp.alpha = Mathf.Lerp(1f, 0f, elapsed / duration);
            yield return null;
        }

        // Ensure text is fully transparent after fade and reset text field to its original value.
        tmp.alpha = 0f;
        tmp.text = "Not enough coins";
        poorTextTransform.gameObject.SetActive(false);
    }

    // Opens/closes the blacksmith menu.
    public void BlacksmithCard()
    {
        // Refused while the map is open, for the same isPaused reason as Cards().
        if (mapOpen) return;

        blacksmithOpen = !blacksmithOpen;
        isPaused = !isPaused;
        blacksmithMenu.SetActive(blacksmithOpen);
        Time.timeScale = isPaused ? 0 : 1;

        if (!blacksmithOpen)
            return;

        StartCoroutine(SelectButton(blacksmithButton));

        // Update active weapon card and prices.
        GetCardUpdater<PauseMenuCardsUpdater>(blacksmithMenu.transform, "ActiveWeaponCardOutline").UpdateCard();
        // CheckBlacksmithPrice relies on weaponStats, qualityIcon and reforgeIcon cached here, so
        // the menu has to be opened through this method first.
        weaponStats = playerMovement.activeWeapon.GetComponent<WeaponStatsGenerator>();
        qualityIcon = blacksmithMenu.transform.Find("QualityPrice/PriceText").gameObject;
        reforgeIcon = blacksmithMenu.transform.Find("ReforgePrice/PriceText").gameObject;
        ShowPriceText(qualityIcon, weaponStats.qualityPrice);
        ShowPriceText(reforgeIcon, weaponStats.reforgePrice);
    }

    // Displays the price text.
    public void ShowPriceText(GameObject textObject, int price)
    {
        textObject.GetComponent<TextMeshProUGUI>().text = price.ToString();
    }

    // Executes blacksmith functionality upon player pressing a button.
    public void CheckBlacksmithPrice(GameObject selectedButton)
    {
        // Buttons are told apart by GameObject name. Any name other than "QualityButton" takes the
        // reforge path.
        if (selectedButton.name == "QualityButton")
        {
            if (CoinManager.coins >= weaponStats.qualityPrice)
            {
                // The coin check runs before the cap check. With too few coins, the "not enough"
                // message shows even at quality 5.
                if (weaponStats.quality >= 5)
                {
                    var priceTextPoor = blacksmithMenu.transform.Find("QualityPrice/PoorText").gameObject;
                    // Reuses the quality PoorText label for the cap message.
                    priceTextPoor.GetComponent<TextMeshProUGUI>().text = "Maximum quality";
                    BlacksmithNotEnoughMoney(priceTextPoor);
                }
                else
                {
                    CoinManager.coins -= weaponStats.qualityPrice;
                    weaponStats.UpgradeQuality(1);

                    // Update display.
                    GetCardUpdater<PauseMenuCardsUpdater>(blacksmithMenu.transform, "ActiveWeaponCardOutline").UpdateCard();
                    // The price is shown again after the upgrade, picking up any new value from
                    // the stats generator.
                    ShowPriceText(qualityIcon, weaponStats.qualityPrice);
                }
            }
            else
            {
                BlacksmithNotEnoughMoney(blacksmithMenu.transform.Find("QualityPrice/PoorText").gameObject);
            }
        }
        else
        {
            if (CoinManager.coins >= weaponStats.reforgePrice)
            {
                CoinManager.coins -= weaponStats.reforgePrice;
                weaponStats.ReRollAffixes();

                // Update display.
                GetCardUpdater<PauseMenuCardsUpdater>(blacksmithMenu.transform, "ActiveWeaponCardOutline").UpdateCard();
                ShowPriceText(reforgeIcon, weaponStats.reforgePrice);
            }
            else
            {
                BlacksmithNotEnoughMoney(blacksmithMenu.transform.Find("ReforgePrice/PoorText").gameObject);
            }
        }
    }

    private void BlacksmithNotEnoughMoney(GameObject poorText)
    {
        // Activated first so its PoorCoroutines component runs on an active object.
        poorText.SetActive(true);
        poorText.GetComponent<PoorCoroutines>().NotEnoughMoney();
    }
    
    // Utility to find and return a specific weapon card updater.
    // T is the type of the card updater component being retrieved.
    private T GetCardUpdater<T>(Transform menu, string cardName) where T : Component
    {
        // Find accepts "a/b" paths and returns null for a missing child, so GetComponent would
        // then throw.
        return menu.Find(cardName).GetComponent<T>();
    }

    // Selects a button after a frame delay (for controller support).
    private IEnumerator SelectButton(GameObject button)
    {
        // Waits one frame so the newly activated menu is live before selecting.
        yield return null;
        // Clearing the selection first makes the button count as newly selected, even if it was
        // already current.
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(button);
    }
}
