/*
 * Registers ten structure prefabs in Resources and builds the village's building interface.
 * ResourcesBuildings makes each structure with BuildingPrefab, adds attribute pairs, agro triggers
 * and beam entries, then stores each one under "Structures/" plus its object name.
 * VillageBuildings builds a preview camera far below the map, then a Windows group holding the
 * rotate-confirm, build, upgrade and confirm windows, which all start inactive. It ends with a HUD
 * build toggle. The toggle looks up the Plots object by name, so Village must create Plots before
 * it calls VillageBuildings, which it does.
 */
using System;
using System.Reflection;
using UnityEngine;

// The village's building side: the structures in Resources, the build, rotate, upgrade and confirm windows,
// the preview camera and the HUD's build toggle.
public static partial class Scenes {

    static partial void ResourcesBuildings() {
        GameObject tent = BuildingPrefab("Tent", "Shelter for more villagers.", Building.BuildingClass.Housing, Building.PlotSize.small, 1, 50, 40);
        // The tent carries two pairs: population 5 and villager_respawn 0.2.
        BuildingAttributes(tent, BuildingAttribute.AttributeType.population, 5, BuildingAttribute.AttributeType.villager_respawn, 0.2f);

        GameObject[] fires = new GameObject[3];
        // One prefab per level. BuildingPrefab names them Campfire, Campfire2 and Campfire3, while
        // each keeps the shortName "Campfire". Level 2, for example, costs 120, refunds 60 and
        // adds a bonus_heal_rate of 0.5.
        for (int level = 1; level <= 3; level++) {
            // The third level needs tech level 2.
            fires[level - 1] = BuildingPrefab("Campfire", "Villagers heal faster\\nnear a fire.", Building.BuildingClass.Housing, Building.PlotSize.small, level, 60 * level, 30 * level);
            Building campfire = fires[level - 1].GetComponent<Building>();
            campfire.techLevel = level < 3 ? 1 : 2;
            BuildingAttributes(fires[level - 1], BuildingAttribute.AttributeType.bonus_heal_rate, 0.25f * level);
            // The flames start with emit off. The glow starts inactive and is handed to the
            // campfire's lights array.
            Kit.Obj("Flames", fires[level - 1]).AddComponent<ParticleEmitter>().emit = false;
            GameObject glow = Kit.Obj("Glow", fires[level - 1]);
            glow.SetActive(false);
            campfire.lights = new GameObject[] { glow };
        }

        GameObject fletcher = BuildingPrefab("Fletcher", "Makes arrows.", Building.BuildingClass.Production, Building.PlotSize.small, 1, 99, 50);
        BuildingAttributes(fletcher, BuildingAttribute.AttributeType.arrow_production, 10, BuildingAttribute.AttributeType.villager_weapons, 2);

        GameObject market = BuildingPrefab("Market", "Trade brings coins\\nand cheaper building.", Building.BuildingClass.Production, Building.PlotSize.small, 1, 80, 40);
        BuildingAttributes(market, BuildingAttribute.AttributeType.bonus_coin_rate, 0.2f, BuildingAttribute.AttributeType.build_discount, 0.15f);

        // Only the Village's sixth plot, named Wall, has PlotSize.wall, so this barrier matches
        // that plot's size. The barrier has no attributes.
        GameObject barrier = BuildingPrefab("Spiked Barrier", "Blocks the way.", Building.BuildingClass.Defence, Building.PlotSize.wall, 1, 20, 10);

        GameObject beam = BuildingPrefab("Beam Obelisk", "Beams burn enemies in range.", Building.BuildingClass.Defence, Building.PlotSize.small, 1, 150, 75);
        BuildingAttributes(beam, BuildingAttribute.AttributeType.range, 10, BuildingAttribute.AttributeType.cooldown, 4, BuildingAttribute.AttributeType.damage, 5);
        BuildingAgro(beam, "Enemy");
        BeamObelisk beams = beam.AddComponent<BeamObelisk>();
        // BuildingBeams returns an array typed as the obelisk's own nested Beam class, so Kit.Set
        // can assign it to the "beams" field by name.
        Kit.Set(beams, "beams", BuildingBeams(beams, BuildingBeam(beam, "Beam1"), BuildingBeam(beam, "Beam2")));

        GameObject vampire = BuildingPrefab("Vampire Obelisk", "Drains enemies to heal allies.", Building.BuildingClass.Defence, Building.PlotSize.small, 1, 200, 100);
        BuildingAttributes(vampire, BuildingAttribute.AttributeType.range, 10, BuildingAttribute.AttributeType.cooldown, 4, BuildingAttribute.AttributeType.damage, 5);
        BuildingAgro(vampire, "Enemy", "Player", "Villager");
        VampireObelisk drain = vampire.AddComponent<VampireObelisk>();
        Kit.Set(drain, "beams", BuildingBeams(drain, BuildingBeam(vampire, "Beam1"), BuildingBeam(vampire, "Beam2")));
        // This builds a one-element Beam array and takes element 0, so "healBeam" receives a
        // single Beam object rather than an array.
        Kit.Set(drain, "healBeam", BuildingBeams(drain, BuildingBeam(vampire, "HealBeam")).GetValue(0));

        GameObject banner = BuildingPrefab("Banner", "Fighters nearby hit harder.", Building.BuildingClass.Defence, Building.PlotSize.small, 1, 40, 20);
        BuildingAttributes(banner, BuildingAttribute.AttributeType.bonus_melee_damage, 0.2f);
        // The sphere is made on an Aura child on the Ignore Raycast layer, and BonusDamage goes on
        // the sphere's object. None of this is added to the banner itself.
        Kit.Sphere(Kit.Obj("Aura", banner, null, "Ignore Raycast"), 6, true).gameObject.AddComponent<BonusDamage>();

        // Keys come from the object names, so the campfire levels are stored as
        // Structures/Campfire, Structures/Campfire2 and Structures/Campfire3.
        foreach (GameObject go in new[] { tent, fires[0], fires[1], fires[2], fletcher, market, barrier, beam, vampire, banner }) {
            Host.AddResource("Structures/" + go.name, go);
        }
    }

    static partial void VillageBuildings(GameObject town) {
        GameObject preview = Kit.Obj("PreviewCam", null, null, "PreviewCam");
        // Placed at y -100, well below the ground built at the map's origin.
        preview.transform.position = new Vector3(0, -100, 0);
        GameObject pivot = Kit.Obj("Camera Pivot", preview);
        pivot.AddComponent<RotateY>();
        Camera previewCamera = Kit.Obj("Camera", pivot).AddComponent<Camera>();
        previewCamera.enabled = false;
        // The mask is a single bit for the PreviewCam layer, so this camera renders only objects
        // on that layer. It also starts disabled.
        previewCamera.cullingMask = 1 << LayerMask.NameToLayer("PreviewCam");
        Kit.Obj("Base", preview);

        GameObject windows = Kit.Obj("Windows");
        windows.AddComponent<BuildList>();

        GameObject rotate = Kit.Obj("RotateConfirmWindow", windows);
        rotate.AddComponent<RotateConfirmWindow>();
        BuildingLabel(rotate, "CostLabel");
        // Substring(2) drops the "On" prefix. "OnRotateLeft" makes a button named RotateLeft that
        // sends OnRotateLeft to RotateConfirmWindow.
        foreach (string call in new[] { "OnRotateLeft", "OnRotateRight", "OnFinish", "OnCancel" }) {
            BuildingButton(rotate, call.Substring(2), "RotateConfirmWindow", call);
        }

        GameObject build = Kit.Obj("BuildWindow", windows);
        BuildWindow buildWindow = build.AddComponent<BuildWindow>();
        // AddComponent returns the new component, and its gameObject is the list item itself. The
        // prefab therefore carries BuildListSelection.
        buildWindow.BuildingListPrefab = BuildingListItem("BuildListItem").AddComponent<BuildListSelection>().gameObject;
        // The build window's confirm step is the rotate-confirm window, not the plain
        // ConfirmWindow built below.
        buildWindow.ConfirmWindow = rotate;
        GameObject buildTable = Kit.Obj("Table", Kit.Obj("BuildAreaPanel", build));
        buildTable.AddComponent<UITable>();
        BuildingLabel(buildTable, "Loading").text = "Loading...";
        GameObject filters = Kit.Obj("Filters", build);
        // Makes one filter child per BuildingClass value, named by the enum value and set to
        // filter that class.
        foreach (Building.BuildingClass c in Enum.GetValues(typeof(Building.BuildingClass))) {
            Kit.Obj(c.ToString(), filters).AddComponent<ChangeBuildFilter>().filterClass = c;
        }
        foreach (string name in new[] { "DescriptionText", "CostLabel", "ClassLabel", "BuiltCount" }) {
            BuildingLabel(build, name);
        }
        BuildingButton(build, "BuildButton", "BuildWindow", "OnBuild");
        BuildingButton(build, "CloseButton", "BuildWindow", "CloseWindow");

        GameObject upgrade = Kit.Obj("UpgradeWindow", windows);
        UpgradeWindow upgradeWindow = upgrade.AddComponent<UpgradeWindow>();
        upgradeWindow.listPrefab = BuildingListItem("UpgradeListItem").AddComponent<UpgradeListSelection>().gameObject;
        GameObject table = Kit.Obj("Table", Kit.Obj("BuildAreaPanel", upgrade));
        table.AddComponent<UITable>();
        Kit.Obj("UpgradeListPrefab", table);
        foreach (string name in new[] { "DescriptionText", "CostLabel", "ClassLabel", "BuildingStats" }) {
            BuildingLabel(upgrade, name);
        }
        BuildingButton(upgrade, "UpgradeButton", "UpgradeWindow", "OnUpgrade");
        BuildingButton(upgrade, "SellButton", "UpgradeWindow", "OnSell");
        BuildingButton(upgrade, "CloseButton", "UpgradeWindow", "CloseWindow");

        GameObject confirm = Kit.Obj("ConfirmWindow", windows);
        confirm.AddComponent<ConfirmWindow>();
        BuildingLabel(confirm, "Title");
        BuildingLabel(confirm, "Message");
        BuildingButton(confirm, "ConfirmButton", "ConfirmWindow", "OnConfirm");
        BuildingButton(confirm, "CancelButton", "ConfirmWindow", "OnCancel");
        // The windows are hidden only after all their children exist. Their buttons send to the
        // window found by name.
        foreach (GameObject window in new[] { rotate, build, upgrade, confirm }) {
            window.SetActive(false);
        }

        // Village calls this before VillagePlayer and VillageWaves, which find this HUD and reuse
        // it instead of making a second one.
        GameObject hud = Kit.Obj("HUD");
        UILabel status = BuildingLabel(hud, "BuildModeStatus");
        status.text = "Build mode";
        status.gameObject.SetActive(false);
        GameObject toggle = Kit.Obj("BuildButton", hud);
        toggle.AddComponent<UIToggle>();
        UIRBInputButton key = toggle.AddComponent<UIRBInputButton>();
        key.button = "Build";
        // GameObject.Find returns null if Plots does not exist, and reading .transform would then
        // throw. This is why the plots are built first.
        key.receiver = GameObject.Find("Plots").transform;
        key.callFunction = "OnShowPlots";
        // The toggle fires on the Build input's button-up and also on a click.
        key.condition = UIRBInputButton.ButtonCondition.ButtonUp;
        key.isOnClick = true;
    }

    // A structure prefab tagged Building, with its inspector data, placeholder art and a collider to click.
    static GameObject BuildingPrefab(string name, string description, Building.BuildingClass kind, Building.PlotSize size, int level, int cost, int refund) {
        // The level is appended only above 1, e.g. "Campfire" at level 2 becomes "Campfire2". The
        // object is tagged Building with no layer.
        GameObject go = Kit.Obj(level > 1 ? name + level : name, null, "Building", null);
        Building b = go.AddComponent<Building>();
        b.shortName = name;
        b.description = description;
        b.buildingClass = kind;
        b.plotSize = size;
        b.upgradeLevel = level;
        b.cost = cost;
        b.coinRefund = refund;
        Kit.Art(go);
        // The box's center is lifted by 1, half of the height passed in.
        Kit.Box(go, 2, 2, 2).center = new Vector3(0, 1, 0);
        return go;
    }

    // Pairs of attribute type and amount.
    static void BuildingAttributes(GameObject go, params object[] pairs) {
        // Reads two entries at a time. The first must be a boxed AttributeType for the cast to
        // succeed.
        for (int i = 0; i < pairs.Length; i += 2) {
            BuildingAttribute a = new BuildingAttribute();
            a.attribute = (BuildingAttribute.AttributeType)pairs[i];
            // Convert.ToSingle accepts both int and float arguments, so 10 becomes 10f and 0.2f
            // stays as it is.
            a.amount = Convert.ToSingle(pairs[i + 1]);
            go.GetComponent<Building>().attributes.Add(a);
        }
    }

    // The "Agro" trigger that reports foes with these tags to the building; its radius comes from "range".
    static void BuildingAgro(GameObject go, params string[] tags) {
        GameObject agro = Kit.Obj("Agro", go, null, "Ignore Raycast");
        Kit.Sphere(agro, 1, true);
        agro.AddComponent<AiAgro>().tags = tags;
    }

    static GameObject BuildingBeam(GameObject go, string name) {
        // The beam sits 3 up on its building and starts inactive.
        GameObject beam = Kit.Obj(name, go, 0, 3, 0);
        Kit.Art(beam);
        beam.SetActive(false);
        return beam;
    }

    // An obelisk's private Beam entries, each set to its beam object in the inspector.
    static Array BuildingBeams(MonoBehaviour obelisk, params GameObject[] beamObjects) {
        // NonPublic lets GetNestedType find a private nested class named Beam.
        Type type = obelisk.GetType().GetNestedType("Beam", BindingFlags.NonPublic);
        // Array.CreateInstance gives a typed Beam[] rather than object[], so the result can be
        // assigned to a field of that type.
        Array beams = Array.CreateInstance(type, beamObjects.Length);
        for (int i = 0; i < beamObjects.Length; i++) {
            // The true argument lets Activator call a non-public parameterless constructor.
            object beam = Activator.CreateInstance(type, true);
            // GetField without binding flags finds only a public instance field named beamGO.
            type.GetField("beamGO").SetValue(beam, beamObjects[i]);
            beams.SetValue(beam, i);
        }
        return beams;
    }

    // A list row: a "Selected" sprite and a label; a prefab for NGUITools.AddChild.
    static GameObject BuildingListItem(string name) {
        GameObject item = Kit.Obj(name);
        // A 200 by 30 box gives the row an area to click.
        Kit.Box(item, 200, 30, 1);
        Kit.Obj("Selected", item).AddComponent<UISprite>();
        BuildingLabel(item, "Label");
        Host.MakePrefab(item);
        return item;
    }

    static UILabel BuildingLabel(GameObject parent, string name) {
        return Kit.Obj(name, parent).AddComponent<UILabel>();
    }

    // A button that sends message to the active object of that name when clicked.
    static void BuildingButton(GameObject parent, string name, string target, string message) {
        GameObject button = Kit.Obj(name, parent);
        Kit.Box(button, 100, 30, 1);
        UIFindAndSendMessageOnClick send = button.AddComponent<UIFindAndSendMessageOnClick>();
        send.objectName = target;
        send.message = message;
        // An empty parm is sent along with the message.
        send.parm = "";
    }
}
