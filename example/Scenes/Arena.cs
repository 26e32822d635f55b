/*
 * Builds the arena scene: a 200 by 200 ground, a shared SFX object with melee swing sounds, and
 * three enemy setups (orc, mob and toon). Each enemy is placed 4 units from a target it can fight,
 * inside its Agro sphere's radius of 6. Enemy and Target give every fighter the same 1×2×1 body
 * box, Health and Agents layer. Voice, Sounds and Clip fill in placeholder audio and animation
 * clips. RegisterArena hands the Arena builder to the host under the name "arena", and ArenaMobs
 * runs last, once every fixed actor exists.
 */
using UnityEngine;

// The arena: one enemy of each controller with a villager target, a frost area, a projectile, an area
// hit and an archer's arrow. They (and the area hit's reach) lie within x -32..26, z -12..26; the wave-mob
// kinds belong outside that.
public static partial class Scenes {

    static partial void RegisterArena() {
        // The key "arena" is the string that Program's --scene option passes to Host.LoadScene.
        Host.RegisterScene("arena", Arena);
    }

    static void Arena() {
        GameObject arena = Kit.Obj("Arena", null, "Terrain", "Terrain");
        // The 1-high box is centred at y -0.5, so its top face is at y 0, where every actor below
        // is placed.
        arena.transform.position = new Vector3(0, -0.5f, 0);
        Kit.Box(arena, 200, 1, 200);
        SFX sfx = Kit.Obj("SFXObject").AddComponent<SFX>();
        sfx._fastAttackMelee = new AudioClip[] { Kit.Clip("swing-fast", 0.4f) };
        sfx._slowAttackMelee = new AudioClip[] { Kit.Clip("swing-slow", 0.6f) };

        // The orc (Animator) and the area hit that can be set off around its home.
        GameObject orc = Enemy("Orc", -20, 0);
        orc.AddComponent<Rigidbody>().isKinematic = true;
        orc.AddComponent<OrcAI>().homePosition = orc.transform.position;
        orc.AddComponent<Animator>().AddState("Base Layer.Locomotion", "idle", 0.5f);
        Voice(orc);
        Target("VillagerA", -20, 4);
        GameObject impacts = Kit.Obj("Impacts", null, -20, 0, 0);
        impacts.AddComponent<ToggleObjectGroup>().first = "";
        GameObject slam = Kit.Obj("Slam", impacts, -20, 0, 0);
        AOEImpact impact = slam.AddComponent<AOEImpact>();
        impact.tags = new string[] { "Enemy" };
        impact.radius = 12;
        impact.damage = new Damage(200);
        impact.ragdollForce = 10;
        // Slam starts inactive and sits in the Impacts group. The crate at (-23, 0.5, -3) is about
        // 4.2 units from Slam's centre, well inside its radius of 12.
        slam.SetActive(false);
        GameObject crate = Kit.Obj("Crate", null, "Untagged", "Ragdoll");
        crate.transform.position = new Vector3(-23, 0.5f, -3);
        Kit.Box(crate, 1, 1, 1);
        crate.AddComponent<Rigidbody>();

        // The mob (legacy clips through SetAniState, a weapon trail and a minimap marker).
        GameObject mob = Enemy("Mob", 20, 0);
        mob.AddComponent<MobAI>().homePosition = mob.transform.position;
        Animation clips = mob.AddComponent<Animation>();
        SetAniState state = mob.AddComponent<SetAniState>();
        state.idle = Clip(clips, "idle", 1, WrapMode.Loop);
        state.walk = Clip(clips, "walk", 1, WrapMode.Loop);
        state.run = Clip(clips, "run", 0.8f, WrapMode.Loop);
        state.melee_attack = new AnimationClip[] { Clip(clips, "attack", 1, WrapMode.Once) };
        // The mob gets no ranged attack clips: the array is empty rather than left unset.
        state.ranged_attack = new AnimationClip[0];
        state.die = new AnimationClip[] { Clip(clips, "die", 1.5f, WrapMode.Once) };
        state.hit = new AnimationClip[] { Clip(clips, "hit", 0.3f, WrapMode.Once) };
        mob.AddComponent<MeleeWeaponTrail>();
        Voice(mob);
        // The marker is a child at the mob's own position, added hidden.
        Kit.Obj("minimap-marker-enemy", mob, 20, 0, 0).SetActive(false);
        Target("VillagerB", 20, 4);

        // The toon (legacy clips, SFX) in a frost area, and the archer it fights, whose frost and
        // projectile these are.
        GameObject archer = Target("Archer", 0, 16);
        GameObject quiver = Kit.Obj("Quiver", archer, 0, 1.5f, 15.7f);
        Arrow arrow = Kit.Obj("Arrow", quiver, 0, 1.5f, 15.7f).AddComponent<Arrow>();
        arrow.isAutoReturned = true;
        GameObject toon = Enemy("Toon", 0, 20);
        toon.AddComponent<AiToon>().soundFXs = new ToonAudioClips {
            agro = Sounds("toon-agro"), takeDamage = Sounds("toon-hurt"), die = Sounds("toon-die"),
            attackMelee = Sounds("toon-swing"), attackVoiceFast = Sounds("toon-grunt")
        };
        Animation moves = toon.AddComponent<Animation>();
        Clip(moves, "alert", 1, WrapMode.Loop);
        Clip(moves, "walk", 1, WrapMode.Loop);
        Clip(moves, "run", 0.8f, WrapMode.Loop);
        Clip(moves, "attack1", 0.6f, WrapMode.Once);
        Clip(moves, "attack2", 0.9f, WrapMode.Once);
        Clip(moves, "attack3", 0.7f, WrapMode.Once);
        Clip(moves, "die", 1.5f, WrapMode.Once);
        GameObject frost = Kit.Obj("Frost", null, 0, 0, 20);
        GameObject area = Kit.Obj("Area", frost, "Untagged", "Ignore Raycast");
        // This Kit.Obj overload places a new object at the world origin, not at its parent's
        // position, so the area is moved onto the frost object here.
        area.transform.position = frost.transform.position;
        AOECondition aoe = area.AddComponent<AOECondition>();
        aoe.radius = 5;
        aoe.condition = new Condition(archer, Condition.ConditionType.frozen, 1, 20);
        aoe.soundFX = Kit.Clip("frost-loop", 2);
        GameObject bolt = Kit.Obj("Bolt", null, 0, 1, 17.5f);
        Kit.Sphere(bolt, 0.25f, true);
        // With gravity off, nothing pulls the bolt down from its start 1 unit above the ground.
        bolt.AddComponent<Rigidbody>().useGravity = false;
        Projectile projectile = bolt.AddComponent<Projectile>();
        projectile.speed = 10;
        projectile.sourceGO = archer;
        projectile.ignoreTags = new string[] { "Villager" };
        projectile.damageOnHit = new Damage(20);
        projectile.conditon = new Condition(archer, Condition.ConditionType.crippled, 1, 3);
        projectile.conditionChance = 0.3f;

        ArenaMobs(arena);
    }

    // An enemy on the Agents layer with a body, an agent and an "Agro" child for players and villagers.
    static GameObject Enemy(string name, float x, float z) {
        GameObject go = Kit.Obj(name, null, "Enemy", "Agents");
        go.transform.position = new Vector3(x, 0, z);
        // A 1×2×1 box centred 1 unit up spans y 0 to 2, so the body stands on the ground instead
        // of sinking halfway into it.
        Kit.Box(go, 1, 2, 1).center = new Vector3(0, 1, 0);
        go.AddComponent<Health>();
        go.AddComponent<NavMeshAgent>().stoppingDistance = 1;
        GameObject agro = Kit.Obj("Agro", go, "Untagged", "Ignore Raycast");
        // The Agro child would otherwise sit at the world origin, because the four-argument
        // Kit.Obj ignores the parent's position. Its radius-6 trigger must be centred on the
        // enemy.
        agro.transform.position = go.transform.position;
        Kit.Sphere(agro, 6, true);
        agro.AddComponent<AiAgro>().tags = new string[] { "Player", "Villager" };
        return go;
    }

    // A villager to fight: Health, a body and a kinematic Rigidbody on the Agents layer.
    static GameObject Target(string name, float x, float z) {
        GameObject go = Kit.Obj(name, null, "Villager", "Agents");
        go.transform.position = new Vector3(x, 0, z);
        // Targets get a Health maximum of 40. Enemies keep the default, since Enemy sets no
        // maximum.
        go.AddComponent<Health>().max = 40;
        Kit.Box(go, 1, 2, 1).center = new Vector3(0, 1, 0);
        go.AddComponent<Rigidbody>().isKinematic = true;
        return go;
    }

    static void Voice(GameObject go) {
        // Clip names come from the object's name, so the orc's clips are "Orc-agro", "Orc-die",
        // "Orc-swing" and "Orc-grunt". takeDamage is left unset here, unlike in the toon's own
        // set.
        go.AddComponent<ToonAudio>().clips = new ToonAudioClips {
            agro = Sounds(go.name + "-agro"), die = Sounds(go.name + "-die"),
            attackMelee = Sounds(go.name + "-swing"), attackVoiceFast = Sounds(go.name + "-grunt")
        };
    }

    static AudioClip[] Sounds(string name) {
        // Each sound list holds a single 0.5 s placeholder clip.
        return new AudioClip[] { Kit.Clip(name, 0.5f) };
    }

    static AnimationClip Clip(Animation animation, string name, float length, WrapMode wrap) {
        AnimationClip clip = new AnimationClip(name, length);
        clip.wrapMode = wrap;
        // The clip is added under its own name, so the Animation holds it by that name. The
        // returned clip lets SetAniState's fields point at the same object.
        animation.AddClip(clip, name);
        return clip;
    }
}
