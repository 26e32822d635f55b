/*
 * Sets up the village's combat and progress. It fills the mob master's wave table, attaches the
 * camera scripts and builds the objectives list and victory window. It also adds the tutorial
 * pieces and an achievement master. Part looks up HUD, Windows, Center and each stats row by scene
 * path and creates only what is missing, so the earlier files' HUD and Windows are reused. The
 * wave table must be set before the tutorial start mob is cloned, because that clone is taken from
 * its first entry.
 */
using System.Collections.Generic;
using UnityEngine;

// The village's waves, objectives, first-map tutorial, victory window, achievements and cameras.
public static partial class Scenes {

    static partial void VillageWaves(GameObject town, GameObject mobMaster) {
        MobSpawner spawner = mobMaster.GetComponent<MobSpawner>();
        // Entries in order: goblin with weight 1 and minWaveNum 0, orc with 3 and 1, troll with 5
        // and 3. Index 0, the goblin, also supplies the tutorial's start mob below.
        spawner.waveMobArray = new MobSpawner.WaveMob[] {
            WaveMob(GoblinPrefab(), 1, 0),
            WaveMob(OrcPrefab(), 3, 1),
            WaveMob(TrollPrefab(), 5, 3),
        };
        // Kit.Set assigns the spawner's field by name.
        Kit.Set(spawner, "attackHornClip", Kit.Clip("attack-horn", 3));
        Kit.Obj("Area2", mobMaster, -40, 0, 40);

        // The player comes from Village, and the main camera is looked up by path, not created
        // here.
        GameObject player = Host.FindPath("Player");
        GameObject camera = Host.FindPath("Main Camera");
        camera.AddComponent<FollowTrackingCamera>().target = player.transform;
        camera.AddComponent<ScreenLogo>().enabled = false;
        GameObject mapShot = Kit.Obj("MapShotCamera", null, 0, 100, 0);
        mapShot.transform.LookAt(Vector3.zero);
        // The map camera's mask covers only the Terrain layer.
        mapShot.AddComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("Terrain");
        // The map camera's fly-down that F3 plays with RightShift, and its shot's fade.
        TweenPosition fly = mapShot.AddComponent<TweenPosition>();
        // The tween starts from the camera's current spot (0, 100, 0), ends at (0, 60, 0), lasts 3
        // seconds and starts disabled.
        fly.from = mapShot.transform.position;
        fly.to = new Vector3(0, 60, 0);
        fly.duration = 3;
        fly.enabled = false;
        mapShot.AddComponent<iTweenEvent>();
        mapShot.SetActive(false);
        Kit.Obj("OverviewCamera").AddComponent<CameraController>().target = player;

        // These return the HUD and Windows objects made in VillageBuildings rather than creating
        // duplicates.
        GameObject hud = Part(null, "HUD");
        GameObject windows = Part(null, "Windows");

        // The objective star opens the list; the list and the victory window close with a wave.
        Objectives objectives = town.GetComponent<Objectives>();
        // Build objectives give a shortName and a level. The "Campfire" level 2 entry matches the
        // Campfire2 prefab, which has shortName Campfire and upgradeLevel 2.
        objectives.objectiveList = new List<Objectives.ObjectiveItem> {
            Objective("Defeat the goblin at the gate", Objectives.ObjectiveItem.Actions.none, 0),
            Objective("Read the objectives, then rotate and zoom the camera", Objectives.ObjectiveItem.Actions.none, 0),
            Objective("Build a tent", Objectives.ObjectiveItem.Actions.build, 1, "Tent", 1),
            Objective("Upgrade the campfire", Objectives.ObjectiveItem.Actions.build, 1, "Campfire", 2),
            Objective("Survive the first wave", Objectives.ObjectiveItem.Actions.waves, 1),
            Objective("Survive the second wave", Objectives.ObjectiveItem.Actions.waves, 2),
            Objective("Kill 3 enemies with powder kegs", Objectives.ObjectiveItem.Actions.kegKills, 3),
        };
        // The empty text makes Button skip the label, so the star sprite is the button's only
        // visual.
        Button(hud, "ObjectiveButton", "", "TownCenter", "ToggleObjectiveList").AddComponent<UISprite>().spriteName = "yellow-star";
        objectives.listWindow = Kit.Obj("ObjectiveList", windows);
        objectives.listWindow.AddComponent<WMRegisterObject>();
        Kit.Obj("List", objectives.listWindow).AddComponent<UILabel>();
        objectives.listWindow.SetActive(false);
        objectives.victoryWindow = VictoryWindow(windows);

        // The tutorial: its start mob, the tip row, the question whether to show tips and the keg kill message.
        GameObject tutorial = Kit.Obj("Tutorial");
        // The start mob is a scene copy of the goblin placed at (-30, 0, 30) directly, not spawned
        // through the spawner.
        GameObject startMob = Object.Instantiate(spawner.waveMobArray[0].mobPrefab, new Vector3(-30, 0, 30), Quaternion.identity) as GameObject;
        // It keeps near its spot, in sight of the player and out of the villagers' way.
        startMob.GetComponent<AIMind>().roamRadius = 3;
        tutorial.AddComponent<TutorialMapStart>().startMob = startMob;
        Kit.Obj("1-ScreamForHelp", startMob).AddComponent<AudioSource>().clip = Kit.Clip("scream-for-help", 2);
        GameObject tips = Kit.Obj("TipMessages");
        tips.AddComponent<TweenAlpha>();
        Kit.Obj("Label", Kit.Obj("Background", tips)).AddComponent<UILabel>();
        GameObject center = Part(null, "Center");
        center.AddComponent<ToggleObjectGroup>();
        GameObject ask = Kit.Obj("AskForTips", center);
        Kit.Obj("Question", ask).AddComponent<UILabel>().text = "Would you like tips while you play?";
        // Yes sends EnableObject with the parm "none" to the Center object.
        Button(ask, "YesButton", "Yes", "Center", "EnableObject").GetComponent<UIFindAndSendMessageOnClick>().parm = "none";
        // No also tells the objectives, which complete the two that only the tips complete.
        UIFindAndSendMessageOnClick no = Button(ask, "NoButton", "No", "Tutorial", "OnDisableTips").AddComponent<UIFindAndSendMessageOnClick>();
        no.objectName = "TownCenter";
        no.message = "OnDisableTips";
        no.parm = "";
        ask.SetActive(false);
        GameObject kegCam = Kit.Obj("KegKillCam", hud);
        kegCam.AddComponent<UILabel>().text = "Keg kill!";
        kegCam.SetActive(false);

        // Achievements() builds a new array on each call, so this master and the main menu's
        // master do not share entries.
        Kit.Obj("AchievementMaster").AddComponent<AchievementMaster>().achievements = Achievements();
    }

    static MobSpawner.WaveMob WaveMob(GameObject prefab, int weight, int minWaveNum) {
        MobSpawner.WaveMob w = new MobSpawner.WaveMob();
        w.mobPrefab = prefab;
        w.weight = weight;
        w.minWaveNum = minWaveNum;
        return w;
    }

    /// <summary>
    /// The building defaults to an empty string and the level to 0 for objectives that name no
    /// building.
    /// </summary>
    static Objectives.ObjectiveItem Objective(string title, Objectives.ObjectiveItem.Actions action, float amount, string building = "", int level = 0) {
        Objectives.ObjectiveItem o = new Objectives.ObjectiveItem();
        o.title = title;
        o.action = action;
        o.amount = amount;
        o.buildingName = building;
        o.level = level;
        return o;
    }

    // The victory window: the rows VictoryStats fills and the four buttons.
    static GameObject VictoryWindow(GameObject windows) {
        GameObject window = Kit.Obj("VictoryWindow", windows);
        window.AddComponent<WMRegisterObject>();
        Kit.Obj("Title", window).AddComponent<UILabel>().text = "Victory!";
        string[] rows = {
            "Player/Deaths", "Player/Goblins", "Player/Orcs", "Player/Trolls", "Player/Animals", "Player/Totals",
            "Player/Bow", "Player/Sword", "Player/Keg", "Player/Unarmed",
            "Villagers/Animals", "Villagers/Goblins", "Villagers/Orcs", "Villagers/Trolls", "Villagers/Totals", "Villagers/Deaths",
            "Coins", "Time", "Waves", "Structures/Totals",
            "Total/Animals", "Total/Goblins", "Total/Orcs", "Total/Trolls", "Total/Deaths", "Total/Totals",
        };
        foreach (string row in rows) {
            // Each "/" in a row starts a deeper child. "Player/Deaths" yields Player under the
            // window and Deaths under Player, and the label goes on the last one.
            string[] names = row.Split('/');
            GameObject parent = window;
            // Part finds a child already made by an earlier row, so all "Player/..." rows share
            // one Player object. A single name like "Coins" sits directly under the window.
            foreach (string name in names) parent = Part(parent, name);
            parent.AddComponent<UILabel>();
        }
        Button(window, "EndlessButton", "Continue (endless)", "TownCenter", "EndlessMode");
        Button(window, "RestartButton", "Restart", "TownCenter", "OnRestartMap");
        Button(window, "MainMenuButton", "Main menu", "TownCenter", "OnMainMenu");
        Button(window, "QuitButton", "Exit", "TownCenter", "OnExitGame");
        // VictoryStats is added only after all of its rows exist.
        window.AddComponent<VictoryStats>();
        window.SetActive(false);
        return window;
    }

    // A button that sends a message to the object found by name.
    static GameObject Button(GameObject parent, string name, string text, string target, string message) {
        GameObject b = Kit.Obj(name, parent);
        b.AddComponent<UIButton>();
        UIFindAndSendMessageOnClick send = b.AddComponent<UIFindAndSendMessageOnClick>();
        send.objectName = target;
        send.message = message;
        send.parm = "";
        // An empty text leaves the button without a Label child.
        if (text != "") Kit.Obj("Label", b).AddComponent<UILabel>().text = text;
        return b;
    }

    // The child of that name, made if the scene has none yet (parent null: a root).
    static GameObject Part(GameObject parent, string name) {
        // With a parent, the search path is the parent's scene path plus the name, e.g.
        // "Windows/VictoryWindow/Player". With a null parent, the name alone is searched as a
        // root.
        GameObject found = Host.FindPath(parent == null ? name : ScenePath(parent) + "/" + name);
        return found != null ? found : Kit.Obj(name, parent);
    }

    static string ScenePath(GameObject go) {
        Transform parent = go.transform.parent;
        // Walks up recursively until an object has no parent. That root's name comes first, and
        // each level is joined with "/".
        return parent == null ? go.name : ScenePath(parent.gameObject) + "/" + go.name;
    }

    // The six achievements the town center checks.
    static Achievement[] Achievements() {
        // Two achievements carry the map name "village" and a target of 1. The others have an
        // empty map name and numeric targets of 10000, 20, 1000 and 5.
        return new Achievement[] {
            Achievement("Location, Location, Location", "Build on every plot of the village", 1, "village", "achievement-builder"),
            Achievement("Ebenezer Scrooge", "Hold 10,000 coins", 10000, "", "achievement-coins"),
            Achievement("Popular man", "Reach a population of 20 without losing a villager", 20, "", "achievement-population"),
            Achievement("Indecisive", "Earn 1,000 coins selling buildings", 1000, "", "achievement-sell"),
            Achievement("Let there be light", "Light the night with 5 area lamps", 5, "", "achievement-light"),
            Achievement("Cartographer", "Find every secret of the village", 1, "village", "achievement-secrets"),
        };
    }

    static Achievement Achievement(string title, string description, float target, string map, string icon) {
        Achievement a = new Achievement();
        a.title = title;
        a.description = description;
        a.targetAmount = target;
        a.mapName = map;
        a.iconName = icon;
        return a;
    }
}
