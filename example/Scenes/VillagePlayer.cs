/*
 * Fits out the player that Village created and registers the player's assets in Resources.
 * VillagePlayer adds the body, movement, energy, a quiver, the keg settings and a HUD quick bar
 * with a tooltip, then places a sword pickup. ResourcesPlayer registers skill effects and sound
 * clips under their bare names, builds the powder keg prefab, and adds the rebirth shrine under
 * Structures. The two methods share the kegPrefab field, which ResourcesPlayer sets and
 * VillagePlayer reads.
 */
using UnityEngine;

// The village's player: its body and components, the HUD quick bar, a pickup, and the skills', kegs' and
// shrine's assets in Resources.
public static partial class Scenes {

    /// <summary>
    /// This stays null until ResourcesPlayer runs, and VillagePlayer hands it to PlayerMaster as it
    /// stands at that time.
    /// </summary>
    static GameObject kegPrefab;

    static partial void VillagePlayer(GameObject player) {
        player.transform.position = new Vector3(0, 0, -6);
        Kit.Box(player, 1, 2, 1).center = new Vector3(0, 1, 0);
        player.AddComponent<Rigidbody>().mass = 20;
        player.AddComponent<Animator>();
        player.AddComponent<AIMovement>();
        player.AddComponent<SyncMecanim>();
        player.AddComponent<Energy>();
        // The Health component was added in Village. Here only its regen rate is set.
        player.GetComponent<Health>().regenRate = 1;
        Kit.Art(player);
        // The quiver whose arrow flies when the player shoots.
        Kit.Obj("Arrow", Kit.Obj("Quiver", player, 0, 1.5f, -6.3f), 0, 1.5f, -6.3f).AddComponent<Arrow>().isAutoReturned = true;

        PlayerMaster master = player.GetComponent<PlayerMaster>();
        master.kegPrefab = kegPrefab;
        // The player starts with two kegs.
        master.KegAmmo = 2;

        // The quick bar: slots QB1..QB10 bind skills by name and time their cooldowns once switched on.
        GameObject hud = GameObject.Find("HUD");
        // VillageBuildings normally makes the HUD first, so this creates one only when the lookup
        // finds none.
        if (hud == null) hud = Kit.Obj("HUD", null, null, "NGUI");
        GameObject bar = Kit.Obj("QuickBar", hud, null, "NGUI");
        // Ten slots, QB1 to QB10. Each slot's SendMessageOnEnable targets the slot itself, sending
        // ToggleCooldown with the text "on".
        for (int i = 1; i <= 10; i++) {
            GameObject slot = Kit.Obj("QB" + i, bar, null, "NGUI");
            slot.AddComponent<UIButton>();
            slot.AddComponent<QuickBarSlot>();
            SendMessageOnEnable cooldown = slot.AddComponent<SendMessageOnEnable>();
            cooldown.notifyObject = slot;
            cooldown.function = "ToggleCooldown";
            cooldown.text = "on";
            Kit.Obj("Foreground", slot, null, "NGUI").AddComponent<UISprite>();
        }
        master.quickBar = bar;
        GameObject tooltip = Kit.Obj("Tooltip", hud, null, "NGUI");
        GameObject label = Kit.Obj("Label", tooltip, null, "NGUI");
        // The tooltip's text field is given the Label's UILabel, and the label starts hidden.
        tooltip.AddComponent<UITooltip>().text = label.AddComponent<UILabel>();
        label.SetActive(false);

        // A secret to find: a sword lying outside the town.
        GameObject pickup = Kit.Obj("Pickup", Kit.Obj("Pickups"), -6, 0, -6);
        Item sword = new Item();
        sword._name = "Sword";
        sword._description = "A villager's old sword";
        // The sword holds two damage attributes, 5 physical and 3 fire.
        sword._attribList.Add(new ItemAttrib { type = ItemAttribTypes.damage, damageType = Damage.DamageType.physical, amount = 5 });
        sword._attribList.Add(new ItemAttrib { type = ItemAttribTypes.damage, damageType = Damage.DamageType.fire, amount = 3 });
        pickup.AddComponent<ItemGO>()._item = sword;
        Kit.Sphere(pickup, 1, true);
        pickup.AddComponent<ItemPickup>();
        Kit.Art(pickup);
    }

    static partial void ResourcesPlayer() {
        // Skill effects: projectiles need a sphere, a body and a source; areas and auras are plain.
        foreach (string name in new[] { "Poison-BoltFX", "Ice-BlastFX", "FireballFX" }) {
            GameObject fx = Kit.Obj(name);
            Kit.Sphere(fx, 0.2f, true);
            fx.AddComponent<Rigidbody>().useGravity = false;
            fx.AddComponent<AudioSource>();
            Kit.Art(fx);
            Host.AddResource(name, fx);
        }
        foreach (string name in new[] { "Tainted-SoilFX", "Cloud-StrikeFX", "DownpourFX", "ParalyseFX" }) {
            GameObject fx = Kit.Obj(name);
            Kit.Art(fx);
            Host.AddResource(name, fx);
        }
        foreach (string name in new[] { "HealFX", "HelpFX" }) {
            GameObject fx = Kit.Obj(name);
            Kit.Art(fx);
            // Heal and help effects destroy themselves after 2 seconds.
            fx.AddComponent<AutoDestruct>().destroyTimeSecs = 2;
            Host.AddResource(name, fx);
        }
        foreach (string name in new[] { "Tainted-Soil-Loop", "cloud-strike", "downpour", "spell01", "spell02", "poison-splat", "ice-blast", "fireball", "fire-hit" }) {
            // Clips are keyed by their bare names, with no "Structures/" style prefix.
            Host.AddResource(name, Kit.Clip(name, 1.5f));
        }

        GameObject keg = Kit.Obj("PowderKeg", null, null, "Ignore Raycast");
        Kit.Sphere(keg, 1.5f, true);
        keg.AddComponent<Rigidbody>().isKinematic = true;
        keg.AddComponent<PowderKeg>();
        Kit.Art(keg);
        Host.MakePrefab(keg);
        // This is the field that VillagePlayer later reads into PlayerMaster.kegPrefab.
        kegPrefab = keg;

        // The rebirth shrine: built and finished on a plot, it brings the fallen player back.
        GameObject shrine = Kit.Obj("RebirthShrine", null, "Building", null);
        // Unlike BuildingPrefab, this leaves the plot size and upgrade level unset. Its only
        // attribute is a resurect_time of 10.
        Building building = shrine.AddComponent<Building>();
        building.shortName = "Rebirth Shrine";
        building.description = "Brings the fallen hero back to life";
        building.cost = 200;
        building.coinRefund = 100;
        building.buildingClass = Building.BuildingClass.Defence;
        building.attributes.Add(new BuildingAttribute { attribute = BuildingAttribute.AttributeType.resurect_time, amount = 10 });
        shrine.AddComponent<RebirthShrine>();
        // The box is 3 high with its center lifted by 1.5, half that height.
        Kit.Box(shrine, 2, 3, 2).center = new Vector3(0, 1.5f, 0);
        Kit.Art(shrine);
        // The shrine shares the "Structures/" prefix with the ten buildings, and it is added after
        // them.
        Host.AddResource("Structures/RebirthShrine", shrine);
    }
}
