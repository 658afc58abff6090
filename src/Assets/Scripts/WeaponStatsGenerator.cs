/*
 * Rolls a weapon's level, quality and affixes and turns them into damage and shop prices.
 * Initialize picks a level near the depth's unlock level and a quality from the depth, then
 * UpgradeQuality builds affixes so their count is quality + 1. UpgradeQuality and ReRollAffixes
 * both end in InitializeDamage, which computes trueDamage, then the sale, quality and reforge
 * prices, and last calls WeaponDamage.Initialize so the hitting side reads the new values.
 * GenerateAffix both rolls one affix and adds its bonus to the shared crit, damage and evade
 * fields, so those are reset before a full reroll.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WeaponStatsGenerator : MonoBehaviour
{
    public enum DamageType { Scimitar, Sai, Mace, Dagger, Bow }
    public DamageType type;

    /// <summary>
    /// Notified at the end of every damage recompute so its copied damage and affix flags match
    /// these stats.
    /// </summary>
    [SerializeField]
    private WeaponDamage weaponDamage;

    [Header("Damage Stats")]
    public float baseDamage;
    public float baseDPS;
    public float trueDamage;

    public float criticalHitChance;
    public float criticalHitChanceBase;
    private float criticalHitChanceIncrease;

    private float affixDamageIncrease;

    [Header("Cooldown Time")]
    public float attackFrames;

    [Header("Added Effects")]
    public int level;
    public int quality;
    public int affixCount;
    public float evadeChance;
    public List<Affix> affixes;

    [Header("Shops")]
    public int price;
    public int depth;
    public bool purchased;

    public int qualityIncreaseCount;
    public int qualityPrice;
    public int reforgeCount;
    public int reforgePrice;

    /// <summary>
    /// Affix types that suit each weapon type, each raising the price by 12%; an empty effect name
    /// matches an affix of that type with any target.
    /// </summary>
    private readonly Dictionary<DamageType, (AffixType, string)[]> damageTypeSynergy = new Dictionary<DamageType, (AffixType, string)[]>
    {
        { DamageType.Sai, new[] { (AffixType.DamageVsEffect, "bleeding"), (AffixType.ApplyEffect, "bleed") } },
        { DamageType.Mace, new[] { (AffixType.ApplyEffect, "") } },
        { DamageType.Dagger, new[] { (AffixType.OnKillSpeedBoost, "") } }
    };

    /// <summary>
    /// A MonoBehaviour constructor only seeds field defaults: a 5% base crit chance and an empty
    /// affix list.
    /// </summary>
    public WeaponStatsGenerator()
    {
        criticalHitChanceBase = 5f;

        affixes = new List<Affix>();
    }


    public void Initialize()
    {   
        criticalHitChance = criticalHitChanceBase;

        List<int> unlockedLevels = GetUnlockedLevels();
        
        level = ChooseWeightedLevel(unlockedLevels);
        quality = ChooseQuality();
        UpgradeQuality(0);
    }

    /// <summary>
    /// Called with 0 from Initialize to build the first affixes, or with a positive step when
    /// quality is bought. Each existing affix is rerolled at the new quality but keeps its target
    /// effect and the higher of its old and new values, and new affixes are appended up to quality
    /// + 1.
    /// </summary>
    public void UpgradeQuality(int upgradeValue)
    {
        criticalHitChanceIncrease = 0;
        criticalHitChance = criticalHitChanceBase;
        quality += upgradeValue;
        qualityIncreaseCount += upgradeValue;

        affixCount = ChooseAffixCount();

        // Generate new affixes
        for (int i = 0; i < affixes.Count; i++)
        {
            float prevValue = affixes[i].value;
            string effect = affixes[i].targetEffect;
            affixes[i] = GenerateAffix(affixes[i].type);

            // Keeps the higher value, and the bonus it gives
            if (prevValue > affixes[i].value)
            {
                // GenerateAffix has already added the new crit value, so adding the difference
                // brings the total to the old one, e.g. new 5 plus (10 − 5) gives 10.
                if (affixes[i].type == AffixType.CritialHitChance)
                    criticalHitChanceIncrease += prevValue - affixes[i].value;
                else if (affixes[i].type == AffixType.BaseDamageBoost)
                    affixDamageIncrease = prevValue / 100.0f;
                affixes[i].value = prevValue;
            }

            affixes[i].targetEffect = effect;
        }

        for(int i = affixes.Count; i < affixCount; i++)
        {
            affixes.Add(ChooseAffixes());
        }

        criticalHitChance += criticalHitChanceIncrease;

        InitializeDamage();
    }

    /// <summary>
    /// Clears the list first so the duplicate and effect-name checks in the rolls start fresh, and
    /// zeroes the accumulators the rolls add to.
    /// </summary>
    public void ReRollAffixes()
    {
        affixes.Clear();
        criticalHitChanceIncrease = 0;
        affixDamageIncrease = 0;
        evadeChance = 0;
        criticalHitChance = criticalHitChanceBase;
        for(int i = 0; i < affixCount; i++)
        {
            affixes.Add(ChooseAffixes());
        }
        criticalHitChance += criticalHitChanceIncrease;
        reforgeCount++; 
        CalculateReforgePrice();
        InitializeDamage();
    }

    /// <summary>
    /// Level and quality scale damage by (1 + levelMod + qualityMod), e.g. level 3 gives 1.44² − 1
    /// ≈ 1.07, quality 2 gives e^0.44 − 1 ≈ 0.55, so baseDPS × 2.63 before the affix damage bonus.
    /// Price runs first because the quality and reforge prices depend on it.
    /// </summary>
    private void InitializeDamage()
    {
        baseDPS = baseDamage / (attackFrames / 60.0f);

        // Power/exponential modifiers
        float levelMod = Mathf.Pow(1.44f, level - 1) - 1;
        float qualityMod = Mathf.Exp(0.22f * quality) - 1;

        trueDamage = baseDPS * (1f + levelMod + qualityMod) *
                     (1f + affixDamageIncrease);

        CalculatePrice();
        CalculateQualityPrice();
        CalculateReforgePrice();

        weaponDamage.Initialize();
    }

    // Gets a list of all of the unlocked levels based on current depth
    private List<int> GetUnlockedLevels()
    {
        // Levels within two of the depth's unlock level, kept in 1 to 15, e.g. depth 1 gives
        // levels 1, 2 and 3.
        int unlockCeiling = GetUnlockedLevelAtDepth(depth);

        List<int> unlockedLevels = new List<int>();

        for(int i = unlockCeiling - 2; i <= unlockCeiling + 2; i++)
        {
            if(i >= 1 && i <= 15)
                unlockedLevels.Add(i);
        }

        return unlockedLevels;
    }

    /// <summary>
    /// Level grows one per depth to 5, then one per two depths, then one per three, capped at 15,
    /// e.g. depth 9 gives 5 + 2 = 7 and depth 21 gives 10 + 2 = 12.
    /// </summary>
    private int GetUnlockedLevelAtDepth(int depth)
    {
        // Depths 1–5 unlock levels 1–5 (1 level per depth)
        if (depth <= 5)
            return depth;

        // Depths 6–15 unlock 1 extra level roughly every 2 depths
        if (depth <= 15)
        {
            int extraLevels = (depth - 5) / 2;
            return 5 + extraLevels;
        }

        // Depths 16–30 unlock 1 extra level roughly every 3 depths
        int extraLevelsMid = (depth - 15) / 3;
        return Math.Min(10 + extraLevelsMid, 15);
    }


    /// <summary>
    /// Weights each candidate by its distance from the unlock level at RoomManager.currentDepth,
    /// e.g. centre 5 over levels 3 to 7 gives 2.5, 15, 65, 15, 2.5, so level 5 comes up 65% of the
    /// time.
    /// </summary>
    private int ChooseWeightedLevel(List<int> levels)
    {
        int currentUnlock = GetUnlockedLevelAtDepth(RoomManager.currentDepth);

        List<float> weights = new List<float>();

        foreach (int lvl in levels)
        {
            int distance = Mathf.Abs(lvl - currentUnlock);
            float weight = distance switch
            {
                0 => 65f,
                1 => 15f,
                2 => 2.5f,
                _ => 0f
            };
            weights.Add(weight);
        }

        // Normalize weights
        float totalWeight = 0f;
        foreach (float w in weights) totalWeight += w;
        for (int i = 0; i < weights.Count; i++) weights[i] /= totalWeight;

        // Pick weighted random
        float rand = UnityEngine.Random.value;
        float cumulative = 0f;
        for (int i = 0; i < levels.Count; i++)
        {
            cumulative += weights[i];
            if (rand <= cumulative) return levels[i];
        }

        return levels[levels.Count - 1]; // fallback
    }

    
    private int ChooseQuality()
    {
        // baseDepthQuality ends as the index of the last threshold not above depth, e.g. depth 10
        // passes 1, 4 and 8 and gives 2; depth below 1 stays 0.
        int[] depthThresholds = new[] { 1, 4, 8, 13, 19, 28 };
        int baseDepthQuality = 0;
        for (int i = 0; i < depthThresholds.Length; i++)
        {
            if (depth >= depthThresholds[i]) baseDepthQuality = i;
            else break;
        }

        baseDepthQuality = Mathf.Clamp(baseDepthQuality, 0, 5);

        // Build a weighted array
        var possibleQualities = new List<int>();
        var weights = new List<float>();

        if (depth <= 4)
        {
            // Special early-game logic: first weapons can't be worse than quality 0 or 1
            possibleQualities.Add(0);
            weights.Add(65f);
            possibleQualities.Add(1);
            weights.Add(35f);
        }
        else if (depth >= 28)
        {
            // Deep end logic: from depth 28 onward only quality 4 or 5 can appear
            possibleQualities.Add(4);       // some chance for quality 4
            weights.Add(35f);
            possibleQualities.Add(5);       // mostly highest quality
            weights.Add(65f);
        }
        else
        {
            // General depth logic
            if (baseDepthQuality > 0)
            {
                possibleQualities.Add(baseDepthQuality - 1);
                weights.Add(35f);
            }
            possibleQualities.Add(baseDepthQuality);
            weights.Add(60f);
            if (baseDepthQuality < 4)
            {
                possibleQualities.Add(baseDepthQuality + 1);
                weights.Add(5f);
            }
        }

        // Normalize weights
        float total = weights.Sum();
        for (int i = 0; i < weights.Count; i++) weights[i] /= total;

        // Weighted random selection
        float rand = UnityEngine.Random.value;
        float cumulative = 0f;
        for (int i = 0; i < possibleQualities.Count; i++)
        {
            cumulative += weights[i];
            if (rand <= cumulative)
                return possibleQualities[i];
        }

        return possibleQualities[possibleQualities.Count - 1];
    }

    /// <summary>
    /// Price multiplies trueDamage by level, quality, affix, synergy and depth factors and adds
    /// 100, rounding up.
    /// </summary>
    private void CalculatePrice()
    {
        float multiplier = trueDamage;

        multiplier *= (1.0f + (level * 0.07f + quality * 0.09f));

        float totalAffixWeight = 0f;

        foreach (Affix affix in affixes)
        {
            float weight;
            float v = affix.value;
            // Affix values weigh in tiers: 30 and up counts 3, 20 and up 2, 10 and up 1, any
            // positive value 0.5.
            weight = v >= 30f ? 3f :
                    v >= 20f ? 2f :
                    v >= 10f ? 1f :
                    v > 0f ? 0.5f :
                     0f;


            if (affix.type == AffixType.LifeSteal)
                weight += 8f;
            else if (affix.type == AffixType.ChainLightning || affix.type == AffixType.EmpowerAttack)
                weight += 4f;

            totalAffixWeight += weight;
        }

        multiplier *= (1.0f + (totalAffixWeight * 0.05f));

        int synergyCount = 0;
        if (damageTypeSynergy.TryGetValue(type, out var synergies))
        {
            foreach (var (synergyType, synergyEffect) in synergies)
            {
                // E.g. a Sai with an ApplyEffect "bleed" affix counts 1 synergy and its price
                // rises 12%.
                synergyCount += affixes.Count(affix => affix.type == synergyType && (string.IsNullOrEmpty(synergyEffect) || affix.targetEffect == synergyEffect));
            }
        }
        multiplier *= (1.0f + (synergyCount * 0.12f));

        multiplier *= (1.0f + (depth * 0.03f));

        price = Mathf.CeilToInt(100 + multiplier);
    }

    /// <summary>
    /// Triples-plus per purchase: the first upgrade costs 0.6 × price, the next 1.32 × price, never
    /// under 300.
    /// </summary>
    private void CalculateQualityPrice()
    {
        // 0.6 * (2.2^N)
        float multiplier = 0.6f * Mathf.Pow(2.2f, qualityIncreaseCount);

        // Calculate price
        qualityPrice = Mathf.CeilToInt(this.price * multiplier);

        // Clamp minimum
        if (qualityPrice < 300)
            qualityPrice = 300;
    }

    /// <summary>
    /// With no reforges the multiplier is 0.3, after one it is 1.3, e.g. price 500 then costs 650;
    /// never under 120.
    /// </summary>
    private void CalculateReforgePrice()
    {
        // 0.3 + M ^ 1.4
        float multiplier = 0.3f + Mathf.Pow(reforgeCount, 1.40f);

        // Calculate price
        reforgePrice = Mathf.CeilToInt(this.price * multiplier);

        // Clamp minimum
        if (reforgePrice < 120)
            reforgePrice = 120;
    }

    private int ChooseAffixCount()
    {
        return quality + 1;
    }

    /// <summary>
    /// Rolls a value for the given type at the current quality. Some cases also write shared stats:
    /// BaseDamageBoost replaces affixDamageIncrease, CritialHitChance adds to
    /// criticalHitChanceIncrease and EvadeAttack sets evadeChance. A type with no case, such as
    /// OnKillSpeedBoost, keeps value 0 and no target effect.
    /// </summary>
    private Affix GenerateAffix(AffixType type)
    {
        Affix affix = new Affix { type = type };
        
        switch (type)
        {
            case AffixType.BaseDamageBoost:
                float baseDamageBoostApplyChance = UnityEngine.Random.value;
                affix.value = quality >= 3 ? (baseDamageBoostApplyChance <= 0.1f ? 45 : baseDamageBoostApplyChance <= 0.7f ? 25 : 15) : (baseDamageBoostApplyChance <= 0.15f ? 25 : 15);
                if(quality >= 4)
                    affix.value += 10 * (quality - 3);
                affixDamageIncrease = affix.value / 100.0f;
                break;
            case AffixType.DamageVsEffect:
                var statusEffects = new List<string> { "bleeding", "chilled", "burning", "poisoned" };

                // Remove any status effects already used in other affixes
                var availableEffects = statusEffects.Where(effect =>
                    !affixes.Any(affix => affix.targetEffect == effect)
                ).ToList();
                if (availableEffects.Count == 0) // All used: any may come again
                    availableEffects = statusEffects;

                // Pick a random effect from the remaining ones
                affix.targetEffect = availableEffects[UnityEngine.Random.Range(0, availableEffects.Count)];

                float valueWeight = UnityEngine.Random.value;
                if (valueWeight <= 0.05f) affix.value = 35f;
                else if (valueWeight <= 0.15f) affix.value = 25f;
                else if (valueWeight <= 0.4f) affix.value = 15f;
                else affix.value = 10f;
                break;
            case AffixType.ApplyEffect:
                var applyStatusEffects = new List<string>() { "bleed", "chill", "burn", "poison" };

                // Remove any status effects already used in other affixes
                var applyAvailableEffects = applyStatusEffects.Where(effect =>
                    !affixes.Any(affix => affix.targetEffect == effect)
                ).ToList();
                if (applyAvailableEffects.Count == 0) // All used: any may come again
                    applyAvailableEffects = applyStatusEffects;

                // Pick a random effect from the remaining ones
                affix.targetEffect = applyAvailableEffects[UnityEngine.Random.Range(0, applyAvailableEffects.Count)];

                float chanceWeight = UnityEngine.Random.value;
                if (chanceWeight <= 0.1) affix.value = 30f;
                else if (chanceWeight <= 0.4) affix.value = 20f;
                else affix.value = 10f;
                break;
            case AffixType.CritialHitChance:
                float critChanceWeight = UnityEngine.Random.value;
                if (critChanceWeight <= 0.055f) affix.value = quality >= 3 ? 35 : 25;
                else if (critChanceWeight <= 0.255f) affix.value = 10f;
                else affix.value = 5f;
                criticalHitChanceIncrease += affix.value;
                break;
            case AffixType.BelowHalfHealthBoost:
                float affixWeight = UnityEngine.Random.value;
                affix.value = quality >= 3 ? (affixWeight <= 0.3f ? 50 : 25) : 25;
                break;
            case AffixType.EvadeAttack:
                if (quality <= 3)
                {
                    affix.value = 20f;
                    evadeChance = 20f;
                }
                else
                {
                    affix.value = 40f;
                    evadeChance = 40f;
                }
                break;
            case AffixType.EmpowerAttack:
                affix.value = (UnityEngine.Random.value <= 0.1f) ? 8 : 4;
                break;
            case AffixType.ChainLightning:
                affix.value = quality switch
                {
                    2 => 2,
                    3 => 2,
                    4 => UnityEngine.Random.Range(2, 4),
                    5 => 3,
                    _ => 1,
                };
                break;
            case AffixType.LifeSteal:
                if(quality >= 4)
                    affix.value = 0.3f;
                else   
                    affix.value = 0.1f;
                break;
        }

        return affix;
    }

    /// <summary>
    /// Picks one affix type by weight and rolls it. A type already on the weapon drops to weight 0,
    /// except DamageVsEffect and ApplyEffect, which lose a quarter per copy, e.g. two ApplyEffect
    /// affixes leave 20 × 0.75 × 0.75 = 11.25.
    /// </summary>
    private Affix ChooseAffixes()
    {
        Dictionary<AffixType, float> baseWeights = new Dictionary<AffixType, float>
        {
            // Core / Damage
            { AffixType.BaseDamageBoost, 18.5f },
            { AffixType.DamageVsEffect, 17f },
            { AffixType.ApplyEffect, 20f },

            // Speed / Combat Timing
            { AffixType.OnKillSpeedBoost, 12f },

            // Crit / Control
            { AffixType.CritialHitChance, 9.5f },
            { AffixType.BelowHalfHealthBoost, 8f },
            { AffixType.EvadeAttack, 6f },

            // High Impact / Variance
            { AffixType.EmpowerAttack, 4.5f },
            { AffixType.ChainLightning, 3.5f },
            { AffixType.LifeSteal, 1f }
        };

        // Reduce chance for duplicates
        foreach (Affix affix in affixes)
        {
            HashSet<AffixType> removalSet = new HashSet<AffixType>
            {
                AffixType.DamageVsEffect,
                AffixType.ApplyEffect
            };

            // If type is not in removalSet, zero it out
            if (!removalSet.Contains(affix.type))
            {
                baseWeights[affix.type] = 0f;
                continue; // no reduction needed
            }

            // If type is in removalSet, apply chance reduction
            if (baseWeights.ContainsKey(affix.type))
                baseWeights[affix.type] *= 0.75f;
        }

        // Compute total weight
        float totalWeight = baseWeights.Values.Sum();

        // Pick weighted random
        float rand = UnityEngine.Random.Range(0f, totalWeight);
        // Walks the weights in the dictionary's enumeration order; the first type whose running
        // total reaches the roll is chosen.
        float accumulated = 0f;

        foreach (var kvp in baseWeights)
        {
            accumulated += kvp.Value;
            if (rand <= accumulated)
            {
                return GenerateAffix(kvp.Key);
            }
        }

        // Fallback (shouldn’t normally hit)
        return GenerateAffix(AffixType.BaseDamageBoost);
    }

}

/// <summary>
/// One rolled bonus: value is read per type as a percent chance, percent bonus or count, and
/// targetEffect names the status it applies or is boosted against.
/// </summary>
public class Affix
{
    public AffixType type;
    public float value;
    public string targetEffect;
}
