using UnityEngine;

// The village's working life: a built lumber yard with a work zone, and animals in the woods.
public static partial class Scenes {

    static partial void VillageVillagers(GameObject town) {
        // Prebuilt in the town (not on a plot), so its work zone registers once the yard is in use.
        GameObject yard = Kit.Obj("Lumberyard", town, "Building", null);
        yard.transform.position = new Vector3(-8, 0, -8);
        Building building = yard.AddComponent<Building>();
        building.shortName = "Lumberyard";
        building.isInUse = true;
        Kit.Art(yard);
        GameObject spot = Kit.Obj("WorkZone", yard, -8, 0, -6);
        WorkZone zone = spot.AddComponent<WorkZone>();
        zone.actionSounds = new AudioClip[] { Kit.Clip("axe-chop", 0.5f) };
        zone.randomPitch = 0.1f;
        Kit.Obj("Target", spot, -8, 0, -7);

        GameObject critters = Kit.Obj("Critters");
        CritterSpawner spawner = Kit.Obj("CritterSpawner", critters, -40, 0, -40).AddComponent<CritterSpawner>();
        GameObject wolf = Animal<RandomWolf>("Wolf", "STANDARD_WOLF", 10);
        wolf.GetComponent<RandomWolf>().bodyMats = new Material[] { new Material("wolf_grey"), new Material("wolf_black") };
        Kit.Set(spawner, "critterPrefabs", new GameObject[] {
            wolf, Animal<RandomBear>("Bear", "BEAR", 20), Animal<RandomDeer>("Stag", "STAG", 15), Animal<RandomBoar>("Boar", "BOAR", 10) });
        Kit.Set(spawner, "maxCount", 4);
        Kit.Set(spawner, "isMasterAnimal", true);
    }

    // An animal prefab: its name is the kill-count key, its skinned mesh the one its randomizer tints.
    static GameObject Animal<T>(string name, string mesh, int coins) where T : Component {
        GameObject a = Kit.Obj(name, null, "Enemy", "Agents");
        a.AddComponent<Health>().max = 50;
        a.AddComponent<NavMeshAgent>().speed = 3;
        a.AddComponent<AIAnimal>().coinValue = coins;
        Kit.Box(a, 1, 1, 2).center = new Vector3(0, 0.5f, 0);
        a.AddComponent<Rigidbody>().isKinematic = true;
        Kit.Obj(mesh, a).AddComponent<SkinnedMeshRenderer>().material = new Material(name.ToLower());
        a.AddComponent<T>();
        Host.MakePrefab(a);
        return a;
    }
}
