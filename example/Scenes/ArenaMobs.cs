/*
 * Builds goblin, orc and troll prefabs on a shared base and places one of each near the arena.
 * Each kind's builder calls MobPrefab, then adds its randomizer materials, mesh children and
 * tweaks, and only then calls Host.MakePrefab. MobPrefab first builds a separate ragdoll prefab
 * and links it through AIMind.ragdollPrefab.
 */
using UnityEngine;

// Goblins, orcs and trolls: prefabs dressed by their randomizers and driven by AIMind.
public static partial class Scenes {

    // One of each, south of the arena's other fights.
    static partial void ArenaMobs(GameObject arena) {
        GameObject[] mobs = { GoblinPrefab(), OrcPrefab(), TrollPrefab() };
        for (int i = 0; i < mobs.Length; i++) {
            // The mobs stand 6 apart, at arena x - 6, x and x + 6, all 40 south of the arena on z.
            Vector3 at = new Vector3(arena.transform.position.x - 6 + 6 * i, 0, arena.transform.position.z - 40);
            Object.Instantiate(mobs[i], at, Quaternion.identity);
        }
    }

    static GameObject GoblinPrefab() {
        GameObject g = MobPrefab("Goblin", 60, 8, 10, "goblin warrior");
        // This GetComponent succeeds because MobPrefab has already added the AIMind.
        g.GetComponent<AIMind>().arrowCount = 10;
        RandomGoblin dress = g.AddComponent<RandomGoblin>();
        dress.bodyMats = new Material[] { new Material("goblin_green"), new Material("goblin_brown") };
        MobMeshes(g, "boot", "cloth", "war_sword", "war_axe", "war_club", "war_spear", "bow", "quiver", "shield", "helmet");
        Host.MakePrefab(g);
        return g;
    }

    static GameObject OrcPrefab() {
        GameObject o = MobPrefab("Orc", 100, 12, 20, null);
        o.AddComponent<RandomOrc>().bodyMats = new Material[] { new Material("orc_green"), new Material("orc_grey") };
        MobMeshes(o, "orc body", "boot", "cloth", "orc_sword", "orc_axe", "orc_mace", "orc_spear", "shield", "cap");
        Host.MakePrefab(o);
        return o;
    }

    static GameObject TrollPrefab() {
        GameObject t = MobPrefab("Troll", 200, 20, 40, "troll_body_a");
        t.GetComponent<NavMeshAgent>().speed = 2.5f;
        t.AddComponent<RandomTroll>().bodyMats = new Material[] { new Material("troll_grey"), new Material("troll_blue") };
        // The second body mesh goes only on the live troll; the ragdoll gets troll_body_a alone.
        Kit.Obj("troll_body_b", t).AddComponent<SkinnedMeshRenderer>().material = new Material("troll_grey");
        MobMeshes(t, "boot", "cloth", "troll_hammer", "troll_trunk", "helmet", "hair");
        Host.MakePrefab(t);
        return t;
    }

    // The body every kind shares: health, agent, AIMind with its hit and coins, a ragdoll, and an
    // "Agro" sphere that reports the player and villagers.
    static GameObject MobPrefab(string name, float health, float hit, int coins, string skin) {
        GameObject m = Kit.Obj(name, null, "Enemy", "Agents");
        m.AddComponent<Health>().max = health;
        m.AddComponent<NavMeshAgent>();
        AIMind mind = m.AddComponent<AIMind>();
        mind.baseHit = new Hit(hit);
        mind.coinValue = coins;
        // A 2-high box centred at y 1 spans 0 to 2, so it rests on the object's origin.
        Kit.Box(m, 1, 2, 1).center = new Vector3(0, 1, 0);
        m.AddComponent<Rigidbody>().isKinematic = true;
        // The sphere is a radius-8 trigger on the "Ignore Raycast" layer.
        GameObject agro = Kit.Obj("Agro", m, null, "Ignore Raycast");
        Kit.Sphere(agro, 8, true);
        agro.AddComponent<AiAgro>().tags = new string[] { "Player", "Villager" };

        // The ragdoll is a separate root object, e.g. "GoblinRagdoll", rather than a child of the
        // mob.
        GameObject ragdoll = Kit.Obj(name + "Ragdoll", null, null, "Ragdoll");
        ragdoll.AddComponent<Rigidbody>();
        ragdoll.AddComponent<RagdollSync>();
        if (skin != null) {
            // The material is the lowercased kind name, e.g. "goblin". The orc passes a null skin
            // and so gets neither skinned child.
            Kit.Obj(skin, m).AddComponent<SkinnedMeshRenderer>().material = new Material(name.ToLower());
            Kit.Obj(skin, ragdoll).AddComponent<SkinnedMeshRenderer>();
        }
        Host.MakePrefab(ragdoll);
        mind.ragdollPrefab = ragdoll;
        return m;
    }

    static void MobMeshes(GameObject mob, params string[] names) {
        foreach (string mesh in names) {
            Kit.Art(Kit.Obj(mesh, mob));
        }
    }
}
