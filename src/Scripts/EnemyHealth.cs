/*
 * Tracks one enemy's health, status effects, knockback and death, and draws its health bar, effect
 * icons and damage popups. Damage arrives through TakeDamage with a Color32 whose exact value
 * picks the damage formula, popup size, knockback and immunity, so the colour fields act as
 * hit-type keys. Each effect from ApplyEffects runs its own coroutine, kept in activeEffects by
 * name, which deals damage once per second back through TakeDamage and then removes the effect and
 * redraws the icons. When health reaches zero or below, Death spawns coins scaled by
 * RoomManager.currentDepth and destroys the object. Start must run before any damage, because it
 * scales maxHealth, records the bar layout and finds the player object that TakeDamage uses.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Debug = System.Diagnostics.Debug;

public class EnemyHealth : MonoBehaviour
{
    /// <summary>
    /// Maps an effect name to its running RemoveEffectAfterTime coroutine. A key exists only while
    /// that effect's timer runs, so ApplyEffects uses it to restart an effect rather than add it
    /// twice.
    /// </summary>
    private Dictionary<string, Coroutine> activeEffects = new Dictionary<string, Coroutine>();
    /// <summary>
    /// Icon instances now on screen. PositionEffectIcons destroys all of them and rebuilds them on
    /// every call.
    /// </summary>
    List<GameObject> spawnedEffectIcons = new List<GameObject>();
    Rigidbody2D rb;
    /// <summary>
    /// Seconds between a knockback impulse and KnockbackCooldown setting the velocity back to zero.
    /// </summary>
    private readonly float knockbackCooldown = 0.1f;

    //Color32'ss
    Color orangeColor = new Color32(219, 171, 14, 255);
    /// <summary>
    /// Incoming colours are matched exactly against these fields. redColor means a critical hit and
    /// orangeColor a plain hit, and both of them start immunity and knockback.
    /// </summary>
    Color redColor = new Color32(229, 55, 53, 255);
    /// <summary>
    /// lightningColor selects the 0.75 damage multiplier and knockback, but not immunity.
    /// </summary>
    Color lightningColor = new Color32(73, 255, 255, 255);
    
    //Health
    [Header("---------- Health ----------")]
    public bool isImmune = false;
    public string enemyType;
    /// <summary>
    /// Current health. It is set in Start from maxHealth and can drop below zero on the hit that
    /// triggers Death.
    /// </summary>
    float health;
    /// <summary>
    /// Base value from the inspector. Start overwrites it with the depth-scaled figure, so later
    /// percentages use the scaled maximum.
    /// </summary>
    [SerializeField] float maxHealth;
    [SerializeField] GameObject healthBarRed;
    [SerializeField] GameObject healthBarWhite;
    /// <summary>
    /// The bar's full width and centre x, recorded once in Start. AdjustHealthBar measures
    /// shrinkage against these values.
    /// </summary>
    float originalScaleX; 
    float originalPositionX;
    
    //Aaffix Vars
    [Header("---------- Affix-Changing Variables ----------")]
    public float armor;
    
    //Effect Holders
    [Header("---------- Effects ----------")]
    public List<string> enemyEffects = new List<string>();
    [SerializeField] GameObject bleedingIcon;
    [SerializeField] GameObject burningIcon;
    [SerializeField] GameObject frozenIcon;
    [SerializeField] GameObject poisonedIcon;
    [SerializeField] Transform iconHolder;
    
    //Effect Prefabs
    [Header("---------- Particles ----------")]
    [SerializeField] GameObject fireDeath;
    [SerializeField] GameObject poisonCloud;
    [SerializeField] GameObject bloodDamage;
    [SerializeField] GameObject chillParticles;
    private GameObject chillInstance; // Kept when a chill is applied again
    /// <summary>
    /// True only while a chill timer is running. RemoveEffectAfterTime sets and clears it.
    /// </summary>
    public bool isChilled;
    
    //Knockback
    [Header("---------- Knockback ----------")]
    public bool takingKnockback;
    public float knockbackForce;
    
    //Damage Popup
    [Header("---------- Damage Text ----------")]
    [SerializeField] GameObject damagePopup;
    /// <summary>
    /// Total coin value to drop. Death rescales it in place by depth before splitting it into
    /// coins.
    /// </summary>
    [SerializeField] float coinDropCount;
    [SerializeField] GameObject coin;

    /// <summary>
    /// Handle to the running white-bar animation, so that a new hit can stop it and restart it from
    /// the bar's current size.
    /// </summary>
    private Coroutine lerpCoroutine;

    private WeaponDamage weaponDamage;
    private GameObject cyrus;

    private Coroutine wallCollisionCoroutine;
    /// <summary>
    /// OnCollisionStay2D fires on every physics step, so this flag keeps it to one wall timer at a
    /// time.
    /// </summary>
    private bool wallCollisionActive;
    /// <summary>
    /// Lets Death pay out only once. A second call, such as the one WallCollisionTimer makes right
    /// after its own lethal TakeDamage, returns early.
    /// </summary>
    private bool isDead;

    /// <summary>
    /// Health grows 1.22 times for each depth past the first. For example, base 100 at depth 3
    /// gives 100 × 1.22² ≈ 148.8, and at depth 1 the power is 1, so the base stays.
    /// </summary>
    void Start()
    {
        //Set Max Health On Spawn
        health = maxHealth * Mathf.Pow(1.22f, RoomManager.currentDepth - 1);
        // Storing the scaled value as the maximum makes AdjustHealthBar's percentage exactly 1 at
        // spawn.
        maxHealth = health;
        
        //Health Bar Variables
        originalScaleX = healthBarRed.transform.localScale.x;
        originalPositionX = healthBarRed.transform.localPosition.x;
        
        
        //Get Cyrus
        cyrus = GameObject.Find("Cyrus");
    }

    /// <summary>
    /// Steps run in this order: the popup is created and styled, knockback is applied, health is
    /// reduced, the bar is redrawn, and death is checked last.
    /// </summary>
    public void TakeDamage(float damage, Color32 color)
    {
        //The Booleans are for specific attacks & specific damage calculations
        bool lightning = false;
        bool isCriticalHit = false;

        if (color == lightningColor)
            lightning = true;

        if (color == redColor) //If is critical
            isCriticalHit = true;

        // Fetched on every hit, so AttackDuration and SpeedBoost come from whichever weapon sits
        // under the player object at that moment.
        weaponDamage = cyrus.GetComponentInChildren<WeaponDamage>();
        
        //New Damage Popup within self
        GameObject newPopup = Instantiate(damagePopup, transform.position, Quaternion.identity);
        
        TextMeshPro newPopupText = newPopup.GetComponent<TextMeshPro>();
        DamagePopup newPopupScript = newPopupText.GetComponent<DamagePopup>();
        
        // Only red and orange hits start immunity. Lightning hits and effect ticks do not.
        if (color == redColor || color == orangeColor)
            StartCoroutine(ImmunityTime(weaponDamage.AttackDuration));

        float finalDamage = CalculateDamage(damage, isCriticalHit, lightning); //calculate damage
        ConfigureDamagePopup(newPopupText, newPopupScript, color); //Configure Damage Popup

        //Knockback
        if (color == redColor || color == orangeColor || color == lightningColor)
        {
            // A critical hit knocks a third harder, so a force of 9 becomes 12.
            float newKnockback = isCriticalHit ? knockbackForce + knockbackForce / 3 : knockbackForce;
            Knockback(newKnockback);
        }

        //Subtract From Health
        health -= finalDamage;
        
        //Display It
        newPopupText.text = Mathf.RoundToInt(finalDamage).ToString();
        AdjustHealthBar();
        
        // The weapon's SpeedBoost flag decides whether this kill speeds up the player.
        if (health <= 0)
            Death(weaponDamage.SpeedBoost); //Die """silently"""
    }

    /// <summary>
    /// For each name, this shows a popup reading the effect name and then starts or restarts that
    /// effect's timer. Reapplying an active effect stops the old coroutine and starts a fresh one,
    /// so the duration resets instead of stacking, and the name stays in enemyEffects only once.
    /// </summary>
    public void ApplyEffects(List<string> appliedEffects)
    {
        //Itterate through Effects
        for (int index = 0; index < appliedEffects.Count; index++)
        {
            // Names outside the four cases below keep the default colour, but they still get a
            // popup and a timer.
            string currentEffect = appliedEffects[index];
            
            //Filler Color
            Color32 color = new Color32();
            
            //set color
            switch (currentEffect)
            {
                case "burn":
                    color = new Color32(255, 128, 16, 255);
                    break;
                case "chill":
                    color = new Color32(70, 154, 255, 255);
                    break;
                case "poison":
                    color = new Color32(0, 255, 48, 255);
                    break;
                case "bleed":
                    color = new Color32(255, 29, 88, 255);
                    break;
            }
            
            //Make instance popup
            GameObject newPopup = Instantiate(damagePopup, transform.position + new Vector3(0, 1, 0), Quaternion.identity);
        
            TextMeshPro newPopupText = newPopup.GetComponent<TextMeshPro>();
            DamagePopup newPopupScript = newPopupText.GetComponent<DamagePopup>();
            
            //Config Popup
            ConfigureDamagePopup(newPopupText, newPopupScript, color); 
            
            //Set Popup Text
            newPopupText.text = currentEffect;
            
            //Change if Already Exists
            if (activeEffects.ContainsKey(currentEffect))
            {
                // Stopping the old timer leaves only one coroutine ticking for each effect.
                StopCoroutine(activeEffects[currentEffect]);
            }
            else //Else Add
            {
                enemyEffects.Add(currentEffect);
            }
            
            //Start routine
            activeEffects[currentEffect] = StartCoroutine(RemoveEffectAfterTime(currentEffect));

            PositionEffectIcons();
        }
    }
    
    /// <summary>
    /// Armor works as a percentage. With damage 20 and armor 30, a normal hit deals 20 × 0.7 = 14
    /// and lightning deals 14 × 0.75 = 10.5. A critical hit ignores the first 50 armor, so it deals
    /// the full 20 against armor 30 and 20 × 0.7 = 14 against armor 80.
    /// </summary>
    private float CalculateDamage(float damage, bool isCriticalHit, bool lightning)
    {
        if (lightning)
        {
            return damage * ((100- armor) / 100) * 0.75f;
        }
        else if (isCriticalHit)
        {
            return damage * ((100 - Mathf.Max(armor - 50, 0)) / 100);
        }
        else
        {
            return damage * ((100 - armor) / 100); //normal
        }
    }

    /// <summary>
    /// Font size follows the hit type: 10 for a critical hit, 8 for lightning, 6 for a plain hit
    /// and 4 for anything else. The text and the popup's child Light2D both take the colour, so the
    /// popup prefab needs a Light2D child.
    /// </summary>
    private void ConfigureDamagePopup(TextMeshPro damagePopupText, DamagePopup damagePopupScript, Color32 color)
    {
        //Configure based on color
        if (color == redColor)
        {
            damagePopupText.color = redColor;
            damagePopupScript.StartPopup(10);
            damagePopupText.GetComponentInChildren<Light2D>().color = color;
        }
        else if (color == lightningColor)
        {
            damagePopupText.color = lightningColor;
            damagePopupScript.StartPopup(8);
            damagePopupText.GetComponentInChildren<Light2D>().color = color;
        }
        else if (color == orangeColor)
        {
            damagePopupText.color = orangeColor;
            damagePopupScript.StartPopup(6);
            damagePopupText.GetComponentInChildren<Light2D>().color = color;
        }
        else
        {
            damagePopupText.color = color;
            damagePopupScript.StartPopup(4); //Default size
            damagePopupText.GetComponentInChildren<Light2D>().color = color;
        }
    }

    /// <summary>
    /// Each hit starts its own timer, and whichever timer finishes first sets isImmune back to
    /// false.
    /// </summary>
    private IEnumerator ImmunityTime(float time)
    {
        isImmune = true;
        yield return new WaitForSeconds(time);
        isImmune = false;
    }

    /// <summary>
    /// Velocity is zeroed first, so the impulse replaces the current motion instead of adding to
    /// it. The push points away from the player.
    /// </summary>
    private void Knockback(float knockbackForce)
    {
        takingKnockback = true;
        rb = gameObject.GetComponent<Rigidbody2D>();
        rb.linearVelocity = Vector2.zero;
        // If the enemy and the player share a position, normalized returns a zero vector and no
        // push happens.
        Vector2 direction = (transform.position - cyrus.transform.position).normalized;
        rb.AddForce(direction * knockbackForce, ForceMode2D.Impulse);
        Invoke(nameof(KnockbackCooldown), knockbackCooldown);
    }

    /// <summary>
    /// Ends knockback and stops any sliding left over from the impulse.
    /// </summary>
    private void KnockbackCooldown()
    {
        takingKnockback = false;
        rb.linearVelocity = Vector2.zero;
    }

    private void Death(bool speedBoost)
    {
        if (isDead)
            return;
        isDead = true;

        if (speedBoost)
            cyrus.GetComponent<PlayerMovement>().TriggerSpeedBoost();
        RoomManager.enemiesKilled += 1; //Update kill count
        
        //Take into consideration depth
        coinDropCount = Mathf.RoundToInt(coinDropCount * Mathf.Pow(1.07f, RoomManager.currentDepth - 1));
        float coinsToSpawn = coinDropCount; //Set coins to spawn
        
        //Until Spawn all coins
        while (coinsToSpawn > 0)
        {
            //Calculate value per coin
            float valuePerCoin = Mathf.Min(Mathf.Lerp(100, 700, (RoomManager.currentDepth - 1) / 29f), coinsToSpawn);
            coinsToSpawn -= valuePerCoin;
            
            //Spawn a coin and set up its value
            GameObject coinInstance = Instantiate(coin, transform.position, Quaternion.identity);
            Coin coinScript = coinInstance.GetComponent<Coin>();
            coinScript.Initialize(valuePerCoin);
        }

        // Spawns one fireDeath for each "burn" entry, and ApplyEffects adds that name at most
        // once.
        foreach (string effect in enemyEffects) //Check for burn trigger
        {
            if (effect == "burn")
            {
                Instantiate(fireDeath, transform.position, Quaternion.identity);
            }
        }
        
        Destroy(gameObject);
    }

    private void OnCollisionStay2D(Collision2D other)
    {
        // Only the first step of a wall contact starts the timer, and later steps are ignored
        // while it runs.
        if (other.gameObject.layer == LayerMask.NameToLayer("Walls") && !wallCollisionActive)
        {
            wallCollisionCoroutine = StartCoroutine(WallCollisionTimer());
            wallCollisionActive = true;
        }
    }

    private void OnCollisionExit2D(Collision2D other)
    {
        // Leaving a wall stops the timer, so the next contact counts its 5 seconds from zero
        // again.
        if (other.gameObject.layer == LayerMask.NameToLayer("Walls") && wallCollisionCoroutine != null)
        {
            StopCoroutine(wallCollisionCoroutine);
            wallCollisionCoroutine = null;
            wallCollisionActive = false;
        }
    }

    /// <summary>
    /// After 5 seconds of unbroken wall contact, the enemy takes maxHealth as a plain orange hit,
    /// which brings popup, knockback and immunity. Death(false) then follows, so there is no speed
    /// boost, and death comes even if armor reduced that hit below the remaining health.
    /// </summary>
    private IEnumerator WallCollisionTimer()
    {
        float timer = 0f;
        float duration = 5f;
        
        while (timer < duration)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        
        TakeDamage(maxHealth, orangeColor);
        Death(false);
    }
    
    /// <summary>
    /// Scans every GameObject in the scene, keeps those on the Enemy layer other than this one, and
    /// sorts them nearest first. It then spawns the player's lightning prefab aimed at each, up to
    /// chainCount of them. Because chainCount is a float, 2.5 allows three chains, since 0, 1 and 2
    /// are each below it.
    /// </summary>
    public void ChainLightning(float damage, float chainCount)
    {
        GameObject[] allObjects = FindObjectsByType<GameObject>(FindObjectsSortMode.None);
        GameObject[] enemies = allObjects.Where(obj => obj.layer == LayerMask.NameToLayer("Enemy")).ToArray();
        
        List<GameObject> sortedEnemies = new List<GameObject>();

        foreach (GameObject enemy in enemies)
        {
            if (enemy != gameObject)
                sortedEnemies.Add(enemy);
        }
        
        sortedEnemies.Sort((a, b) => 
            Vector2.Distance(transform.position, a.transform.position)
                .CompareTo(Vector2.Distance(transform.position, b.transform.position)));
        
        int chains = 0;

        if (sortedEnemies.Count == 0)
            return;

        foreach (GameObject enemy in sortedEnemies)
        {
            if (chains >= chainCount)
                return;

            // Objects on the Enemy layer that lack EnemyHealth are skipped and do not count as a
            // chain.
            if (enemy.TryGetComponent(out EnemyHealth enemyScript))
            {
                GameObject chainAttackInstance = Instantiate(
                    cyrus.GetComponent<PlayerHealth>().lightningAttackPrefab,
                    transform.position, Quaternion.identity);

                LightningBoltAnimation animationScript = chainAttackInstance.GetComponent<LightningBoltAnimation>();
                animationScript.Initialize(enemy, damage);

                chains += 1;
            }
        }
    }
    
    /// <summary>
    /// Scales the red bar to the health fraction and shifts it so the left edge stays put. For
    /// example, with originalScaleX 1, original x 0 and 40% health, the scale becomes 0.4 and x
    /// becomes 0 − 0.6 / 2 = −0.3, which keeps the left edge at −0.5.
    /// </summary>
    void AdjustHealthBar()
    {
        float healthPercentage = health / maxHealth;
        
        //RED HEALTH BAR
        Vector3 newScale = healthBarRed.transform.localScale;
        newScale.x = originalScaleX * healthPercentage;
        healthBarRed.transform.localScale = newScale;
        
        // Adjust the position of the health bar, ensuring it stays anchored on the left
        Vector3 newRedPosition = healthBarRed.transform.localPosition;
        newRedPosition.x = originalPositionX - (originalScaleX - newScale.x) / 2;
        healthBarRed.transform.localPosition = newRedPosition;
        
        //WHITE HEALTH BAR
        if (lerpCoroutine != null)
            StopCoroutine(lerpCoroutine);
        lerpCoroutine = StartCoroutine(LerpWhiteHealthBar(newScale.x, newRedPosition.x));
    }
    
    /// <summary>
    /// The white bar waits 0.75 seconds and then slides over 0.25 seconds to the red bar's new size
    /// and x, which leaves a trailing chunk that shows the recent damage.
    /// </summary>
    private IEnumerator LerpWhiteHealthBar(float targetScaleX, float targetPositionX)
    {
        const float delay = 0.75f;
        float timer = 0f;

        while (timer < delay)
        {
            timer += Time.deltaTime;
            yield return null;
        }
        
        float elapsedTime = 0f;
        const float duration = 0.25f;

        Vector3 initialScale = healthBarWhite.transform.localScale;
        Vector3 initialPosition = healthBarWhite.transform.localPosition;
        Vector3 newScale = Vector3.zero;
        Vector3 newPosition = Vector3.zero;
        float absTargetPosX = Mathf.Abs(targetPositionX); //Get the correct position
        
        while (elapsedTime < duration)
        {
            elapsedTime += Time.deltaTime;
            float t = elapsedTime / duration;

            //Lerp the scale
            newScale = healthBarWhite.transform.localScale;
            newScale.x = Mathf.Lerp(initialScale.x, targetScaleX, t);
            healthBarWhite.transform.localScale = newScale;
            
            //Lerp the position
            newPosition = healthBarWhite.transform.localPosition;
            // The target x is rebuilt every frame from its magnitude and the red bar's current
            // sign.
            float sign = Mathf.Sign(healthBarRed.transform.localPosition.x);
            float correctedTargetPosX = absTargetPosX * sign; //Get the correct position
            newPosition.x = Mathf.Lerp(initialPosition.x, correctedTargetPosX, t);
            healthBarWhite.transform.localPosition = newPosition;

            yield return null;
        }
        
        // Snaps the bar to the exact target, because the last frame's t can pass 1 before the loop
        // ends.
        newScale.x = targetScaleX;
        healthBarWhite.transform.localScale = newScale;

        float finalSign = Mathf.Sign(healthBarRed.transform.localPosition.x);
        newPosition.x = Mathf.Abs(targetPositionX) * finalSign;
        healthBarWhite.transform.localPosition = newPosition;
    }

    /// <summary>
    /// Bleed and poison last 3 seconds and the others last 5. A tick lands once per second starting
    /// one second in, so there are 3 or 5 ticks, and then the effect is cleared.
    /// </summary>
    private IEnumerator RemoveEffectAfterTime(string effect)
    {
        float timeElapsed = 0f;
        float duration = effect == "bleed" || effect == "poison" ? 3f : 5f;

        bool isChilledEffect = effect == "chill";

        if (effect == "chill")
        {
            SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
            // The particles are centred on the sprite bounds. Without a SpriteRenderer they fall
            // back to a child named "Torso".
            Vector3 center = spriteRenderer != null
                ? spriteRenderer.bounds.center
                : transform.Find("Torso").transform.position;

            // A reapplied chill reuses the existing particle instance instead of spawning a second
            // one.
            if (chillInstance == null)
                chillInstance = Instantiate(chillParticles, center, Quaternion.identity, transform);
            isChilled = true;
        }

        while (timeElapsed < duration)
        {
            yield return new WaitForSeconds(1f);
            timeElapsed += 1f;

            ApplyEffectTick(effect);
        }

        if (enemyEffects.Contains(effect)) // Safe removal
        {
            enemyEffects.Remove(effect);
        }

        if (isChilledEffect)
        {
            Destroy(chillInstance);
            isChilled = false;
        }

        // Removing the key lets a later ApplyEffects add the name to enemyEffects again.
        activeEffects.Remove(effect);

        PositionEffectIcons();
    }

    /// <summary>
    /// Bleed deals half the weapon's Damage, and burn and poison deal a fifth, so weapon damage 20
    /// gives 10 or 4 before armor. Chill deals none. These colours match none of the hit-type
    /// fields, so ticks get size-4 popups, no knockback, no immunity and the normal armor formula.
    /// </summary>
    private void ApplyEffectTick(string effect)
    {
        weaponDamage = cyrus.GetComponentInChildren<WeaponDamage>();

        if (effect == "bleed")
        {
            Instantiate(bloodDamage, transform.position, Quaternion.identity);
            float damage = weaponDamage.Damage / 2;
            TakeDamage(damage, new Color32(255, 29, 88, 255));
        }
        else if (effect == "burn")
        {
            float damage = weaponDamage.Damage / 5;
            TakeDamage(damage, new Color32(255, 128, 16, 255));
        }
        else if (effect == "poison")
        {
            float damage = weaponDamage.Damage / 5;
            TakeDamage(damage, new Color32(0, 255, 48, 255));
        }
    }

    public void SpawnPoisonCloud()
    {
        // With no SpriteRenderer, the cloud spawns at the transform's own height rather than at
        // the sprite's bottom edge.
        SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
        
        // Get the minimum y value of the sprite renderer
        float minY = spriteRenderer == null ? transform.position.y : spriteRenderer.bounds.min.y;

        // Create the position for the poison cloud at the minY level
        Vector3 spawnPosition = new Vector3(transform.position.x, minY, transform.position.z);

        // Instantiate the poison cloud at the correct position
        Instantiate(poisonCloud, spawnPosition, Quaternion.identity);
    }
    
    /// <summary>
    /// Icons always appear in the order bleed, burn, chill, poison, centred on iconHolder's x and
    /// 0.2 above the red bar. For example, two icons of width 0.25 give a total of 0.5625, so their
    /// centres sit at −0.15625 and +0.15625 from the holder.
    /// </summary>
    private void PositionEffectIcons()
    {
        for (int i = 0; i < spawnedEffectIcons.Count; i++)
        {
            Destroy(spawnedEffectIcons[i]);
        }
        
        spawnedEffectIcons.Clear();

        List<GameObject> activeEffectIcons = new List<GameObject>();
        if (enemyEffects.Contains("bleed"))
            activeEffectIcons.Add(bleedingIcon);
        if (enemyEffects.Contains("burn"))
            activeEffectIcons.Add(burningIcon);
        if (enemyEffects.Contains("chill"))
            activeEffectIcons.Add(frozenIcon);
        if (enemyEffects.Contains("poison"))
            activeEffectIcons.Add(poisonedIcon);

        if (activeEffectIcons.Count == 0)
            return;

        float verticalPos = healthBarRed.transform.position.y + 0.2f;
        List<GameObject> instantiatedIcons = new List<GameObject>();
        List<float> iconWidths = new List<float>();
        float totalWidth = 0f;
        
        float spacing = 0.0625f;

        foreach (var prefab in activeEffectIcons)
        {
            // Each icon is spawned first so its Renderer bounds can be measured before it is
            // placed.
            GameObject instance = Instantiate(prefab, Vector3.zero, Quaternion.identity, iconHolder);
            float spriteWidth = instance.GetComponent<Renderer>().bounds.size.x;
            iconWidths.Add(spriteWidth);
            totalWidth += spriteWidth;
            instantiatedIcons.Add(instance);
        }
        
        totalWidth += spacing * (activeEffectIcons.Count - 1);
        
        float xOffset = iconHolder.position.x - totalWidth / 2f;

        for (int i = 0; i < instantiatedIcons.Count; i++)
        {
            float width = iconWidths[i];
            float halfWidth = width / 2f;
            float centerX = xOffset + halfWidth;
            instantiatedIcons[i].transform.position = new Vector3(centerX, verticalPos, 0);
            
            spawnedEffectIcons.Add(instantiatedIcons[i]);
            
            xOffset += width + spacing;
        }
    }
}
