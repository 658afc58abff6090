/*
 * Drives the running game with scripted input through Do (mouse moves, clicks, key presses, waits)
 * and checks combat: weapon combos and the bow, health bars, damage popups, enemy effects, spawner
 * rooms, coins, passives and affixes. Hold puts a weapon of the chosen kind on the first room's
 * pedestal, has Cyrus pick it up, then overrides its damage, crit chance and affixes. Dummy spawns
 * an enemy beside Cyrus with only its EnemyHealth left on. Bar, Popup and Count read results back
 * from the scene. Every test calls Play first, and most end with NoExceptions.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using Xunit;

public class CombatTests : GameTest
{
    /// <summary>
    /// Colours passed to TakeDamage with each amount; the armour checks in
    /// EnemyDamageFollowsArmourCriticalAndLightning show that the colour changes how much armour
    /// removes.
    /// </summary>
    static readonly Color32 Orange = new Color32(219, 171, 14, 255), Red = new Color32(229, 55, 53, 255), Lightning = new Color32(73, 255, 255, 255);

    /// <summary>
    /// Looked up again on every use rather than cached.
    /// </summary>
    static Transform Cyrus => Find("Cyrus").transform;

    // Takes the first room's weapon, made of the given kind (0 scimitar, 1 sai, 2 mace, 3 dagger, 4 bow) as its pedestal does
    static WeaponDamage Hold(int kind, float damage = 10f, float crit = 0f, params Affix[] affixes)
    {
        // Any Weapon-tagged child of the pedestal is cleared first, so the pickup below can only
        // get the newly made weapon, which the activeWeapon assertion then confirms.
        var pedestal = Find("Pedestal").transform;
        foreach (Transform child in pedestal)
            if (child.CompareTag("Weapon")) Object.Destroy(child.gameObject);
        // Depth is set before Initialize runs, so Initialize sees the current depth rather than
        // the prefab's.
        var stats = Object.Instantiate(Prefabs.Weapons[kind], pedestal.position, Quaternion.identity, pedestal).GetComponent<WeaponStatsGenerator>();
        stats.depth = RoomManager.currentDepth;
        stats.Initialize();
        Cyrus.position = pedestal.position;
        // Cyrus stands on the pedestal, and the mouse near the right edge of a 1920×1080 screen
        // turns him to face right, where Dummy places enemies by default.
        Do("mouse 1900 540", "press e", "wait 0.3", "press e", "wait 0.3");
        Assert.Equal(stats.gameObject, Cyrus.GetComponent<PlayerMovement>().activeWeapon);
        // Crit chance, affixes and damage are overwritten only after the pickup, on the held
        // weapon's own components.
        stats.criticalHitChance = crit;
        stats.affixes = affixes.ToList();
        var weaponDamage = Cyrus.GetComponentInChildren<WeaponDamage>();
        weaponDamage.Damage = damage;
        return weaponDamage;
    }

    // An enemy that stands still where a swing to the right reaches it
    static EnemyHealth Dummy(int kind = 0, float x = 1f, float y = 0f)
    {
        // Placed relative to Cyrus, one unit to his right unless other offsets are given.
        var enemy = Object.Instantiate(Prefabs.Enemies[kind], Cyrus.position + new Vector3(x, y), Quaternion.identity);
        // Every script except EnemyHealth is switched off, so the enemy neither moves nor attacks
        // but can still take damage, show its bar and die.
        foreach (var script in enemy.GetComponents<MonoBehaviour>())
            script.enabled = script is EnemyHealth;
        // A short wait lets the new object run its setup before the caller hits it.
        Do("wait 0.05");
        return enemy.GetComponent<EnemyHealth>();
    }

    /// <summary>
    /// Remaining health as a fraction: a 30-health rat hit for 10 reads 20/30 ≈ 0.667.
    /// </summary>
    static float Bar(EnemyHealth enemy) => enemy.transform.Find("HealthBar/Red").localScale.x;

    // The latest damage number shown, and its colour
    static TextMeshPro LastPopup() => World.SceneObjects.Where(g => g.name == "DamagePopup (Clone)").Select(g => g.GetComponent<TextMeshPro>()).Last(t => char.IsDigit(t.text[0]));

    /// <summary>
    /// Popup reads LastPopup's text. LastPopup keeps only DamagePopup clones whose text starts with
    /// a digit and takes the last of them in World.SceneObjects order; it throws if there is none.
    /// </summary>
    static string Popup() => LastPopup().text;

    /// <summary>
    /// Counts scene objects by exact name, so clones must be named with their " (Clone)" suffix.
    /// </summary>
    static int Count(string name) => World.SceneObjects.Count(g => g.name == name);

    /// <summary>
    /// Animator states are named as the weapon type followed by the step, so "Swing" matches that
    /// type's own Swing state on layer 0.
    /// </summary>
    static bool State(WeaponDamage weapon, string state) =>
        weapon.animator.GetCurrentAnimatorStateInfo(0).IsName(weapon.weaponStatsGenerator.type + state);

    /// <summary>
    /// Each melee kind steps through its whole click combo, one state per click, and returns to
    /// Idle. The bow draws and fires an arrow along the mouse line, and the arrow's damage falls in
    /// flight. With the mouse off, the bow targets the nearest listed enemy.
    /// </summary>
    [Fact]
    public void AttackButtonSwingsEachWeaponAndTheBowShoots()
    {
        Play();
        var swings = new[] { "Draw Down Up Down", "Down Forward Forward", "Swing Swing", "Down Up DownFromUp Up" };
        for (int kind = 0; kind < swings.Length; kind++)
        {
            // Damage 1 keeps the numbers small: one hit leaves 1 - 1/30 ≈ 0.967 of a rat's bar, or
            // 1 - 1.1/30 ≈ 0.963 with the scimitar's draw bonus.
            var weapon = Hold(kind, 1f);
            var rat = Dummy();
            foreach (string swing in swings[kind].Split(' '))
            {
                Do("click");
                Assert.True(State(weapon, swing), weapon.name + " " + swing);
                // One hit (the scimitar's draw adds 10%); the knockback then takes it out of reach
                Assert.Equal(1 - (kind == 0 ? 1.1f : 1f) / 30, Bar(rat), 3);
                Do("wait 0.05");
            }
            // After a second with no clicks the combo must be back at Idle. The rat is then
            // removed, so the next weapon meets a fresh one.
            Do("wait 1");
            Assert.True(State(weapon, "Idle"));
            Object.Destroy(rat.gameObject);
        }

        var bow = Hold(4, 10f);
        // Screen point (1440, 810) lies up and to the right of centre, since Unity's screen y
        // grows upwards.
        Do("mouse 1440 810", "click");
        Assert.True(State(bow, "Draw"));
        Do("wait 0.3");
        var arrow = Find("Arrow (Clone)");
        // aim is the line from the bow to the mouse's world point, and the arrow's travel from
        // here must follow it within 0.01.
        Vector2 from = arrow.transform.position, aim = Camera.main.ScreenToWorldPoint(new Vector3(1440, 810)) - bow.transform.position;
        var arrowDamage = arrow.GetComponent<WeaponDamage>();
        float full = bow.weaponStatsGenerator.trueDamage;
        // The arrow leaves with the weapon's full trueDamage. By 0.3 s later it must have dropped
        // to between half and 65% of that.
        Assert.Equal(full, arrowDamage.Damage);
        Do("wait 0.3");
        Assert.True(Vector2.Distance(aim.normalized, ((Vector2)arrow.transform.position - from).normalized) < 0.01f);
        Assert.InRange(arrowDamage.Damage, full * 0.5f, full * 0.65f);

        // With the mouse off it aims at the nearest enemy the room lists
        PlayerPrefs.SetInt("MouseDisabled", 1);
        // rat2 at (3, -3) is about 4.2 units from Cyrus and the other rat is about 8.5, so only
        // rat2 should be hit, whichever order the list has.
        var rat2 = Dummy(0, 3f, -3f);
        bow.GetComponent<BowAnimator>().enemies = new List<GameObject> { Dummy(0, -6f, 6f).gameObject, rat2.gameObject };
        Do("wait 1", "click", "wait 0.6");
        Assert.True(Bar(rat2) < 1f);
        NoExceptions();
    }

    /// <summary>
    /// A 10-damage sai with 100% crit leaves a 30-health rat at 20/30, bleeding with one icon and
    /// knocked over half a unit right. A second later bleed has taken 5 more (15/30), with one
    /// blood effect and the white lag bar still behind the red one.
    /// </summary>
    [Fact]
    public void WeaponHitShowsPopupHealthBarKnockbackAndBleed()
    {
        Play();
        Hold(1, 10f, 100f);
        var rat = Dummy();
        float x = rat.transform.position.x;
        Do("click", "wait 0.05");
        Assert.Equal("10", Popup());
        Assert.Equal(20 / 30f, Bar(rat), 3);
        Assert.Contains("bleed", rat.enemyEffects);
        Assert.Equal(1, Count("BleedingIcon (Clone)"));
        Do("wait 0.15");
        Assert.True(rat.transform.position.x > x + 0.5f);
        Do("wait 1");
        Assert.Equal(15 / 30f, Bar(rat), 3);
        Assert.Equal(1, Count("BloodDamage (Clone)"));
        Assert.True(rat.transform.Find("HealthBar/White").localScale.x < 1f);
        NoExceptions();
    }

    /// <summary>
    /// For each enemy kind in turn, a room's spawner shuts its gates and spawns four of that kind,
    /// which must hurt Cyrus within 10 s. The spawner is destroyed once all four are killed.
    /// </summary>
    [Fact]
    public void EnemyRoomShutsSpawnsEachKindThatHurtsAndOpensWhenAllDie()
    {
        var rooms = Play();
        Hold(0);
        // Takes the first room piece that has an EnemySpawnerCollider, searching inactive children
        // too, since pieces far from the camera are left inactive.
        var spawner = rooms.GetComponent<DynamicCulling>().allRooms.Select(r => r.GetComponentInChildren<EnemySpawnerCollider>(true)).First(s => s != null);
        var room = spawner.transform.parent;
        for (int kind = 0; kind < Prefabs.Enemies.Count; kind++)
        {
            // A one-kind list means every spawn should be that kind.
            rooms.enemies = new List<GameObject> { Prefabs.Enemies[kind] };
            // The first time, the room's own spawner is triggered by walking Cyrus in. It is gone
            // after each clear, so each later kind gets a fresh spawner prefab placed at the room
            // with Cyrus already there.
            if (kind == 0) Cyrus.position = room.position;
            else spawner = Object.Instantiate(Prefabs.EnemySpawners[0], room.position, Quaternion.identity, room).GetComponent<EnemySpawnerCollider>();
            // Full health and no evade, so the first hit that lands shows as health below 100.
            PlayerHealth.health = 100f;
            PlayerHealth.evadeChance = 0f;
            Do("wait 1.1");
            Assert.True(spawner.transform.Find("Gates").gameObject.activeSelf);
            Assert.Equal(4, spawner.aliveEnemies.Count(e => e != null && e.name == Prefabs.Enemies[kind].name + " (Clone)"));
            // Polls in quarter seconds, up to 40 steps (10 s), until Cyrus is hurt.
            for (int i = 0; i < 40 && PlayerHealth.health == 100f; i++) Do("wait 0.25");
            Assert.True(PlayerHealth.health < 100f, Prefabs.Enemies[kind].name);

            // Kills through a ToList copy with 1e5 damage, far above any health. The destroyed
            // spawner then compares equal to null, as destroyed Unity objects do.
            foreach (var enemy in spawner.aliveEnemies.Where(e => e != null).ToList())
                enemy.GetComponent<EnemyHealth>().TakeDamage(1e5f, Orange);
            Do("wait 0.1");
            Assert.True(spawner == null);
        }

        // A rat or mummy in reach starts one attack, which then plays on from its start
        foreach (var (kind, dy) in new[] { (0, 0f), (1, -1f) })
        {
            // Placed half a unit right, and a unit lower for the mummy, so Cyrus is in reach.
            // Frames are stepped until the Attack state starts, capped at 30; 0.1 s later
            // normalizedTime must be between 0.19 and 0.25.
            var animator = Object.Instantiate(Prefabs.Enemies[kind], Cyrus.position + new Vector3(0.5f, dy), Quaternion.identity).GetComponent<Animator>();
            for (int i = 0; i < 30 && !animator.GetCurrentAnimatorStateInfo(0).IsName(Prefabs.Enemies[kind].name + "Attack"); i++) Host.Wait(Host.FrameTime);
            Host.Wait(0.1f);
            Assert.InRange(animator.GetCurrentAnimatorStateInfo(0).normalizedTime, 0.19f, 0.25f);
            Object.Destroy(animator.gameObject);
        }
        NoExceptions();
    }

    /// <summary>
    /// A 100-damage mace kills a rat at once and it drops one coin. The coin is gone 2 s later, and
    /// about 20 coins are counted and shown in the Coins text, rounded to a whole number.
    /// </summary>
    [Fact]
    public void DeadEnemyDropsCoinsThatFlyToCyrusAndCount()
    {
        Play();
        Hold(2, 100f);
        Dummy();
        Do("click", "wait 0.1");
        Assert.Equal(1, Count("Coin (Clone)"));
        Do("wait 2");
        Assert.Equal(0, Count("Coin (Clone)"));
        Assert.InRange(CoinManager.coins, 19f, 21f);
        Assert.Equal(CoinManager.coins.ToString("F0"), Text("GameCamera/Canvas/Coins"));
        NoExceptions();
    }

    /// <summary>
    /// Over the hits below, a 60-health mummy loses 8 + 10 + 9 + 4 + 3 + 4 = 38, leaving 22/60.
    /// </summary>
    [Fact]
    public void EnemyDamageFollowsArmourCriticalAndLightning()
    {
        Play();
        Hold(0);
        var mummy = Dummy(1);
        string Hit(float damage, Color32 color)
        {
            mummy.TakeDamage(damage, color);
            return Popup();
        }
        // With default armour, an Orange 10 shows 8 and a Red 10 shows 10. At armor 60 the same
        // hits show 4 and 9, Lightning shows 3 and the last colour shows 4.
        Assert.Equal("8", Hit(10f, Orange));
        Assert.Equal("10", Hit(10f, Red));
        mummy.armor = 60f;
        Assert.Equal("9", Hit(10f, Red));
        Assert.Equal("4", Hit(10f, Orange));
        Assert.Equal("3", Hit(10f, Lightning));
        Assert.Equal("4", Hit(10f, new Color32(255, 29, 88, 255)));
        Assert.Equal(22 / 60f, Bar(mummy), 3);

        // Chain lightning: a bolt to each of the nearest enemies, up to the count
        var at = mummy.transform.position - Cyrus.position;
        // The rats are 1.5, 2.5 and 3.5 units from the mummy. With a count of 2, only the two
        // nearest are struck and drop to 75%, the farthest stays full, and two LightningHit
        // effects appear.
        var rats = new[] { Dummy(0, at.x + 1.5f, at.y), Dummy(0, at.x, at.y + 2.5f), Dummy(0, at.x, at.y - 3.5f) };
        mummy.ChainLightning(10f, 2);
        Do("wait 0.4");
        Assert.Equal(new[] { 75, 75, 100 }, rats.Select(r => Mathf.RoundToInt(Bar(r) * 100)));
        Assert.Equal(2, Count("LightningHit (Clone)"));
        NoExceptions();
    }

    /// <summary>
    /// A rat 8 units off keeps its AI on, so moveSpeed can be read. It gets all four effects, and
    /// chill cuts its speed from 3.5 to 3.5 × 0.6 = 2.1.
    /// </summary>
    [Fact]
    public void EffectsTickEachSecondForTheirTimeAndRefresh()
    {
        Play();
        Hold(0, 5f);
        var rat = Object.Instantiate(Prefabs.Enemies[0], Cyrus.position + new Vector3(8, 0), Quaternion.identity).GetComponent<EnemyHealth>();
        var ai = rat.GetComponent<RatAI>();
        Do("wait 0.05");
        rat.ApplyEffects(new List<string> { "bleed", "burn", "poison", "chill" });
        Do("wait 0.5");
        Assert.Equal(4, rat.transform.Find("IconHolder").childCount);
        Assert.True(rat.isChilled);
        Assert.Equal(3.5f * 0.6f, ai.moveSpeed, 3);
        Do("wait 1");
        // 1.5 s after the effects are applied, 4.5 of the rat's 30 health is gone.
        Assert.Equal(1 - 4.5f / 30, Bar(rat), 3);
        // Reapplying burn and chill refreshes them. After 1.7 s bleed and poison have ended but
        // these two remain. They last another 2 s and are gone 1.5 s after that, with 16.5 health
        // lost in all and speed back to 3.5.
        rat.ApplyEffects(new List<string> { "burn", "chill" });
        Do("wait 1.7");
        Assert.Equal(new[] { "burn", "chill" }, rat.enemyEffects.OrderBy(e => e));
        Assert.Equal(1 - 12.5f / 30, Bar(rat), 3);
        Assert.Equal(1, Count("ChillParticles (Clone)"));
        Do("wait 2");
        Assert.Equal(new[] { "burn", "chill" }, rat.enemyEffects.OrderBy(e => e));
        Do("wait 1.5");
        Assert.Empty(rat.enemyEffects);
        Assert.Equal(0, rat.transform.Find("IconHolder").childCount);
        Assert.Equal(1 - 16.5f / 30, Bar(rat), 3);
        Assert.False(rat.isChilled);
        Assert.Equal(0, Count("ChillParticles (Clone)"));
        Assert.Equal(3.5f, ai.moveSpeed);
        NoExceptions();
    }

    /// <summary>
    /// At depth 11 a rat has 30 × 1.22^10 ≈ 219 health, so a hit of 10 leaves 1 - 10/219 ≈ 0.954.
    /// The kill is counted once, and the OnKillSpeedBoost affix lifts moveSpeed to 13.95, back to 9
    /// within 2.1 s.
    /// </summary>
    [Fact]
    public void DeathDropsCoinsByDepthSpreadsBurnCountsAndBoosts()
    {
        Play();
        // Initialize is called on the returned WeaponDamage once Hold has set the affix list. The
        // depth is raised only after Hold.
        Hold(0, 10f, 0f, new Affix { type = AffixType.OnKillSpeedBoost }).Initialize();
        RoomManager.currentDepth = 11;
        var rat = Dummy(0, 6f);
        var neighbour = Dummy(0, 7f);
        // The private coin count is set to 250 by reflection.
        typeof(EnemyHealth).GetField("coinDropCount", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(rat, 250f);
        rat.TakeDamage(10f, Orange);
        Assert.Equal(1 - 10 / (30 * Mathf.Pow(1.22f, 10)), Bar(rat), 3);
        // Burn is applied before the kill so that it can spread to the neighbour one unit away.
        rat.ApplyEffects(new List<string> { "burn" });
        rat.TakeDamage(1e5f, Orange);
        Assert.Equal(1, RoomManager.enemiesKilled);
        Assert.Equal(13.95f, PlayerMovement.moveSpeed);
        Do("wait 0.6");
        Assert.True(rat == null);
        Assert.Contains("burn", neighbour.enemyEffects);
        // Coin total = round(250 × 1.07^10) = round(491.8) = 492, and each = Lerp(100, 700, 10/29)
        // ≈ 306.9. So one coin holds about 306.9 and the other the remaining 185.1, each within
        // 5%.
        float total = Mathf.RoundToInt(250 * Mathf.Pow(1.07f, 10)), each = Mathf.Lerp(100, 700, 10 / 29f);
        var values = World.SceneObjects.Where(g => g.name == "Coin (Clone)")
            .Select(g => (float)typeof(Coin).GetField("value", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(g.GetComponent<Coin>())).OrderBy(v => v).ToArray();
        Assert.Equal(2, values.Length);
        Assert.InRange(values[0], (total - each) * 0.95f, (total - each) * 1.05f);
        Assert.InRange(values[1], each * 0.95f, each * 1.05f);
        Do("wait 1.5");
        Assert.Equal(9f, PlayerMovement.moveSpeed);

        // Held against a wall for 5 s in a row
        var wall = World.SceneObjects.First(g => g.layer == LayerMask.NameToLayer("Walls") && g.GetComponent<BoxCollider2D>() is { isTrigger: false }).transform;
        // The enemy is held inside a solid wall (a non-trigger BoxCollider2D on the Walls layer)
        // for 4 s, moved out for 0.1 s to break the run, then put back. It is still alive after
        // 4.5 s, gone by 5.1 s, and counted as the second kill.
        var stuck = Dummy();
        stuck.transform.position = wall.position;
        Do("wait 4");
        stuck.transform.position = Cyrus.position + Vector3.right;
        Do("wait 0.1");
        stuck.transform.position = wall.position;
        Do("wait 4.5");
        Assert.True(stuck != null);
        Do("wait 0.6");
        Assert.True(stuck == null);
        Assert.Equal(2, RoomManager.enemiesKilled);
        NoExceptions();
    }

    [Fact]
    public void WeaponPassivesChangeTheirHits()
    {
        Play();
        // Spawns a fresh dummy to the right, optionally with an effect already on it, clicks once
        // and returns the popup.
        string Hit(string effect = null)
        {
            var rat = Dummy();
            if (effect != null) rat.ApplyEffects(new List<string> { effect });
            Do("click", "wait 0.1");
            return Popup();
        }
        // Scimitar: the first hit after drawing is 22 (+10%), and 0.12 s later the next hit is a
        // plain 20.
        Hold(0, 20f);
        Assert.Equal("22", Hit());
        Do("wait 0.12");
        Assert.Equal("20", Hit());

        // Mace: a plain 20, then 24 against a chilled rat.
        Hold(2, 20f);
        Assert.Equal("20", Hit());
        Do("wait 1");
        Assert.Equal("24", Hit("chill"));

        // Dagger: 22 at moveSpeed 13.95, and 26 on the hit right after a dash, which reaches a rat
        // 4 units off.
        Hold(3, 20f);
        PlayerMovement.moveSpeed = 13.95f;
        Do("wait 0.05");
        Assert.Equal("22", Hit());
        Do("wait 1");
        PlayerMovement.moveSpeed = 9f;
        Dummy(0, 4f);
        Do("press space", "click", "wait 0.1");
        Assert.Equal("26", Popup());
        Do("wait 0.5");

        // Sai: a crit causes bleed; with crit chance set to 0, the new rat is left with no
        // effects.
        var sai = Hold(1, 20f, 100f);
        var rat = Dummy();
        Do("click", "wait 0.1");
        Assert.Contains("bleed", rat.enemyEffects);
        Do("wait 1");
        sai.weaponStatsGenerator.criticalHitChance = 0f;
        rat = Dummy();
        Do("click", "wait 0.1");
        Assert.Empty(rat.enemyEffects);
        NoExceptions();
    }

    [Fact]
    public void AffixesActOnHit()
    {
        Play();
        // The below-half boost turns 20 into 25 at health 50 and life steal adds 0.3. The 100%
        // poison affix poisons the rat, with a cloud that reaches the neighbour at (1, -1.4).
        var weapon = Hold(1, 20f, 0f, new Affix { type = AffixType.BelowHalfHealthBoost, value = 25f },
            new Affix { type = AffixType.LifeSteal, value = 0.3f }, new Affix { type = AffixType.ApplyEffect, value = 100f, targetEffect = "poison" });
        PlayerHealth.health = 50f;
        var rat = Dummy();
        var neighbour = Dummy(0, 1f, -1.4f);
        Do("click", "wait 0.1");
        Assert.Equal("25", Popup());
        Assert.Equal(50.3f, PlayerHealth.health, 3);
        Assert.Contains("poison", rat.enemyEffects);
        Assert.Equal(1, Count("PoisonCloud (Clone)"));
        Assert.Contains("poison", neighbour.enemyEffects);
        Do("wait 1");
        // At 99.9 health the boost is off (popup 20), and life steal stops at the 100 cap rather
        // than 100.2.
        PlayerHealth.health = 99.9f;
        Dummy();
        Do("click", "wait 0.1");
        Assert.Equal("20", Popup());
        Assert.Equal(100f, PlayerHealth.health);

        // Empowered: the next hit zooms in and strikes again at three times the damage
        Do("wait 1");
        weapon.weaponStatsGenerator.affixes = new List<Affix> { new Affix { type = AffixType.EmpowerAttack, value = 100f } };
        Dummy();
        Do("click", "wait 0.1");
        Assert.Equal(Orange, (Color32)LastPopup().color);
        Do("wait 0.9");
        Assert.True(weapon.empowered);
        Assert.Equal(1, Count("EmpowerIcon (Clone)"));
        var mummy = Dummy(1, 3.5f);
        Dummy();
        Do("click", "wait 0.2");
        Assert.Equal(Red, (Color32)LastPopup().color);
        Assert.Equal(0f, Time.timeScale);
        Assert.True(Camera.main.orthographicSize < 6.5f);
        Do("wait 1");
        Assert.Equal(0, Count("EmpowerIcon (Clone)"));
        Assert.Equal(12 / 60f, Bar(mummy), 3);
        Do("wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(6.5f, Camera.main.orthographicSize);
        NoExceptions();
    }

    [Fact]
    public void DamageVsEffectAffixRaisesHitsOnAffectedEnemies()
    {
        Play();
        // A 25% DamageVsEffect affix is expected to raise the sai's 20 to 25 against a rat
        // carrying bleed.
        Hold(1, 20f, 0f, new Affix { type = AffixType.DamageVsEffect, value = 25f, targetEffect = "bleeding" });
        Dummy().ApplyEffects(new List<string> { "bleed" });
        Do("click", "wait 0.1");
        Assert.Equal("25", Popup());
    }

    [Fact]
    public void EvadeChanceDecidesWhetherCyrusIsHurt()
    {
        // evadeChance works as a percentage. At 100, the 10-point hit is dodged and shows an
        // EvadePopup; at 0, it takes health to 90.
        Play();
        var cyrus = Cyrus.GetComponent<PlayerHealth>();
        PlayerHealth.evadeChance = 100f;
        cyrus.TakeDamage(10f);
        Assert.Equal(100f, PlayerHealth.health);
        Assert.Equal(1, Count("EvadePopup (Clone)"));
        PlayerHealth.evadeChance = 0f;
        cyrus.TakeDamage(10f);
        Assert.Equal(90f, PlayerHealth.health);
    }
}
