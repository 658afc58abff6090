/*
 * Checks weapon pedestals, the shop, potions, the blacksmith and the weapon generator against
 * formulas rebuilt inside the tests. Tests play one seeded dungeon or restart with new seeds until
 * the wanted rooms exist, then teleport Cyrus and drive menus by key presses. The price and affix
 * checks recompute prices, damage, critical and evade values from a weapon's public fields. Coins,
 * health and depth are static game state that tests overwrite to set up each case.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests : GameTest
{
    /// <summary>
    /// Looks for a child named name + " (Clone)" in each room DynamicCulling tracks, and returns
    /// the first found or null.
    /// </summary>
    static Transform Room(string name) => Find("RoomManager").GetComponent<DynamicCulling>().allRooms
        .Select(p => p.transform.Find(name + " (Clone)")).FirstOrDefault(t => t != null);

    // Plays seeds from 7 on until the dungeon holds these rooms
    static void PlayWith(params string[] rooms)
    {
        // Each seed reseeds Random before Host.Start, so the dungeon is regenerated from it; seeds
        // 7 to 39 are tried before the test fails.
        for (int seed = 7; seed < 40; seed++)
        {
            Random.InitState(seed);
            Host.Start();
            Play();
            if (rooms.All(r => Room(r) != null)) return;
        }
        Assert.Fail("No dungeon with " + string.Join(", ", rooms));
    }

    static void GoTo(Transform target, float dx = 0f, float dy = 0f)
    {
        // The offset places Cyrus beside the target, e.g. 0, -3 below the shop.
        Find("Cyrus").transform.position = target.position + new Vector3(dx, dy);
        Do("wait 0.5");
    }

    static string Menu(string path) => Text("GameCamera/Canvas/" + path);

    static WeaponStatsGenerator NewWeapon(int kind, int depth)
    {
        // Both the static and the weapon's own depth are set before Initialize; kind % 5 cycles
        // through the first five prefabs.
        RoomManager.currentDepth = depth;
        var weapon = Object.Instantiate(Prefabs.Weapons[kind % 5], Vector3.zero, Quaternion.identity).GetComponent<WeaponStatsGenerator>();
        weapon.depth = depth;
        weapon.Initialize();
        return weapon;
    }

    // CalculatePrice, CalculateQualityPrice and CalculateReforgePrice with their floors
    static void AssertPrices(WeaponStatsGenerator w)
    {
        // Value tier plus type bonus: value 25 gives 2, a LifeSteal of 0.3 gives 0.5 + 8 = 8.5, a
        // ChainLightning of 2 gives 0.5 + 4 = 4.5.
        float weights = 0f;
        foreach (var a in w.affixes)
            weights += (a.value >= 30f ? 3f : a.value >= 20f ? 2f : a.value >= 10f ? 1f : a.value > 0f ? 0.5f : 0f)
                + (a.type == AffixType.LifeSteal ? 8f : a.type == AffixType.ChainLightning || a.type == AffixType.EmpowerAttack ? 4f : 0f);
        // Synergies count affixes matching the weapon type; other types have none.
        int synergies = w.affixes.Count(a => w.type switch
        {
            WeaponStatsGenerator.DamageType.Sai => a.targetEffect == "bleeding" || a.targetEffect == "bleed",
            WeaponStatsGenerator.DamageType.Mace => a.type == AffixType.ApplyEffect,
            WeaponStatsGenerator.DamageType.Dagger => a.type == AffixType.OnKillSpeedBoost,
            _ => false
        });
        // Example: trueDamage 50, level 2, quality 1 gives 50 × 1.23 = 61.5; weights 3 make
        // 70.725; no synergy; depth 1 makes 72.85, so price = ceil(172.85) = 173.
        float m = w.trueDamage * (1f + (w.level * 0.07f + w.quality * 0.09f));
        m *= 1f + weights * 0.05f;
        m *= 1f + synergies * 0.12f;
        m *= 1f + w.depth * 0.03f;
        Assert.Equal(Mathf.CeilToInt(100 + m), w.price);
        // At price 173, counts 0 and 1 give 104 and 229, both raised to the 300 floor.
        Assert.Equal(Mathf.Max(300, Mathf.CeilToInt(w.price * (0.6f * Mathf.Pow(2.2f, w.qualityIncreaseCount)))), w.qualityPrice);
        // Pow(0, 1.4) is 0, so price 173 gives 52, raised to 120; after one reforge, ceil(224.9) =
        // 225.
        Assert.Equal(Mathf.Max(120, Mathf.CeilToInt(w.price * (0.3f + Mathf.Pow(w.reforgeCount, 1.4f)))), w.reforgePrice);
    }

    /// <summary>
    /// Allowed fresh values per type and quality, e.g. a BaseDamageBoost at q 5 is 65, 45 or 35.
    /// </summary>
    static float[] AffixValues(AffixType type, int q) => type switch
    {
        AffixType.BaseDamageBoost => (q >= 3 ? new[] { 45f, 25f, 15f } : new[] { 25f, 15f }).Select(v => v + (q >= 4 ? 10 * (q - 3) : 0)).ToArray(),
        AffixType.DamageVsEffect => new[] { 35f, 25f, 15f, 10f },
        AffixType.ApplyEffect => new[] { 30f, 20f, 10f },
        AffixType.CritialHitChance => new[] { q >= 3 ? 35f : 25f, 10f, 5f },
        AffixType.BelowHalfHealthBoost => q >= 3 ? new[] { 50f, 25f } : new[] { 25f },
        AffixType.EvadeAttack => new[] { q <= 3 ? 20f : 40f },
        AffixType.EmpowerAttack => new[] { 8f, 4f },
        AffixType.ChainLightning => q switch { 2 or 3 => new[] { 2f }, 4 => new[] { 2f, 3f }, 5 => new[] { 3f }, _ => new[] { 1f } },
        AffixType.LifeSteal => new[] { q >= 4 ? 0.3f : 0.1f },
        _ => new[] { 0f }
    };

    /// <summary>
    /// Mode of the list; on a tie the stable ordering keeps the value whose group appears first.
    /// </summary>
    static int Likeliest(List<int> values) => values.GroupBy(v => v).OrderByDescending(g => g.Count()).First().Key;

    [Fact]
    public void PedestalWeaponFollowsTheDepthAndShowsItsCard()
    {
        Play();
        var weapon = Find("Pedestal").GetComponentInChildren<WeaponStatsGenerator>();
        // Pedestal weapons belong to the current depth with low level and quality.
        Assert.Equal(RoomManager.currentDepth, weapon.depth);
        Assert.InRange(weapon.level, 1, 3);
        Assert.InRange(weapon.quality, 0, 1);
        Assert.Equal(weapon.quality + 1, weapon.affixes.Count);
        AssertPrices(weapon);

        // Walking right briefly reaches the pedestal; e opens its card, which stops time.
        Do("hold d", "wait 0.3", "release d", "press e");
        Assert.Equal(0f, Time.timeScale);
        string name = weapon.GetComponent<CardName>().cardName;
        Assert.Equal($"{name} - <color=yellow>Lv. {new[] { "i", "ii", "iii" }[weapon.level - 1]} (+{weapon.quality})</color>", Menu("CardsMenu/OtherCardOutline/NameText"));
        Assert.StartsWith($"<color=#FF5B5B><size=6>{Mathf.RoundToInt(weapon.trueDamage)} DPS", Menu("CardsMenu/OtherCardOutline/DamageText"));
        // Frames become seconds at 60 per second, so 45 frames prints 0.75s.
        Assert.Equal($"{weapon.attackFrames / 60f:F2}s Attack Speed", Menu("CardsMenu/OtherCardOutline/AttackSpeedText"));
        Assert.StartsWith($"{weapon.criticalHitChance}% ", Menu("CardsMenu/OtherCardOutline/CriticalHitChanceText"));
        // Splitting on the bullet separator yields one piece before the first bullet plus one per
        // affix.
        Assert.Equal(weapon.affixes.Count + 1, Menu("CardsMenu/OtherCardOutline/AffixText").Split("\n> ").Length);
        Assert.Null(Find("PriceIcon"));
        NoExceptions();
    }

    [Fact]
    public void TakingWeaponsOpensTheBlockadesAndTheShopSellsOne()
    {
        PlayWith("ShopRoom");
        var movement = Find("Cyrus").GetComponent<PlayerMovement>();
        var first = Find("Pedestal").GetComponentInChildren<WeaponStatsGenerator>().gameObject;
        CoinManager.coins = 50;
        Do("hold d", "wait 0.3", "release d", "press e");
        Assert.NotNull(Find("CardsMenu"));
        Do("press e", "wait 0.3");
        Assert.Same(first, movement.activeWeapon);
        Assert.Same(movement.transform, first.transform.parent);
        Assert.Null(Find("CardsMenu"));
        Assert.Null(Find("Blockades"));
        Assert.Equal(50f, CoinManager.coins);

        var pedestals = Room("ShopRoom").GetComponentsInChildren<WeaponGenerator>(true);
        GoTo(pedestals[0].transform);
        var bought = pedestals[0].GetComponentInChildren<WeaponStatsGenerator>();
        // Shop weapons are generated one depth deeper than the current one.
        Assert.Equal(RoomManager.currentDepth + 1, bought.depth);
        Do("press e");
        Assert.Equal(bought.price.ToString(), Menu("CardsMenu/Arrow/PriceIcon/PriceText"));
        Do("press e");
        Assert.Equal("Not enough coins", Menu("CardsMenu/Arrow/PriceIcon/PoorText"));
        Assert.Same(first, movement.activeWeapon);
        Do("wait 1.1");
        Assert.Null(Find("PoorText"));

        Do("press escape", "wait 0.3");
        // Coins are set to price + 5, so a purchase must leave exactly 5.
        CoinManager.coins = bought.price + 5;
        Do("press e", "press e", "wait 0.1");
        Assert.Same(bought.gameObject, movement.activeWeapon);
        Assert.Equal(5f, CoinManager.coins);
        // The old weapon goes back on the bought weapon's pedestal with its collider on, and the
        // other two pedestals end empty.
        Assert.Same(pedestals[0].transform, first.transform.parent);
        Assert.True(first.GetComponent<BoxCollider2D>().enabled);
        Assert.Equal(0, pedestals[1].transform.childCount + pedestals[2].transform.childCount);
        NoExceptions();
    }

    [Fact]
    public void PotionsHealUpToAHundredAndTheShopOneCostsMore()
    {
        PlayWith("HealthPotionRoom", "ShopRoom");
        // At 90 health a potion restoring 15 must stop at 100, not reach 105.
        PlayerHealth.health = 90f;
        GoTo(Room("HealthPotionRoom"));
        Do("press e");
        Assert.Equal("0", Menu("HealthPotionMenu/Arrow/PriceIcon/PriceText"));
        Assert.Equal("Small Health Potion", Menu("HealthPotionMenu/OtherCardOutline/NameText"));
        Assert.StartsWith("Restores 15", Menu("HealthPotionMenu/OtherCardOutline/HealthText"));
        Do("press e");
        Assert.Equal(100f, PlayerHealth.health);
        Assert.Null(Find("HealthPotionMenu"));
        Assert.True(Room("HealthPotionRoom").Find("HealthPotion") == null);

        // At depth 2 the shop potion is the large one: 35 health for 300.
        RoomManager.currentDepth = 2;
        PlayerHealth.health = 10f;
        GoTo(Room("ShopRoom"), 0f, -3f);
        Do("press e");
        Assert.Equal("300", Menu("HealthPotionMenu/Arrow/PriceIcon/PriceText"));
        Assert.Equal("Large Health Potion", Menu("HealthPotionMenu/OtherCardOutline/NameText"));
        Assert.StartsWith("Restores 35", Menu("HealthPotionMenu/OtherCardOutline/HealthText"));
        Do("press e");
        Assert.Equal("Not enough coins", Menu("HealthPotionMenu/Arrow/PriceIcon/PoorText"));
        Assert.Equal(10f, PlayerHealth.health);

        Do("press escape", "wait 0.3");
        CoinManager.coins = 750;
        // Opening, buying, waiting and reopening: 750 - 300 leaves 450, health 10 + 35 = 45 and
        // the next potion costs 450; buying that leaves 0, health 80, and the price shows 900.
        Do("press e", "press e", "wait 0.3", "press e");
        Assert.Equal(45f, PlayerHealth.health);
        Assert.Equal(450f, CoinManager.coins);
        Assert.Equal("450", Menu("HealthPotionMenu/Arrow/PriceIcon/PriceText"));
        Do("press e", "wait 0.3", "press e");
        Assert.Equal(80f, PlayerHealth.health);
        Assert.Equal(0f, CoinManager.coins);
        Assert.Equal("900", Menu("HealthPotionMenu/Arrow/PriceIcon/PriceText"));
        NoExceptions();
    }

    [Fact]
    public void BlacksmithUpgradesQualityAndRerollsForCoins()
    {
        PlayWith("BlacksmithRoom");
        var movement = Find("Cyrus").GetComponent<PlayerMovement>();
        // Takes the pedestal weapon first so the blacksmith has an active weapon to work on.
        Do("hold d", "wait 0.3", "release d", "press e", "press e");
        var weapon = movement.activeWeapon.GetComponent<WeaponStatsGenerator>();
        GoTo(Room("BlacksmithRoom"));
        Do("press e");
        Assert.Equal(weapon.qualityPrice.ToString(), Menu("BlacksmithMenu/QualityPrice/PriceText"));
        Assert.Equal(weapon.reforgePrice.ToString(), Menu("BlacksmithMenu/ReforgePrice/PriceText"));
        Do("select QualityButton", "press e");
        Assert.Equal("Not enough coins", Menu("BlacksmithMenu/QualityPrice/PoorText"));

        CoinManager.coins = 100000;
        int quality = weapon.quality, qualityPrice = weapon.qualityPrice, reforgePrice = weapon.reforgePrice;
        // One upgrade adds a quality level and an affix and charges the shown price.
        Do("press e");
        Assert.Equal(quality + 1, weapon.quality);
        Assert.Equal(quality + 2, weapon.affixes.Count);
        Assert.Equal(100000f - qualityPrice, CoinManager.coins);
        Assert.Equal(1, weapon.qualityIncreaseCount);
        AssertPrices(weapon);
        Assert.Equal(weapon.qualityPrice.ToString(), Menu("BlacksmithMenu/QualityPrice/PriceText"));
        Assert.Contains($"(+{quality + 1})", Menu("BlacksmithMenu/ActiveWeaponCardOutline/NameText"));

        // A reforge keeps quality; with count 1 the factor jumps from 0.3 to 1.3, so the price
        // rises.
        Do("select ReforgeButton", "press e");
        Assert.Equal(1, weapon.reforgeCount);
        Assert.Equal(quality + 1, weapon.quality);
        Assert.Equal(100000f - qualityPrice - reforgePrice, CoinManager.coins);
        Assert.True(weapon.reforgePrice > reforgePrice);
        Assert.Equal(weapon.reforgePrice.ToString(), Menu("BlacksmithMenu/ReforgePrice/PriceText"));

        Do("select QualityButton");
        for (int i = 0; i < 5 && weapon.quality < 5; i++) Do("press e");
        Assert.Equal(5, weapon.quality);
        Assert.True(weapon.qualityPrice > qualityPrice);
        float coins = CoinManager.coins;
        // At quality 5 another press is refused and takes no coins; once hidden, the text resets.
        Do("press e");
        Assert.Equal("Maximum quality", Menu("BlacksmithMenu/QualityPrice/PoorText"));
        Assert.Equal(5, weapon.quality);
        Assert.Equal(coins, CoinManager.coins);
        Do("wait 1.1");
        var poor = Find("BlacksmithMenu").transform.Find("QualityPrice/PoorText").gameObject;
        Assert.False(poor.activeSelf);
        Assert.Equal("Not enough coins", poor.GetComponent<TMPro.TMP_Text>().text);
        NoExceptions();
    }

    [Fact]
    public void LevelsAndQualitiesFollowTheDepth()
    {
        Play();
        // Reseeded after Play so the weapon rolls below follow a fixed sequence.
        Random.InitState(7);
        // depth, unlocked level, lowest, highest and likeliest quality
        var table = new (int depth, int level, int low, int high, int likeliest)[]
        {
            (1, 1, 0, 1, 0), (5, 5, 0, 2, 1), (6, 5, 0, 2, 1), (8, 6, 1, 3, 2), (15, 10, 2, 4, 3), (19, 11, 3, 4, 4), (28, 14, 4, 5, 5), (40, 15, 4, 5, 5)
        };
        foreach (var (depth, level, low, high, likeliest) in table)
        {
            var weapons = Enumerable.Range(0, 500).Select(i => NewWeapon(i, depth)).ToList();
            var levels = weapons.Select(w => w.level).ToList();
            var qualities = weapons.Select(w => w.quality).ToList();
            // Levels spread two either side of the unlocked level, clamped to 1..15: depth 1 gives
            // 1..3, depth 40 gives 13..15.
            Assert.Equal((Mathf.Max(1, level - 2), Mathf.Min(15, level + 2), level), (levels.Min(), levels.Max(), Likeliest(levels)));
            Assert.Equal((low, high, likeliest), (qualities.Min(), qualities.Max(), Likeliest(qualities)));
        }
    }

    // Affix count, no duplicate kinds or effects, prices; fresh affixes also their values and critical chance
    static void AssertAffixes(WeaponStatsGenerator w, bool fresh)
    {
        Assert.Equal(w.quality + 1, w.affixes.Count);
        // DamageVsEffect and ApplyEffect may repeat by type, but no two affixes may share a target
        // effect; every other type appears at most once.
        var singles = w.affixes.Select(a => a.type).Where(t => t != AffixType.DamageVsEffect && t != AffixType.ApplyEffect).ToList();
        Assert.Equal(singles.Count, singles.Distinct().Count());
        var effects = w.affixes.Where(a => a.targetEffect != null).Select(a => a.targetEffect).ToList();
        Assert.Equal(effects.Count, effects.Distinct().Count());
        AssertPrices(w);
        // Critical chance, damage and evade follow the affixes the weapon holds
        Assert.Equal(5f + w.affixes.Where(a => a.type == AffixType.CritialHitChance).Sum(a => a.value), w.criticalHitChance);
        float boost = w.affixes.FirstOrDefault(a => a.type == AffixType.BaseDamageBoost)?.value ?? 0f;
        float levelMod = Mathf.Pow(1.44f, w.level - 1) - 1, qualityMod = Mathf.Exp(0.22f * w.quality) - 1;
        // Example: baseDamage 10 every 30 frames is 20 per second; level 2 adds 0.44 and quality 1
        // about 0.246, so 20 × 1.686 = 33.72, and a 25 boost gives 42.15, compared to three
        // decimals.
        Assert.Equal(w.baseDamage / (w.attackFrames / 60f) * (1f + levelMod + qualityMod) * (1f + boost / 100f), w.trueDamage, 3);
        Assert.Equal(w.affixes.FirstOrDefault(a => a.type == AffixType.EvadeAttack)?.value ?? 0f, w.evadeChance);
        // Upgraded affixes may keep higher old values, so the fresh value table is checked only
        // for new rolls.
        if (!fresh) return;
        Assert.All(w.affixes, a => Assert.Contains(a.value, AffixValues(a.type, w.quality)));
    }

    [Fact]
    public void AffixesDamageAndPricesFollowTheRules()
    {
        Play();
        Random.InitState(7);
        for (int i = 0; i < 200; i++)
        {
            var w = NewWeapon(i, 1 + i % 40);
            AssertAffixes(w, true);
            if (w.depth == 1)
                Assert.Equal((300, 120), (w.qualityPrice, w.reforgePrice));
            if (w.quality < 5)
            {
                var before = w.affixes.Select(a => a.value).ToList();
                w.UpgradeQuality(1);
                Assert.Equal(1, w.qualityIncreaseCount);
                // Zip pairs old and new affixes by position; no value may drop.
                Assert.All(before.Zip(w.affixes), p => Assert.True(p.Second.value >= p.First));
                AssertAffixes(w, false);
            }
            w.ReRollAffixes();
            w.ReRollAffixes();
            Assert.Equal(2, w.reforgeCount);
            AssertAffixes(w, true);
        }

        // An upgrade counts the critical affix once, and keeps the higher values with their bonuses
        var crit = NewWeapon(0, 1);
        crit.quality = 1;
        crit.affixes = new List<Affix> { new Affix { type = AffixType.CritialHitChance, value = 25f }, new Affix { type = AffixType.BaseDamageBoost, value = 25f } };
        crit.criticalHitChance = 30f;
        // The setup counts the critical affix once (5 + 25 = 30); afterwards the values stay 25
        // and 25 and the chance must still be 30.
        crit.UpgradeQuality(0);
        Assert.Equal(new[] { 25f, 25f }, crit.affixes.Select(a => a.value));
        AssertAffixes(crit, false);

        // With every effect taken, an upgrade still regenerates each affix and keeps its effect
        var effects = new[] { "bleed", "chill", "burn", "poison", "bleeding", "chilled", "burning", "poisoned" };
        var full = NewWeapon(0, 1);
        full.quality = 3;
        // Eight affixes use up all eight effects, so each must keep its own effect, in order.
        full.affixes = effects.Select((e, i) => new Affix { type = i < 4 ? AffixType.ApplyEffect : AffixType.DamageVsEffect, value = 10f, targetEffect = e }).ToList();
        full.UpgradeQuality(1);
        Assert.Equal(effects, full.affixes.Select(a => a.targetEffect));
    }

    [Fact]
    public void MapBlocksTheCardsAndTheCardsBlockPauseAndMap()
    {
        Play();
        // With the map open, walking to the pedestal and pressing e opens no card.
        Do("press m", "hold d", "wait 0.3", "release d", "press e");
        Assert.NotNull(Find("Map"));
        Assert.Null(Find("CardsMenu"));
        Do("press m", "wait 0.3", "press e");
        Assert.NotNull(Find("CardsMenu"));
        // While the card is open, m does not open the map, and escape closes the card without
        // pausing.
        Do("press m");
        Assert.Null(Find("Map"));
        Do("press escape");
        Assert.Null(Find("CardsMenu"));
        Assert.Null(Find("PauseMenu"));
        Assert.Equal(1f, Time.timeScale);
        Do("press escape", "press m");
        Assert.NotNull(Find("PauseMenu"));
        Assert.Null(Find("Map"));
        Do("press escape");
        Assert.Null(Find("PauseMenu"));
        Assert.Equal(1f, Time.timeScale);
        NoExceptions();
    }
}
