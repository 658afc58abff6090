/*
 * Builds the enemy prefabs and what they spawn: the damage popup, the coin, the four status icons,
 * the death and effect objects, six enemy types and the enemy spawner. BuildEnemies fills the
 * shared Prefabs fields in order, so the icons, effects, popup and coin are already assigned when
 * EnemyBase wires them into each enemy's EnemyHealth, and FrozenIcon is set before the bat reads
 * it. Every enemy starts from EnemyBase. EnemyMelee adds a walk and attack controller whose events
 * switch a hitbox, while the goblin, skeleton, sludge and vampire are assembled one by one around
 * their own AI and damage scripts.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public static partial class Prefabs
{
    /// <summary>
    /// Assignment order matters here: each static field below has to be set before any builder that
    /// reads it.
    /// </summary>
    static void BuildEnemies()
    {
        // What EnemyHealth spawns
        DamagePopup = Build.Prefab(() =>
        {
            var popup = Build.Obj("DamagePopup");
            // The popup's text is a TextMeshPro added to the popup object itself.
            Build.Add<DamagePopup>(popup, ("damageText", popup.AddComponent<TextMeshPro>()));
            Build.Obj("Light", popup).AddComponent<Light2D>();
            return popup;
        });
        Coin = Build.Prefab(() =>
        {
            var coin = Build.Obj("Coin");
            Build.Body(coin, RigidbodyType2D.Kinematic);
            // A kinematic body is not moved by gravity or forces, so the Coin script's speed and
            // peak height govern its motion.
            Build.Add<Coin>(coin, ("speed", 8f), ("peakHeight", 0.5f), ("coin", Build.Clip("Coin", 0.2f)));
            return coin;
        });
        BleedingIcon = EnemyIcon("BleedingIcon");
        BurningIcon = EnemyIcon("BurningIcon");
        FrozenIcon = EnemyIcon("FrozenIcon");
        PoisonedIcon = EnemyIcon("PoisonedIcon");
        // Trigger circles with radii 1.5 and 1, so they overlap whatever they cover.
        FireDeath = Build.Prefab(() => EnemyTrigger("FireDeath", 1.5f).AddComponent<FireExplosion>().gameObject);
        PoisonCloud = Build.Prefab(() => EnemyTrigger("PoisonCloud", 1f).AddComponent<PoisonCloud>().gameObject);
        BloodDamage = Build.Prefab(() => Build.Obj("BloodDamage").AddComponent<BloodDamage>().gameObject);
        ChillParticles = Build.Prefab(() => Build.Obj("ChillParticles"));

        // Rat and mummy walk up to Cyrus and strike; the mummy eases into its speed
        Enemies.Add(EnemyMelee<RatAI, RatDamage>("Rat", "ratAI", 30f, 0f, 20f, 3.5f, 0f));
        Enemies.Add(EnemyMelee<MummyAI, MummyAttackDamage>("Mummy", "mummyAI", 60f, 20f, 35f, 2f, 1f));
        // Index 1 is the mummy, because Ensure clears the list and the rat is added first. Inertia
        // is not among EnemyMelee's generic fields, so it is set on the built prefab afterward.
        Enemies[1].GetComponent<MummyAI>().inertia = 0.01f;

        // The goblin throws its spear at Cyrus from up to 6 away, then fetches it
        var goblinController = Build.Controller("Goblin", ("GoblinWalk", 0.5f, true, null), ("GoblinIdleAttack", 0.5f, true, null));
        Enemies.Add(Build.Prefab(() =>
        {
            // 40 health, 10 armor, 30 coins and the default knockback of 10.
            var (goblin, health, bar) = EnemyBase("Goblin", 40f, 10f, 30f);
            var holder = Build.Obj("SpearHolder", goblin, 0.4f);
            // The spear and its holder start at the same local x of 0.4.
            var spear = Build.Obj("Spear", goblin, 0.4f);
            Build.Box(spear, 0.3f, 1.2f, true);
            var ai = Build.Add<GoblinAI>(goblin, ("healthBar", bar), ("animator", Build.Animator(goblin, goblinController)), ("enemyHealth", health),
                ("spear", spear), ("spearHolder", holder), ("warningSign", EnemyWarning(goblin)), ("moveSpeed", 2.5f));
            // The damage script lives on the spear's trigger box and points back at the goblin's
            // AI.
            Build.Add<GoblinDamage>(spear, ("goblinAI", ai), ("damage", 10f));
            return goblin;
        }));

        // The skeleton lunges at Cyrus from 4 away; its hitbox hurts once the attack animation begins
        var skeletonController = Build.Controller("Skeleton", ("SkeletonWalk", 0.5f, true, null), ("SkeletonIdle", 0.5f, true, null), ("SkeletonAttackAnimation", 0.5f, false, null));
        // states[2] is SkeletonAttackAnimation, the third state passed; it fires DamageEnabled at
        // 0.05.
        skeletonController.states[2].Event(0.05f, "DamageEnabled");
        Enemies.Add(Build.Prefab(() =>
        {
            // The fifth value raises the skeleton's knockback to 20, up from the default of 10.
            var (skeleton, health, bar) = EnemyBase("Skeleton", 45f, 10f, 40f, 20f);
            Build.Animator(skeleton, skeletonController);
            var ai = Build.Add<SkeletonAI>(skeleton, ("enemyHealth", health), ("healthBar", bar), ("warningSign", EnemyWarning(skeleton)),
                ("shadow", Build.Obj("Shadow", skeleton, 0, -1f).transform), ("moveSpeed", 2.5f), ("spacingDistance", 4f), ("lungeDuration", 0.5f),
                ("lungeHeight", 1f), ("lungeDistance", 4f), ("lungeCooldown", 1.5f), ("preLungeDelay", 0.5f));
            // The skeleton's hitbox sits at y 0, centred on its root.
            Build.Add<SkeletonDamage>(EnemyHitbox(skeleton, 0f), ("damage", 10f), ("skeletonAI", ai));
            return skeleton;
        }));

        // The sludge creeps after Cyrus and spits at him every few seconds
        var spit = Build.Prefab(() =>
        {
            var drop = EnemyTrigger("SludgeSpit", 0.25f);
            // The spit carries its own nested SpitLine prefab along with its damage and speed.
            Build.Add<SludgeSpitDamage>(drop, ("linePrefab", Build.Prefab(() => Build.Obj("SpitLine"))), ("damage", 10f), ("spitSpeed", 6f));
            return drop;
        });
        var sludgeController = Build.Controller("Sludge", ("SlimeWalking", 0.5f, true, null), ("SlimeSpit", 0.6f, false, null));
        // states[1] is SlimeSpit; SpitBoolean fires at 0.3 on that non-looping state.
        sludgeController.states[1].Event(0.3f, "SpitBoolean");
        Enemies.Add(Build.Prefab(() =>
        {
            // The sludge has no armor.
            var (sludge, health, bar) = EnemyBase("Sludge", 50f, 0f, 30f);
            Build.Add<SludgeAI>(sludge, ("enemyHealth", health), ("healthBar", bar), ("warningSign", EnemyWarning(sludge)), ("spit", spit),
                ("animator", Build.Animator(sludge, sludgeController)), ("moveSpeed", 1.5f));
            return sludge;
        }));

        // The vampire roams its room and hides in a bat that swoops at where Cyrus stood
        var bat = Build.Prefab(() =>
        {
            var root = EnemyTrigger("Bat", 0.4f);
            // The hitbox is the circle collider that EnemyTrigger just added to the same root.
            var damage = Build.Add<BatDamage>(root, ("damage", 10f), ("hitbox", root.GetComponent<CircleCollider2D>()));
            // chillIcon reuses FrozenIcon, which is why that field had to be assigned earlier in
            // this method.
            Build.Add<BatAI>(root, ("warning", Build.Prefab(() => Build.Obj("BatWarning"))), ("batDamage", damage), ("spriteRenderer", Build.Sprite(root)),
                ("chillIcon", FrozenIcon), ("moveSpeed", 8f));
            return root;
        });
        Enemies.Add(Build.Prefab(() =>
        {
            // The vampire passes knockback 10 explicitly so it can reach the tag parameter,
            // "Vampires".
            var (vampire, health, bar) = EnemyBase("Vampire", 60f, 10f, 60f, 10f, "Vampires");
            // The sprite renderer and box collider are the ones EnemyBase already put on the root.
            Build.Add<VampireAI>(vampire, ("bat", bat), ("spriteRenderer", vampire.GetComponent<SpriteRenderer>()), ("healthBar", bar),
                ("boxCollider2D", vampire.GetComponent<BoxCollider2D>()), ("warningSign", EnemyWarning(vampire)), ("enemyHealth", health));
            return vampire;
        }));

        // The enemy spawner: Cyrus walking in shuts the gates and two groups of two spawn, in columns or in rows
        var spawnParticle = Build.Prefab(() => Build.Obj("EnemySpawnParticle"));
        EnemySpawners.Add(Build.Prefab(() =>
        {
            var spawner = Build.Obj("EnemySpawner");
            var gates = Build.Obj("Gates", spawner, active: false);
            // Each gate is 3 long at offset 0 on its edge, the same spot and size as the door gaps
            // RoomPiece leaves.
            for (int d = 0; d < 4; d++)
                RoomEdgeBox("Gate", gates, d, 0, 3f, false, "Wall", "Walls");
            // Spawn positions by index: 0 at (-6, 3), 1 at (-6, -3), 2 at (6, 3) and 3 at (6, -3).
            var points = Enumerable.Range(0, 4).Select(i => Build.Obj("SpawnPosition", spawner, i < 2 ? -6f : 6f, i % 2 == 0 ? 3f : -3f)).ToArray();
            Group Pair(int a, int b) => new Group { spawnPositions = new List<GameObject> { points[a], points[b] } };
            // The vertical groups are the left column (0 and 1) and the right column (2 and 3).
            // The horizontal groups are the top row (0 and 2) and the bottom row (1 and 3).
            Build.Add<EnemySpawnerCollider>(spawner, ("verticalGroup", new List<Group> { Pair(0, 1), Pair(2, 3) }),
                ("horizontalGroup", new List<Group> { Pair(0, 2), Pair(1, 3) }), ("boxCollider2D", Build.Box(spawner, 21f, 11f, true)),
                ("gates", gates), ("enemySpawnParticle", spawnParticle));
            return spawner;
        }));
    }

    // An enemy's root on layer Enemy: body, box, sprite and EnemyHealth with its health bar, icons and effects
    static (GameObject root, EnemyHealth health, GameObject bar) EnemyBase(string name, float maxHealth, float armor, float coins, float knockback = 10f, string tag = null)
    {
        // Enemy is registered as layer 6 in Host.Start; the tag is left unset unless one is
        // passed.
        var root = Build.Obj(name, tag: tag, layer: "Enemy");
        // The body is Dynamic, since that is Body's default.
        Build.Body(root);
        Build.Box(root, 0.8f, 1f);
        Build.Sprite(root);
        var bar = Build.Obj("HealthBar", root, 0, 0.8f);
        // enemyType is the prefab's name, such as "Rat". The icon and effect prefabs are read from
        // the Prefabs fields at this point.
        var health = Build.Add<EnemyHealth>(root, ("enemyType", name), ("maxHealth", maxHealth), ("armor", armor), ("knockbackForce", knockback),
            ("coinDropCount", coins), ("healthBarRed", Build.Obj("Red", bar)), ("healthBarWhite", Build.Obj("White", bar)),
            ("iconHolder", Build.Obj("IconHolder", root, 0, 1f).transform), ("bleedingIcon", BleedingIcon), ("burningIcon", BurningIcon),
            ("frozenIcon", FrozenIcon), ("poisonedIcon", PoisonedIcon), ("fireDeath", FireDeath), ("poisonCloud", PoisonCloud),
            ("bloodDamage", BloodDamage), ("chillParticles", ChillParticles), ("damagePopup", DamagePopup), ("coin", Coin));
        return (root, health, bar);
    }

    // Walk, then an attack whose events switch the hitbox; the hitbox sits y above the root
    static GameObject EnemyMelee<TAI, TDamage>(string name, string aiField, float maxHealth, float armor, float coins, float speed, float y)
        where TAI : MonoBehaviour where TDamage : MonoBehaviour
    {
        // The attack state does not loop, and its next state is the walk, so each attack returns
        // to walking.
        var controller = Build.Controller(name, (name + "Walk", 0.5f, true, null), (name + "Attack", 0.5f, false, name + "Walk"));
        // Event returns the state, so the calls chain: EnableHitbox at 0.2, then DisableHitbox at
        // 0.4.
        controller.states[1].Event(0.2f, "EnableHitbox").Event(0.4f, "DisableHitbox");
        return Build.Prefab(() =>
        {
            var (root, health, bar) = EnemyBase(name, maxHealth, armor, coins);
            // The AI type differs per enemy, so the field holding it on the damage script is
            // passed in by name, for example "ratAI".
            var ai = Build.Add<TAI>(root, ("healthBar", bar), ("animator", Build.Animator(root, controller)), ("enemyHealth", health),
                ("moveSpeed", speed), ("attackCooldownTime", 1.5f));
            // y is 0 for the rat and 1 for the mummy.
            Build.Add<TDamage>(EnemyHitbox(root, y), (aiField, ai), ("damage", 10f));
            return root;
        });
    }

    static GameObject EnemyHitbox(GameObject root, float y)
    {
        var hitbox = Build.Obj("Hitbox", root, 0, y);
        // The hitbox is a 2 by 2 trigger.
        Build.Box(hitbox, 2f, 2f, true);
        return hitbox;
    }

    /// <summary>
    /// The warning sign starts inactive, 1.3 above the enemy.
    /// </summary>
    static GameObject EnemyWarning(GameObject root) => Build.Obj("WarningSign", root, 0, 1.3f, false);

    // A kinematic trigger circle, so it meets what it overlaps
    static GameObject EnemyTrigger(string name, float radius)
    {
        var go = Build.Obj(name);
        Build.Circle(go, radius, true);
        Build.Body(go, RigidbodyType2D.Kinematic);
        return go;
    }

    /// <summary>
    /// Icons are shrunk to a quarter size in x and y.
    /// </summary>
    static GameObject EnemyIcon(string name) => Build.Prefab(() =>
    {
        var icon = Build.Obj(name);
        Build.Sprite(icon);
        icon.transform.localScale = new Vector3(0.25f, 0.25f, 1f);
        return icon;
    });
}
