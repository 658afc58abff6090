/*
 * Builds the weapon prefabs and the effects they spawn. An arrow prefab comes first, then one
 * weapon prefab per row of a table whose row index is cast to WeaponStatsGenerator.DamageType, so
 * the rows must stay in that enum's order. Each weapon gets an animator controller from
 * WeaponController, whose timed events switch damage, turning and the return to idle. Arrow and
 * LightningHit are assigned before the builders that read them, the bow's and LightningBolt's.
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public static partial class Prefabs
{
    static void BuildWeapons()
    {
        // These three clips are made once and shared by the arrow and every weapon prefab.
        AudioClip hit = Build.Clip("Hit", 0.2f), crit = Build.Clip("Crit", 0.3f), swing = Build.Clip("Swing", 0.3f);

        // The bow's arrow: its own damage, always attacking; a wall destroys it
        Arrow = Build.Prefab(() =>
        {
            var arrow = Build.Obj("Arrow");
            Build.Box(arrow, 0.5f, 0.5f, true);
            Build.Body(arrow, RigidbodyType2D.Kinematic);
            Build.Add<WeaponAnimationManager>(arrow, ("isAttacking", true));
            Build.Add<Arrow>(arrow, ("weaponDamage", Build.Add<WeaponDamage>(arrow, ("hit", hit), ("crit", crit))), ("speed", 20f));
            return arrow;
        });

        // In DamageType order: IWeapon script, base damage, attack frames, swings, whether the last swing chains on
        var kinds = new (Type script, float damage, float frames, string[] swings, bool combo)[]
        {
            (typeof(Scimitar), 10f, 30f, new[] { "Draw", "Down", "Up" }, true),
            (typeof(SaiAnimator), 7f, 24f, new[] { "Down", "Forward" }, false),
            (typeof(MaceAnimator), 18f, 48f, new[] { "Swing" }, false),
            (typeof(DaggerAnimator), 5f, 18f, new[] { "Down", "Up", "DownFromUp" }, true),
            (typeof(BowAnimator), 12f, 36f, new[] { "Draw" }, false)
        };
        for (int i = 0; i < kinds.Length; i++)
        {
            var (script, damage, frames, swings, combo) = kinds[i];
            var type = (WeaponStatsGenerator.DamageType)i;
            // The enum member's name is used for the root object, the controller, its state names
            // and the card.
            string name = type.ToString();
            // frames counts at 60 per second: the scimitar's 30 frames give a 0.5 s swing, the
            // mace's 48 give 0.8 s. The controller is made outside the prefab builder, so all
            // instances of one weapon share it.
            var controller = WeaponController(name, frames / 60f, swings, combo);
            Weapons.Add(Build.Prefab(() =>
            {
                var root = Build.Obj(name, tag: "Weapon");
                Build.Box(root, 1f, 1f, true);
                var sprite = Build.Obj("Sprite", root);
                Build.Sprite(sprite);

                // The held part, off until picked up
                var held = Build.Obj("Held", root, 0.6f, 0f, false);
                var animator = Build.Animator(held, controller);
                // The script is known here only as a Type, so it is added by Type and its animator
                // field is set by name.
                var weapon = (MonoBehaviour)held.AddComponent(script);
                World.Set(weapon, "animator", animator);
                var weaponDamage = Build.Add<WeaponDamage>(held, ("animator", animator), ("hit", hit), ("crit", crit));
                var stats = Build.Add<WeaponStatsGenerator>(root, ("type", type), ("weaponDamage", weaponDamage), ("baseDamage", damage), ("attackFrames", frames));
                // Set after the stats exist: the stats take weaponDamage first, so this closes the
                // loop between the two.
                weaponDamage.weaponStatsGenerator = stats;
                Build.Add<WeaponAnimationManager>(held, ("IWeaponReference", weapon), ("swing", swing), ("minPitch", 0.9f), ("maxPitch", 1.1f));
                if (weapon is BowAnimator bow)
                {
                    // The bow hits with its arrows, the others with a box
                    World.Set(bow, "arrow", Arrow);
                    World.Set(bow, "weaponStatsGenerator", stats);
                    // The bow's enemies start as an empty list rather than null.
                    bow.enemies = new List<GameObject>();
                }
                else
                {
                    Build.Box(held, 1.2f, 1f, true);
                }

                Build.Add<SwitchWeaponManager>(root, ("weaponStatsGenerator", stats), ("weapon", held), ("sprite", sprite));
                // The card sprite is a new RectTransform object named after the weapon plus
                // "Card".
                Build.Add<CardName>(root, ("cardName", name), ("cardSprite", new GameObject(name + "Card", typeof(RectTransform))));
                return root;
            }));
        }

        // Effects that PlayerHealth and the weapons spawn
        EmpoweredAttack = Build.Prefab(() =>
        {
            var attack = Build.Obj("EmpoweredAttack");
            Build.Animator(attack, Build.Controller("EmpoweredAttack", ("EmpoweredAttack", 0.5f, false, null)));
            Build.Box(attack, 3f, 2f, true);
            Build.Body(attack, RigidbodyType2D.Kinematic);
            attack.AddComponent<EmpoweredAttackAnimation>();
            return attack;
        });
        EmpowerIcon = Build.Prefab(() =>
        {
            var icon = Build.Obj("EmpowerIcon", tag: "Empowered");
            Build.Sprite(icon);
            return icon;
        });
        LightningHit = Build.Prefab(() =>
        {
            var lightningHit = Build.Obj("LightningHit");
            lightningHit.AddComponent<LightningHit>();
            var light = Build.Obj("Light", lightningHit);
            light.AddComponent<Light2D>();
            Build.Add<LightFade>(light, ("duration", 0.5f));
            return lightningHit;
        });
        LightningBolt = Build.Prefab(() =>
        {
            var bolt = Build.Obj("LightningBolt");
            Build.Circle(bolt, 0.3f, true);
            Build.Add<LightningBoltAnimation>(bolt, ("rb", Build.Body(bolt, RigidbodyType2D.Kinematic)), ("lightningHit", LightningHit), ("speed", 15f), ("lifetime", 2f));
            return bolt;
        });
        EvadePopup = Build.Prefab(() =>
        {
            var popup = Build.Obj("EvadePopup");
            popup.AddComponent<TextMeshPro>().text = "Evade";
            Build.Add<EvadePopup>(popup, ("cyrus", Build.Sprite(Build.Obj("CyrusImage", popup))));
            return popup;
        });
    }

    // Idle first, looping; each swing goes back to idle. A chaining swing can't be cut in its first 20% nor in its
    // last 10%; a last swing blocks attacks and turning to its end. The hit ends at 60%.
    static RuntimeAnimatorController WeaponController(string name, float length, string[] swings, bool combo)
    {
        var controller = new RuntimeAnimatorController(name);
        string idle = name + "Idle";
        // Turning back on also when a weapon was dropped mid-swing
        controller.AddState(idle, 1f, true).Event(0f, "EnableRotate");
        for (int i = 0; i < swings.Length; i++)
        {
            // Every swing runs length seconds, then goes to idle; damage stops at 60%, e.g. 0.3 s
            // into the scimitar's 0.5 s swing.
            var state = controller.AddState(name + swings[i], length, false, idle).Event(0.6f * length, "DisableDamage").Event(length, "DisableTransitionToIdle");
            // A swing chains when combo is set or it is not the last: the scimitar's three swings
            // all chain, the sai's Down chains but Forward does not, and the mace's single swing
            // never does. For a 0.5 s swing the chaining events fall at 0, 0.1 and 0.45 s.
            if (combo || i < swings.Length - 1)
                state.Event(0f, "StartingSwingAnimation").Event(0.2f * length, "StartingSwingAnimation").Event(0.9f * length, "EnableTransitionToIdle");
            else
                state.Event(0f, "EnableTransitionToIdle").Event(0f, "DisableRotate").Event(length, "EnableRotate");
        }
        return controller;
    }
}
