/*
 * Applies a weapon's hits to enemies and turns its affixes into per-hit effects. Initialize copies
 * damage and attack time from the WeaponStatsGenerator and notes affix flags. NewAttack empties
 * the set of enemies already struck, so each enemy takes at most one hit per attack. While the
 * attack animation runs, each overlapping enemy gets one hit: affix and weapon-type bonuses add up
 * as a percentage increase, a crit is marked by the hit colour, and damage, chain lightning and
 * status effects are passed to the enemy. An empowered hit always crits and blocks new empowerment
 * until that attack animation ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponDamage : MonoBehaviour
{
    public float Damage { get; set; }
    public WeaponStatsGenerator weaponStatsGenerator;
    public float AttackDuration { get; private set; }
    public bool SpeedBoost { get; private set; }
    public bool BelowHalfHealthBoost { get; private set; }
    [HideInInspector] public bool empowered;
    private bool empowerCooldown;
    public Animator animator;
    private WeaponAnimationManager animationManager;
    private PlayerMovement playerMovement;
    public HashSet<EnemyHealth> enemiesHitThisAttack = new HashSet<EnemyHealth>();

    [Header("---- Audio ----")]
    public AudioClip hit;
    public AudioClip crit;

    private void Start()
    {
        playerMovement = GameObject.Find("Cyrus").GetComponent<PlayerMovement>();
        animationManager = GetComponent<WeaponAnimationManager>();
    }

    /// <summary>
    /// Called from WeaponStatsGenerator after it recomputes trueDamage, so the two stay in step;
    /// attack frames assume 60 per second, e.g. 30 frames give 0.5 s.
    /// </summary>
    public void Initialize()
    {
        Damage = weaponStatsGenerator.trueDamage;
        AttackDuration = weaponStatsGenerator.attackFrames / 60.0f;
        
        foreach (Affix affix in weaponStatsGenerator.affixes)
        {
            if (affix.type == AffixType.OnKillSpeedBoost)
                SpeedBoost = true;
            else if (affix.type == AffixType.BelowHalfHealthBoost)
                BelowHalfHealthBoost = true;
        }
    }

    public void NewAttack()
    {
        enemiesHitThisAttack.Clear();
    }

    /// <summary>
    /// Runs on every physics step while overlapping, so the hit set below is what stops an enemy
    /// being damaged again in the same attack.
    /// </summary>
    void OnTriggerStay2D(Collider2D other)
    {
        if (!animationManager.isAttacking) return;

        if (other.gameObject.layer != LayerMask.NameToLayer("Enemy")) return;

        EnemyHealth enemy = other.GetComponent<EnemyHealth>();
        if (enemy == null || enemy.isImmune || enemiesHitThisAttack.Contains(enemy)) return;

        enemiesHitThisAttack.Add(enemy);

        float increase = 0;
        float chainLightningValue = 0;
        var effectsToApply = new List<string>();
        bool empoweredHit = empowered; // This hit crits if it spends the empowerment

        // StartCoroutine runs EmpowerCooldown up to its first yield at once, so empowerCooldown is
        // already true when the EmpowerAttack affix is checked below and this hit cannot
        // re-empower.
        if (empowered)
        {
            StartCoroutine(EmpowerCooldown());
            GameObject.Find("Cyrus").GetComponent<PlayerHealth>().EmpowerAttack();
            empowered = false;
        }

        foreach(Affix affix in weaponStatsGenerator.affixes)
        {
            if(affix.type == AffixType.DamageVsEffect)
            {
                foreach(string effect in enemy.enemyEffects)
                {
                    // Matches when the affix's effect name begins with the enemy's effect name,
                    // e.g. "bleeding" matches "bleed"; break keeps one affix from counting twice.
                    if(affix.targetEffect.StartsWith(effect))
                    {
                        increase += affix.value;
                        break;
                    }
                }
            } else
            {
                if(affix.type == AffixType.ApplyEffect)
                {
                    if (Random.value <= affix.value / 100.0f)
                        effectsToApply.Add(affix.targetEffect);
                }
                else if(affix.type == AffixType.BelowHalfHealthBoost)
                {
                    if (PlayerHealth.health <= PlayerHealth.baseHealth / 2)
                        increase += affix.value;
                }
                else if(affix.type == AffixType.EmpowerAttack)
                {
                    if(!empowerCooldown && !empowered && Random.value <= affix.value / 100.0f)
                    {
                        empowered = true;
                        Instantiate(playerMovement.empowerIcon, playerMovement.transform.position + new Vector3(-0.003f, 0.4325f, 0), Quaternion.identity, playerMovement.transform);
                    }
                }
                else if(affix.type == AffixType.ChainLightning)
                {
                    // Fires on a flat half of hits; the affix value is only what gets passed to
                    // enemy.ChainLightning.
                    if(Random.value <= 0.50f)
                        chainLightningValue = affix.value; 
                }
                else if(affix.type == AffixType.LifeSteal)
                {
                    // Heals affix.value percent of base health per hit and caps at base health,
                    // e.g. 0.1 heals 0.1% of it.
                    PlayerHealth.health += PlayerHealth.baseHealth * (affix.value / 100.0f);
                    if (PlayerHealth.health > PlayerHealth.baseHealth) PlayerHealth.health = PlayerHealth.baseHealth;
                }
            }
        }

        // Random.Range with ints gives 0 to 99, so a crit chance of 5 crits on 0 to 4, i.e. 5%.
        // Red marks a crit and gold a normal hit; later steps test the colour rather than keeping
        // a separate flag.
        Color32 hitColor = (Random.Range(0, 100) < weaponStatsGenerator.criticalHitChance || empoweredHit) 
        ? new Color32(229, 55, 53, 255)
        : new Color32(219, 171, 14, 255);

        if (weaponStatsGenerator.type == WeaponStatsGenerator.DamageType.Scimitar && animator.GetCurrentAnimatorStateInfo(0).IsName("ScimitarDraw"))
        {
            increase += 10;
        } 
        else if (weaponStatsGenerator.type == WeaponStatsGenerator.DamageType.Sai && hitColor.Equals(new Color32(229, 55, 53, 255)))
        {
            enemy.ApplyEffects(new List<string>() { "bleed" });
        } 
        else if(weaponStatsGenerator.type == WeaponStatsGenerator.DamageType.Mace && enemy.enemyEffects.Count > 0)
        {
            increase += 20;
        }
        else if(weaponStatsGenerator.type == WeaponStatsGenerator.DamageType.Dagger)
        {
            // Dagger bonus follows movement speed state: 2 gives 11%, 3 gives 30%, 4 gives 55%,
            // any other state 0.
            increase += playerMovement.speedState == 2 ? 11 : playerMovement.speedState == 3 ? 30 : playerMovement.speedState == 4 ? 55 : 0;
        } 

        enemy.ChainLightning(Damage, chainLightningValue);

        // Increase is a summed percentage, e.g. Damage 20 with increase 25 gives 20 × 1.25 = 25.
        float finalDamage = Damage * (1.0f + increase / 100.0f);
        if (hitColor.Equals(new Color32(219, 171, 14, 255)))
            MusicManager.PlaySFX(hit, 0.8f, 1.0f);
        else
            MusicManager.PlaySFX(crit, 0.8f, 1.0f);
        enemy.TakeDamage(finalDamage, hitColor);
        enemy.ApplyEffects(effectsToApply);

        foreach (string effect in effectsToApply)
        {
            if (effect == "poison")
                enemy.SpawnPoisonCloud();
        }
    }

    /// <summary>
    /// Keeps empowerCooldown set while the current attack animation plays and clears it on the
    /// first frame after.
    /// </summary>
    private IEnumerator EmpowerCooldown()
    {
        empowerCooldown = true;
        while (animationManager.isAttacking)
        {
            yield return null;
        }
        empowerCooldown = false;
    }
}
