using System;
using UnityEngine;

// The interface's part: the village's options window, help, music and ending, the "Intro" cutscene and the
// "sandbox" of animation rigs and movers.
public static partial class Scenes {

    static partial void RegisterInterface() {
        Host.RegisterScene("Intro", InterfaceScenes.Intro);
        Host.RegisterScene("sandbox", InterfaceScenes.Sandbox);
    }

    static partial void VillageInterface(GameObject town) {
        InterfaceScenes.Village();
    }
}

// The builders, in a class of their own so their helpers meet no other part's names.
static class InterfaceScenes {

    public static void Village() {
        // The main camera draws the world; the interface camera draws the NGUI layer.
        GameObject.Find("Main Camera").GetComponent<Camera>().cullingMask = ~(1 << LayerMask.NameToLayer("NGUI"));
        GameObject.Find("SFXObject").GetComponent<SFX>().WindowOpen = Kit.Clip("window-open", 0.5f);
        GameObject music = Music();

        GameObject ui = Interface("Interface");
        ui.AddComponent<AutoHideCursor>();
        Label(ui, "Version", "").gameObject.AddComponent<VersionLabel>();
        Help(ui);

        // The village HUD is the wave timer (a double click starts the wave now) with the coins and population.
        VillageHUD hud = Label(GameObject.Find("HUD"), "VillageHUD", "").gameObject.AddComponent<VillageHUD>();
        hud.waveLabel = hud.GetComponent<UILabel>();
        hud.coinsLabel = Label(hud.gameObject, "Coins", "");
        hud.populationLabel = Label(hud.gameObject, "Population", "");

        GameObject menus = UI("Menus", ui);
        menus.AddComponent<ToggleObjectGroup>();
        GameObject open = Button(ui, "OptionsButton", "Options", menus, "EnableObject", "Options");
        open.AddComponent<ToolTipText>().text = "Music volume\\nand keys";

        GameObject options = UI("Options", menus);
        options.AddComponent<WMRegisterObject>();
        SendMessageOnEnable sound = options.AddComponent<SendMessageOnEnable>();
        sound.notifyObject = GameObject.Find("SFXObject");
        sound.function = "PlayUI";
        sound.text = ((int)SFX.Clips.WindowOpen).ToString();
        sound.variableType = SendMessageOnEnable.VarType.Int;
        options.SetActive(false);

        GameObject pages = UI("Pages", options);
        pages.AddComponent<ToggleObjectGroup>().first = "Sound";
        Button(options, "SoundTab", "Sound", pages, "EnableObject", "Sound").AddComponent<UIInputAxisButton>().isPositive = false;
        Button(options, "KeysTab", "Keys", pages, "EnableObject", "Keys").AddComponent<UIInputAxisButton>();
        foreach (UIInputAxisButton tab in options.GetComponentsInChildren<UIInputAxisButton>(true)) tab.button = "Horizontal";
        Button(options, "Close", "Close", menus, "EnableObject", "None").AddComponent<UIRBInputButton>().button = "Cancel";

        // The music slider: its label shows the volume, its value is saved as "MusicVolume" and sent to the music.
        GameObject page = UI("Sound", pages);
        GameObject slider = UI("MusicVolume", page);
        UISliderLabel percent = slider.AddComponent<UISliderLabel>();
        percent.label = Label(slider, "Label", "100%");
        percent.suffix = "%";
        UISavedSlider saved = slider.AddComponent<UISavedSlider>();
        saved.notifyObject = music;
        saved.func = "SetVolume";

        // The key map: a click on a row binds the next key pressed; Save (also the Select key) and Load.
        GameObject keys = UI("Keys", pages);
        keys.AddComponent<KeyMapMenu>();
        foreach (string button in new[] { "Game Help", "Build", "Powder Keg" }) {
            Button(keys, button.Replace(" ", ""), button, keys, "Listen", button);
        }
        UIRBInputButton save = Button(keys, "Save", "Save").AddComponent<UIRBInputButton>();
        save.button = "Select";
        save.recieverParentName = "Interface";
        save.recieverName = "Keys";
        save.callFunction = "SaveKeyMap";
        save.isOnClick = true;
        UIFindAndSendMessageOnClick load = Button(keys, "Load", "Load").AddComponent<UIFindAndSendMessageOnClick>();
        load.objectName = "Interface/Menus/Options/Pages/Keys";
        load.message = "LoadKeyMap";

        // The ending: the victory window starts its cutscene when it opens. The cutscene removes itself once its
        // message has faded (1 s, 4 s shown, 1 s fade), before its end would load Intro, and so leads back to the
        // window and its choices; its Skip (F10) still starts the game over.
        GameObject ending = Kit.Obj("Ending");
        GameObject cutscene = Cutscene(ending, "Intro", Shot(Message(ending, "Victory", "The village is safe, for now."), null, null, 4));
        ending.AddComponent<EnableCutscene>().cutsceneGO = cutscene;
        cutscene.AddComponent<AutoDestruct>().destroyTimeSecs = 6.5f;
        cutscene.SetActive(false);
        SendMessageOnEnable won = Host.FindPath("Windows/VictoryWindow").AddComponent<SendMessageOnEnable>();
        won.notifyObject = ending;
        won.function = "OnFTW";
        won.text = "won";
    }

    // Music with two calm tracks, a tense one with intro and outro, a battle one with an outro, and a heartbeat.
    static GameObject Music() {
        GameObject go = Kit.Obj("Music");
        MusicControl music = go.AddComponent<MusicControl>();
        Kit.Set(music, "musicTracksArray", new[] {
            Track(MusicControl.TrackType.ambient, null, Kit.Clip("village-day", 120), null),
            Track(MusicControl.TrackType.ambient, null, Kit.Clip("village-evening", 100), null),
            Track(MusicControl.TrackType.tense, Kit.Clip("tense-intro", 8), Kit.Clip("tense-loop", 40), Kit.Clip("tense-outro", 6)),
            Track(MusicControl.TrackType.battle, null, Kit.Clip("battle-drums", 60), Kit.Clip("battle-end", 5)),
        });
        Kit.Set(music, "playingTrackType", MusicControl.TrackType.ambient);
        AudioSource beat = Kit.Obj("Heartbeat", go).AddComponent<AudioSource>();
        beat.clip = Kit.Clip("heartbeat", 0.8f);
        beat.loop = true;
        return go;
    }

    static MusicControl.MusicTrack Track(MusicControl.TrackType type, AudioClip pre, AudioClip clip, AudioClip post) {
        MusicControl.MusicTrack t = new MusicControl.MusicTrack();
        t.type = type;
        t.preClip = pre;
        t.clip = clip;
        t.postClip = post;
        t.fadeVolume = pre != null;
        return t;
    }

    // The F1 help: three pages and the hint line, hidden until it opens.
    static void Help(GameObject ui) {
        GameObject help = UI("Help", ui);
        TutorialHelp tutorial = help.AddComponent<TutorialHelp>();
        help.AddComponent<TweenAlpha>().duration = 0.5f;
        tutorial.helpText = Label(help, "HelpText", "Any key: next page. Escape: close.").gameObject;
        tutorial.screensArray = new[] {
            Label(help, "Screen1", "Click a plot to build on it. Buildings cost coins and need villagers.").gameObject,
            Label(help, "Screen2", "Villagers work and pay coins each second. Keep them alive.").gameObject,
            Label(help, "Screen3", "Waves of goblins, orcs and trolls come. Fight them with your weapons and powder kegs.").gameObject,
        };
        foreach (Transform page in help.transform) page.gameObject.SetActive(false);
    }

    // The game's first scene: three shots with messages, cameras, music and toggled smoke, then the village.
    public static void Intro() {
        Kit.Obj("AudioListener");
        GameObject ui = Interface("UI");
        ui.GetComponentInChildren<Camera>().gameObject.AddComponent<NGUICameraFade>();
        ui.AddComponent<LogBuildVersion>();
        AudioSource theme = Kit.Obj("Theme").AddComponent<AudioSource>();
        theme.clip = Kit.Clip("intro-theme", 60);
        AudioSource horns = Kit.Obj("Horns").AddComponent<AudioSource>();
        horns.clip = Kit.Clip("war-horns", 12);
        GameObject smoke = Kit.Obj("Smoke", null, -30, 0, 60);
        GameObject birds = Kit.Obj("Birds", null, 10, 15, 20);

        CutsceneManager.Clip village = Shot(Message(ui, "Message1", "Bromville lies quiet at the edge of the forest."), View("Shot1", 0, 20, -40), theme, 4);
        village.fadeCameraIn = true;
        village.toggleOnStart = new[] { Toggle(birds, true) };
        CutsceneManager.Clip woods = Shot(Message(ui, "Message2", "But in the woods, goblins gather."), View("Shot2", -30, 8, 40), null, 4);
        woods.toggleObject = smoke;
        woods.toggleOnEnd = new[] { Toggle(birds, false) };
        woods.fadeCameraOut = true;
        CutsceneManager.Clip call = Shot(Message(ui, "Message3", "Build, fight, and defend the village!"), View("Shot3", 0, 30, -30), horns, 3);
        call.audioStart = 1;
        call.fadeCameraIn = true;
        Cutscene(null, "village", village, woods, call).GetComponent<CutsceneManager>().loadingScreen = Label(ui, "Loading", "Loading...").gameObject;
        foreach (GameObject go in new[] { smoke, birds, Recursive.Find(ui, "Loading") }) go.SetActive(false);
    }

    // A CutsceneManager with its fade and its Skip and Next buttons (hidden until F10), loading nextLevel at the end.
    static GameObject Cutscene(GameObject parent, string nextLevel, params CutsceneManager.Clip[] clips) {
        GameObject go = Kit.Obj("Cutscene", parent);
        CutsceneManager cutscene = go.AddComponent<CutsceneManager>();
        cutscene.nextLevel = nextLevel;
        cutscene.clips = clips;
        go.AddComponent<TweenAlpha>();
        string path = parent == null ? "Cutscene" : parent.name + "/Cutscene";
        foreach (string[] b in new[] { new[] { "Skip", "Skip" }, new[] { "Next", "NextScene" } }) {
            UIFindAndSendMessageOnClick click = Button(go, b[0], b[0]).AddComponent<UIFindAndSendMessageOnClick>();
            click.objectName = path;
            click.message = b[1];
            click.gameObject.SetActive(false);
        }
        return go;
    }

    static CutsceneManager.Clip Shot(GameObject message, GameObject camera, AudioSource audio, float timeout) {
        CutsceneManager.Clip clip = new CutsceneManager.Clip();
        clip.message = message;
        clip.camera = camera != null ? camera.transform : null;
        clip.audio = audio;
        clip.timeout = timeout;
        clip.toggleOnStart = new CutsceneManager.ObjectToggle[0];
        clip.toggleOnEnd = new CutsceneManager.ObjectToggle[0];
        return clip;
    }

    static CutsceneManager.ObjectToggle Toggle(GameObject go, bool on) {
        CutsceneManager.ObjectToggle t = new CutsceneManager.ObjectToggle();
        t.go = go;
        t.isEnable = on;
        return t;
    }

    static GameObject Message(GameObject ui, string name, string text) {
        GameObject go = Label(ui, name, text).gameObject;
        go.AddComponent<TweenAlpha>();
        go.SetActive(false);
        return go;
    }

    static GameObject View(string name, float x, float y, float z) {
        GameObject go = Kit.Obj(name, null, x, y, z);
        go.transform.LookAt(Vector3.zero);
        go.AddComponent<Camera>();
        go.SetActive(false);
        return go;
    }

    // A UI root on the NGUI layer with the camera that draws it.
    static GameObject Interface(string name) {
        GameObject root = UI(name, null);
        GameObject cam = UI("Camera", root);
        cam.AddComponent<Camera>().cullingMask = 1 << LayerMask.NameToLayer("NGUI");
        cam.AddComponent<UICamera>();
        return root;
    }

    static GameObject UI(string name, GameObject parent) {
        return Kit.Obj(name, parent, null, "NGUI");
    }

    static UILabel Label(GameObject parent, string name, string text) {
        UILabel label = UI(name, parent).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    static GameObject Button(GameObject parent, string name, string caption) {
        GameObject go = Label(parent, name, caption).gameObject;
        go.AddComponent<UIButton>();
        return go;
    }

    // A button that sends text to function on notify when clicked.
    static GameObject Button(GameObject parent, string name, string caption, GameObject notify, string function, string text) {
        GameObject go = Button(parent, name, caption);
        ButtonMessageString click = go.AddComponent<ButtonMessageString>();
        click.notifyObject = notify;
        click.function = function;
        click.textString = text;
        return go;
    }

    // The sandbox: a keyboard rig, movers on a Rigidbody, a legacy-clip walker sent by clicks, idle
    // variations, a ragdoll taking over a body, and the small helpers.
    public static void Sandbox() {
        Kit.Ground(200, 20);

        // Heldric: AIMaster reads the keys into his Animator, whose "attack" bool enters the sword attack; his voice
        // and footsteps play their clips; the attack's event OnMeleeHit pushes the dummy and leaves a short-lived spark.
        GameObject rig = Kit.Obj("Heldric", null, "Untagged", "Agents");
        Animator heldric = rig.AddComponent<Animator>();
        heldric.AddState("movement.locomotion", "idle", 1);
        heldric.AddState("movement.attackSword", "attack", 1);
        heldric.EnterWhile("movement.attackSword", "attack");
        heldric.AddEvent("movement.attackSword", "OnMeleeHit", 0.5f);
        rig.AddComponent<AIMaster>();
        rig.AddComponent<AudioSource>();
        rig.AddComponent<ToonAudio>().clips.die = new[] { Kit.Clip("heldric-die", 1.5f) };
        Footsteps steps = rig.AddComponent<Footsteps>();
        steps.footStepClips = new[] { Kit.Clip("step-grass1", 0.3f), Kit.Clip("step-grass2", 0.3f) };
        steps.footStepAudioSource = Kit.Obj("Feet", rig).AddComponent<AudioSource>();
        GameObject dummy = Kit.Obj("Dummy", null, 0, 0, 2);
        Kit.Box(dummy, 1, 2, 1).center = new Vector3(0, 1, 0);
        dummy.AddComponent<Rigidbody>().mass = 20;
        ChildHeldric sword = rig.AddComponent<ChildHeldric>();
        sword.dummy = dummy;
        sword.hitAudioClip = Kit.Clip("sword-hit", 0.4f);
        sword.hitFXprefab = Kit.Obj("HitFX");
        sword.hitFXprefab.AddComponent<AutoDestruct>().destroyTimeSecs = 1;
        Host.MakePrefab(sword.hitFXprefab);

        // A cart driven to a point by AIMove, with a marker that sticks to it.
        GameObject cart = Kit.Obj("Cart", null, "Untagged", "Agents");
        cart.transform.position = new Vector3(-10, 0, 0);
        Kit.Box(cart, 1, 1, 2).center = new Vector3(0, 0.5f, 0);
        cart.AddComponent<AIMove>();
        Kit.Obj("Marker").AddComponent<StickToObject>().stickTransform = cart.transform;

        // A walker moved by AIMovement, its Animator kept in step by SyncMecanim.
        GameObject walker = Kit.Obj("Walker", null, "Untagged", "Agents");
        walker.transform.position = new Vector3(10, 0, 0);
        Kit.Box(walker, 1, 2, 1).center = new Vector3(0, 1, 0);
        walker.AddComponent<Rigidbody>().mass = 40;
        walker.AddComponent<SyncMecanim>();
        walker.AddComponent<AIMovement>();

        // A villager with legacy clips, sent where the Terrain is clicked.
        GameObject toon = Kit.Obj("Toon", null, "Untagged", "Agents");
        toon.transform.position = new Vector3(0, 0, -8);
        Animation clips = toon.AddComponent<Animation>();
        foreach (AnimationClip c in new[] { new AnimationClip("idle", 2), new AnimationClip("walk", 1), new AnimationClip("run", 0.8f),
                                             new AnimationClip("attack", 1), new AnimationClip("hit", 0.5f), new AnimationClip("die", 1.5f) }) {
            clips.AddClip(c, c.name);
        }
        toon.AddComponent<SetAniState>();
        toon.AddComponent<NavMeshAgent>();
        toon.AddComponent<NavmeshToClick>();

        // An idler that now and then plays one of its variations.
        GameObject idler = Kit.Obj("Idler", null, 6, 0, 6);
        Animator idles = idler.AddComponent<Animator>();
        idles.AddState("idle", "idle", 2);
        idles.AddState("wave", "", 1.5f);
        idles.AddState("stretch", "", 2.5f);
        idler.AddComponent<RandomAnimation>().clipNames = new[] { "wave", "stretch" };

        // A dying body and the ragdoll that takes its place.
        GameObject corpse = Kit.Obj("Corpse", null, -6, 0, 6);
        Kit.Art(Kit.Obj("Body", corpse)).materials = new[] { new Material("skin"), OutlineMaterial() };
        corpse.AddComponent<Rigidbody>().isKinematic = true;
        GameObject ragdoll = Kit.Obj("Ragdoll", null, -6, 0, 6);
        Kit.Art(Kit.Obj("Body", ragdoll)).enabled = false;
        ragdoll.AddComponent<Rigidbody>();
        RagdollSync sync = ragdoll.AddComponent<RagdollSync>();
        sync.syncObjectTransform = corpse.transform;
        sync.armature = Kit.Obj("Armature", ragdoll);

        // A turntable, a fountain with a random water loop and birds that call every 4 s.
        Kit.Obj("Turntable", null, 0, 0, 10).AddComponent<RotateY>();
        GameObject fountain = Kit.Obj("Fountain", null, 8, 0, -6);
        AudioSource water = fountain.AddComponent<AudioSource>();
        water.loop = true;
        fountain.AddComponent<RandomClip>()._audioClips.AddRange(new[] { Kit.Clip("water1", 6), Kit.Clip("water2", 7) });
        DelayedSoundClip call = Kit.Obj("Birds", null, 0, 12, 20).AddComponent<DelayedSoundClip>();
        call.sound = Kit.Clip("bird-call", 1.2f);
        call.delay = 4;
        call.loop = true;
    }

    static Material OutlineMaterial() {
        Material m = new Material("outline");
        m.shader = Shader.Find("Outlined/NewOutline");
        return m;
    }
}

// The options window's key page, which src/ leaves to a menu it does not have: each row shows RBInput's key for its
// button, a click on a row binds the next key pressed to that button, and Save/Load reach RBInput's key map.
public class KeyMapMenu : MonoBehaviour {
    string listening;

    void OnEnable() {
        Refresh();
    }

    void Listen(string button) {
        listening = button;
    }

    void Update() {
        if (listening == null || !Input.anyKeyDown) return;
        foreach (KeyCode key in Enum.GetValues(typeof(KeyCode))) {
            if (key != KeyCode.None && Input.GetKeyDown(key)) {
                RBInput.RemapButtonSlot(listening, 0, key);
                listening = null;
                Refresh();
                return;
            }
        }
    }

    void SaveKeyMap() {
        RBInput.SaveKeyMap();
    }

    void LoadKeyMap() {
        RBInput.LoadKeyMap();
        Refresh();
    }

    void Refresh() {
        foreach (ButtonMessageString row in GetComponentsInChildren<ButtonMessageString>(true)) {
            row.GetComponent<UILabel>().text = RBInput.GetButtonText(row.textString);
        }
    }
}
