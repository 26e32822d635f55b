using UnityEngine;

// The village map: the town center, its plots, villagers, player, mob master and camera.
public static partial class Scenes {

    static void Village() {
        Kit.Ground(400, 30);
        SFX sfx = Kit.Obj("SFXObject").AddComponent<SFX>();
        sfx.ButtonClick = Kit.Clip("button-click");

        // Plots come first, so ShowPlots has started (and hidden its plots) before the town spawns villagers.
        GameObject plots = Kit.Obj("Plots");
        plots.AddComponent<ShowPlots>();
        // Five small plots that open as the town grows, and a wall plot.
        int[] requirePopulation = { 0, 0, 2, 3, 5, 0 };
        for (int i = 0; i < requirePopulation.Length; i++) {
            GameObject p = Kit.Obj(i < 5 ? "Plot" + (i + 1) : "Wall", plots, -12 + 12 * i, 0, 12);
            Plot plot = p.AddComponent<Plot>();
            plot.requirePopulation = requirePopulation[i];
            if (i == 5) plot.plotSize = Building.PlotSize.wall;
            p.AddComponent<BoxCollider>();
            Kit.Art(Kit.Obj("PlotArea", p));
        }

        GameObject town = Kit.Obj("TownCenter");
        TownCenter tc = town.AddComponent<TownCenter>();
        tc.startPopulation = 3;
        tc.villagerPrefabs = new GameObject[] { VillagerPrefab() };
        town.AddComponent<Objectives>();
        Kit.Obj("Respawn", town, "Respawn", null).transform.position = new Vector3(5, 0, 5);

        Kit.Obj("Villagers");
        Kit.Obj("Mobs");
        GameObject player = Kit.Obj("Player", null, "Player", "Agents");
        player.AddComponent<Health>();
        player.AddComponent<PlayerMaster>();

        GameObject mobMaster = Kit.Obj("MobMaster");
        mobMaster.AddComponent<MobSpawner>();
        Kit.Obj("Area", mobMaster, 40, 0, 40);

        VillageBuildings(town);
        VillagePlayer(player);
        VillageVillagers(town);
        VillageWaves(town, mobMaster);
        VillageInterface(town);
    }

    // What each part of the game adds to the village, in its own file.
    static partial void VillageBuildings(GameObject town);
    static partial void VillagePlayer(GameObject player);
    static partial void VillageVillagers(GameObject town);
    static partial void VillageWaves(GameObject town, GameObject mobMaster);
    static partial void VillageInterface(GameObject town);

    static GameObject VillagerPrefab() {
        GameObject v = Kit.Obj("Villager", null, "Villager", "Agents");
        v.AddComponent<Health>().regenRate = 1;
        v.AddComponent<NavMeshAgent>();
        v.AddComponent<AIMind>();
        Kit.Box(v, 1, 2, 1).center = new Vector3(0, 1, 0);
        v.AddComponent<Rigidbody>().isKinematic = true;
        GameObject agro = Kit.Obj("Agro", v, null, "Ignore Raycast");
        Kit.Sphere(agro, 8, true);
        agro.AddComponent<AiAgro>().tags = new string[] { "Enemy" };
        // The quiver's arrow flies at a bow's shots; no art, as RandomVillager hides every mesh it does not pick.
        Kit.Obj("Arrow", Kit.Obj("Quiver", v, 0, 1.5f, -0.3f), 0, 1.5f, -0.3f).AddComponent<Arrow>().isAutoReturned = true;
        // The meshes RandomVillager picks from, by name.
        foreach (string mesh in new string[] { "villager_male_body", "villager_female_body", "villager_beard", "villager_hat",
                "villager_hairB", "villager_boot", "villager_ponnytail", "villager_female_hair",
                "villager_club", "villager_spear", "villager_axe", "villager_sword" }) {
            Kit.Art(Kit.Obj(mesh, v));
        }
        RandomVillager dress = v.AddComponent<RandomVillager>();
        dress.weapon = WeaponType.random;
        dress.maleBodyMats = new Material[] { new Material("villager_body_02"), new Material("villager_body_04") };
        dress.femaleBodyMats = new Material[] { new Material("villager_body_03"), new Material("villager_body_07") };
        dress.equipmentMats = new Material[] { new Material("villager_equipment_01"), new Material("villager_equipment_02") };
        Host.MakePrefab(v);
        return v;
    }
}
