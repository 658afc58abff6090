/*
 * Builds the game scene: Cyrus with his movement, health, rotation and weapon scripts, the camera
 * with its canvas of HUD and menus, the RoomManager object, the ghost, an EventSystem and a
 * SpawnPoint at the origin. Prefabs.Ensure runs first because the wiring reads the shared prefab
 * fields. Most components are added first and connected with Set calls afterward, because they
 * point at each other; for example, the menu manager needs the movement script and the movement
 * script needs the menus. The dungeon then grows from the lone SpawnPoint through the ghost room
 * prefab.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

// Scene 1: the game, as the Unity scene holds it (blank art); the dungeon grows from its one SpawnPoint
public static partial class Scenes
{
    public static void Game()
    {
        // Has to come first: the Set calls below read Prefabs fields, which are built only once
        // per launch.
        Prefabs.Ensure();

        // Cyrus
        var cyrus = Obj("Cyrus", x: -3f, tag: "Player");
        var body = Body(cyrus);
        Box(cyrus, 0.8f, 1f);
        Sprite(cyrus);
        // Dodge does not loop and returns to idle afterward.
        var animator = Animator(cyrus, Controller("Cyrus", ("CyrusIdleV2", 0.5f, true, null), ("CyrusWalkingV2", 0.5f, true, null), ("CyrusDodge", 0.3f, false, "CyrusIdleV2")));
        var movement = cyrus.AddComponent<PlayerMovement>();
        var health = cyrus.AddComponent<PlayerHealth>();
        var rotate = cyrus.AddComponent<PlayerRotate>();
        // The weapon manager can take the movement script here because it was added just above.
        Add<PlayerWeaponManager>(cyrus, ("playerMovement", movement));
        var staminaBar = Obj("StaminaBar", cyrus, 0, 0.8f);
        var dash = Ui("DashSlider", staminaBar).AddComponent<Slider>();
        // The dash bar starts full.
        dash.value = 1f;
        var fill = Image("Fill", dash.gameObject);
        fill.color = new Color32(255, 0, 12, 255);

        // The camera and its canvas: HUD and menus
        var camera = Obj("GameCamera", tag: "MainCamera");
        // At z -10 the camera sits in front of the sprites, which are at z 0.
        camera.transform.localPosition = new Vector3(0, 0, -10);
        var cam = camera.AddComponent<Camera>();
        // 6.5 is half the room cell's height of 13.
        cam.orthographicSize = 6.5f;
        Add<CameraShake>(camera, ("playerDamage", Clip("PlayerDamage", 0.3f)));
        camera.AddComponent<CameraAspectRatioFix>();
        camera.AddComponent<CameraSingletonManager>();
        var canvas = Ui("Canvas", camera);
        // The loading screen starts active as a plain black image.
        Image("LoadingScreen", canvas).color = Color.black;
        var compiling = Ui("Compiling", canvas, false);
        Add<CompilingLevelText>(compiling, ("textComponent", compiling.AddComponent<TextMeshProUGUI>()), ("phaseInterval", 0.3f));
        var warning = Ui("GhostWarning", canvas, false);
        var group = Ui("TextGroup", warning);
        Text("WarningText", group, "The ghost is coming!");
        Add<GhostWarning>(warning, ("textBackground", Image("Background", warning).gameObject), ("textGroup", group));
        var timer = Text("Timer", canvas);
        var coins = Text("Coins", canvas);
        Add<CoinText>(coins.gameObject, ("coinText", coins));
        var healthBar = Ui("HealthBar", canvas).AddComponent<Slider>();
        // The maximum of 100 matches the player's startHealth.
        healthBar.maxValue = 100f;
        Add<HealthBar>(healthBar.gameObject, ("slider", healthBar));

        // Added here but wired only at the large Set below, once every menu exists.
        var menus = canvas.AddComponent<PlayerMenuManager>();
        var death = Ui("DeathScreen", canvas, false);
        var killed = Text("EnemiesKilled", death);
        Add<EnemiesKilled>(killed.gameObject, ("text", killed));
        var played = Text("TimePlayed", death);
        Add<TimePlayed>(played.gameObject, ("text", played));
        var depth = Text("Depth", death);
        Add<DepthText>(depth.gameObject, ("text", depth), ("startingString", "Depth"));
        // The RoomManager object is found by name at click time, so this relies on the object
        // created further down.
        var mainMenu = Button("MainMenuButton", death, () => GameObject.Find("RoomManager").GetComponent<SingletonManager>().ReturnToMainMenu());

        var pause = Ui("PauseMenu", canvas, false);
        var resume = Button("ResumeButton", pause, menus.ExitPauseMenu);
        // OptionsButton and the options BackButton both call Options.
        Button("OptionsButton", pause, menus.Options);
        var pauseCard = Card<PauseMenuCardsUpdater>("WeaponCard", pause, movement);
        var options = Ui("OptionsMenu", canvas, false);
        var optionsBack = Button("BackButton", options, menus.Options);

        var cards = Ui("CardsMenu", canvas, false);
        Card<WeaponCardsUpdater>("ActiveWeaponCardOutline", cards, movement);
        Card<WeaponCardsUpdater>("OtherCardOutline", cards, movement);
        PriceIcon(cards);
        var potion = Ui("HealthPotionMenu", canvas, false);
        PriceIcon(potion);
        var potionCard = Ui("OtherCardOutline", potion);
        Text("NameText", potionCard);
        Text("HealthText", potionCard);
        var smith = Ui("BlacksmithMenu", canvas, false);
        Card<PauseMenuCardsUpdater>("ActiveWeaponCardOutline", smith, movement);
        // One Poor clip is shared by the blacksmith's PoorCoroutines and the menu manager.
        var poor = Clip("Poor", 0.3f);
        // Each blacksmith price gets a PriceText and a hidden PoorText.
        foreach (string price in new[] { "QualityPrice", "ReforgePrice" })
        {
            var icon = Ui(price, smith);
            Text("PriceText", icon);
            Add<PoorCoroutines>(Text("PoorText", icon, "Not enough coins", false).gameObject, ("poor", poor));
        }
        // Both blacksmith buttons call CheckInteractInMenus; the quality button is kept to serve
        // as blacksmithButton.
        var qualityButton = Button("QualityButton", smith, movement.CheckInteractInMenus);
        Button("ReforgeButton", smith, movement.CheckInteractInMenus);
        var map = Ui("Map", canvas, false);
        var cyrusIcon = Ui("CyrusIcon", canvas, false);
        Set(menus, ("playerMovement", movement), ("pauseMenu", pause), ("optionsMenu", options), ("pauseMenuWeaponCard", pauseCard),
            ("cardsMenu", cards), ("healthPotionMenu", potion), ("blacksmithMenu", smith), ("mapMenu", map), ("cyrusIcon", cyrusIcon),
            ("defaultButton", resume), ("defaultButtonOptions", optionsBack), ("blacksmithButton", qualityButton), ("poor", poor));

        // The room manager: placement, culling, levels and the ghost timer
        var manager = Obj("RoomManager");
        var rooms = manager.AddComponent<RoomManager>();
        var culling = Add<DynamicCulling>(manager, ("cameraObject", camera.transform));
        // The ghost timer is set to 120 seconds.
        var ghostTimer = Add<GhostTimer>(manager, ("text", timer), ("roomManager", rooms), ("timeBeforeAttacking", 120f));
        Add<SingletonManager>(manager, ("roomManager", rooms), ("dynamicCulling", culling), ("ghostTimer", ghostTimer));
        manager.AddComponent<CoinManager>();
        // Six is the dungeon complexity, and the depth starts at 1.
        Set(rooms, ("enemyRoomPrefabs", Prefabs.Floors), ("enemies", Prefabs.Enemies), ("enemySpawnPoints", Prefabs.EnemySpawners),
            ("dynamicCulling", culling), ("dungeonComplexity", 6), ("depthStart", 1), ("staircase", Prefabs.Staircase),
            ("pedestal", Prefabs.Pedestal), ("shop", Prefabs.Shop), ("blacksmith", Prefabs.Blacksmith), ("healthPotion", Prefabs.HealthPotion));

        Set(movement, ("animator", animator), ("dashSlider", dash), ("fillColor", fill), ("playerMenuManager", menus),
            ("empowerIcon", Prefabs.EmpowerIcon), ("walk1", Clip("Walk1", 0.2f)), ("walk2", Clip("Walk2", 0.2f)),
            ("walk3", Clip("Walk3", 0.2f)), ("dash", Clip("Dash", 0.3f)), ("pickUp", Clip("PickUp", 0.3f)));
        // The field names are given as the scripts declare them, including "DeathScreen".
        Set(health, ("startHealth", 100f), ("DeathScreen", death), ("evadeText", Prefabs.EvadePopup), ("mainMenuButton", mainMenu),
            ("empoweredAttackPrefab", Prefabs.EmpoweredAttack), ("lightningAttackPrefab", Prefabs.LightningBolt));
        Set(rotate, ("playerMovement", movement), ("dynamicCulling", culling), ("roomManager", rooms), ("mainCamera", cam),
            ("staminaBar", staminaBar.transform));

        // The ghost waits out of sight until the timer runs out
        var ghost = Obj("Ghostie", y: 39f);
        var ghostSprite = Sprite(ghost);
        // The ghost's trigger circle has a radius of 0.5, starting 39 above the origin.
        Circle(ghost, 0.5f, true);
        // A kinematic body, so its script moves it and gravity does not.
        Add<GhostAI>(ghost, ("spriteRenderer", ghostSprite), ("rb", Body(ghost, RigidbodyType2D.Kinematic)),
            ("ghostIcon", Obj("GhostIcon", ghost, active: false)), ("moveSpeed", 2f));
        Add<GhostDamage>(ghost, ("spriteRenderer", ghostSprite));

        // Host's select and button commands go through EventSystem.current.
        Obj("EventSystem").AddComponent<EventSystem>();

        // Built like the SpawnPoints in room prefabs: a kinematic 1 by 1 trigger that refers to
        // the ghost room.
        var spawn = Obj("SpawnPoint");
        Body(spawn, RigidbodyType2D.Kinematic);
        Box(spawn, 1f, 1f, true);
        Add<SpawnPoint>(spawn, ("ghostRoom", Prefabs.GhostRoom));
    }

    // A weapon card: name, damage, attack speed, critical chance and affix lines
    static GameObject Card<T>(string name, GameObject parent, PlayerMovement movement) where T : Component
    {
        var card = Ui(name, parent);
        // Every card, whatever its updater type, gets the same five text fields and the movement
        // script.
        Add<T>(card, ("nameText", Text("NameText", card)), ("damageText", Text("DamageText", card)),
            ("attackSpeedText", Text("AttackSpeedText", card)), ("criticalHitChanceText", Text("CriticalHitChanceText", card)),
            ("affixText", Text("AffixText", card)), ("playerMovement", movement));
        return card;
    }

    // Arrow/PriceIcon with its PriceText and PoorText
    static void PriceIcon(GameObject menu)
    {
        // Nested as Arrow, then PriceIcon, holding PriceText and a PoorText that starts hidden.
        var icon = Ui("PriceIcon", Ui("Arrow", menu));
        Text("PriceText", icon);
        Text("PoorText", icon, "Not enough coins", false);
    }
}
