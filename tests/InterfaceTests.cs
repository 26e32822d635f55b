/*
 * Exercises the game's interface, sound, input and window rules by driving scenes through Host and
 * Play: a test loads a scene, steps frames or seconds, feeds in keys, axes, mouse and clicks, then
 * checks objects, labels, animators, audio sources and saved preferences. Every log line goes into
 * a shared list while a test runs, and most tests end by failing on any line that mentions an
 * error or exception. Dispose puts the logger, the default buttons and the saved key map back, so
 * a remap in one test does not carry over into the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

// The interface's jobs through the village, Intro and sandbox scenes, then RBInput's and WindowManager's rules.
public class InterfaceTests : IDisposable {
    /// <summary>
    /// Path prefix of the options window, joined to the page, tab and button names that the tests
    /// click.
    /// </summary>
    const string Options = "Interface/Menus/Options";
    /// <summary>
    /// Collects every line logged during one test so NoErrorLine can scan it afterwards.
    /// </summary>
    readonly List<string> log = new List<string>();

    /// <summary>
    /// Sends Host's log into the list before any scene is loaded, so startup messages are caught
    /// too.
    /// </summary>
    public InterfaceTests() {
        Host.log = log.Add;
    }

    /// <summary>
    /// Restores console logging, rebuilds the default buttons and empties the saved KeyMap, because
    /// several tests remap or save keys.
    /// </summary>
    public void Dispose() {
        Host.log = Console.WriteLine;
        RBInput.RemoveAllButtons();
        RBInput.DefaultButtons();
        PlayerPrefs.SetString("KeyMap", "");
    }

    static GameObject Find(string path) {
        return Host.FindPath(path);
    }

    /// <summary>
    /// Waits one frame after the click so the clicked window or tab has updated before the test
    /// checks it.
    /// </summary>
    static void Click(string path) {
        UICamera.Click(Find(path));
        Host.Frame();
    }

    // Down for a frame, up the next.
    static void Key(KeyCode key) {
        Host.Press(key);
        Host.Frame();
        Host.Frame();
    }

    /// <summary>
    /// Matches substrings, so any logged line that contains the word Error or Exception anywhere
    /// fails the test, not only lines logged as errors.
    /// </summary>
    void NoErrorLine() {
        Assert.DoesNotContain(log, l => l.Contains("Error") || l.Contains("Exception"));
    }

    /// <summary>
    /// Rebinds Game Help from F1 to F2 on the keys page and saves it. It then shows that Load
    /// brings back the saved key, and that a fresh start reads the saved map.
    /// </summary>
    [Fact]
    public void KeyRemappedInTheOptionsIsSavedAndReadOnTheNextStart() {
        Play.Scene("village");
        Host.Frame();
        Click("Interface/OptionsButton");
        Click(Options + "/KeysTab");
        UILabel help = Play.Get<UILabel>(Options + "/Pages/Keys/GameHelp");
        Assert.Equal("F1", help.text);
        Click(Options + "/Pages/Keys/GameHelp");
        Key(KeyCode.F2);
        Assert.Equal("F2", help.text);
        // KeyCode.F2 is 283, so the saved map stores each key under its integer code after the
        // button's name.
        Key(KeyCode.Return);   // Save's key
        Assert.Contains("Game Help:283", PlayerPrefs.GetString("KeyMap"));
        // Rebinding to F3 without saving lets the test check that Load puts back the stored F2
        // rather than keeping the unsaved key.
        Click(Options + "/Pages/Keys/GameHelp");
        Key(KeyCode.F3);
        Click(Options + "/Pages/Keys/Load");
        Assert.Equal("F2", help.text);
        Key(KeyCode.Escape);   // Close's key
        Assert.False(Find(Options).activeSelf);

        // Clears the buttons held in memory, so the reloaded scene has to take its keys from the
        // saved map.
        RBInput.RemoveAllButtons();   // the next start
        Play.Scene("village");
        Host.Frame();
        Key(KeyCode.F1);
        Assert.False(Find("Interface/Help/HelpText").activeSelf);
        Key(KeyCode.F2);
        Assert.True(Find("Interface/Help/HelpText").activeSelf);
        // Stops the tutorial and waits out its close, so the test ends with the help panel closed.
        Play.Get<TutorialHelp>("Interface/Help").StopTutorial();
        Host.Run(0.6f);
        NoErrorLine();
    }

    [Fact]
    public void HelpOpensOnF1WhenNoWindowIsOpenStepsOnAnyKeyAndClosesOnCancel() {
        Play.Scene("village");
        Host.Frame();
        Key(KeyCode.F1);
        Assert.True(Find("Interface/Help/HelpText").activeSelf && Find("Interface/Help/Screen1").activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Key(KeyCode.Space);
        Assert.True(!Find("Interface/Help/Screen1").activeSelf && Find("Interface/Help/Screen2").activeSelf);
        Key(KeyCode.Escape);   // its release closes
        Host.Run(0.6f);
        // Once the close has finished, no active label is left anywhere under Help.
        Assert.Empty(Find("Interface/Help").GetComponentsInChildren<UILabel>(false));
        Assert.Equal(1f, Time.timeScale);
        Click("Interface/OptionsButton");
        // The options window is open here, so F1 is expected not to bring help up.
        Key(KeyCode.F1);
        Assert.False(Find("Interface/Help/HelpText").activeSelf);
        NoErrorLine();
    }

    [Fact]
    public void IntroPlaysItsShotsThenLoadsTheVillage() {
        Play.Scene("Intro");
        Host.Run(1.5f);
        Assert.True(Find("UI/Message1").activeSelf && Find("Shot1").activeSelf);
        Assert.True(Play.Get<AudioSource>("Theme").isPlaying);
        Assert.InRange(NGUICameraFade.fade, 0.4f, 0.6f);   // fading in at 1 a second since 1 s
        Key(KeyCode.F10);
        Click("Cutscene/Next");
        // After Next, the first message and shot are gone and the second shot shows with its
        // smoke.
        Host.Run(2);
        Assert.False(Find("UI/Message1").activeSelf || Find("Shot1").activeSelf);
        Assert.True(Find("UI/Message2").activeSelf && Find("Shot2").activeSelf && Find("Smoke").activeSelf);
        // Twelve more seconds are enough for the intro to run out and load the village.
        Host.Run(12);
        Assert.Equal("village", Application.loadedLevelName);
        Assert.Contains(log, l => l.EndsWith("Build version: 1.0.0"));
        NoErrorLine();
    }

    [Fact]
    public void EndingCutscenePlaysOnFTWAndSkipLoadsItsNextLevel() {
        Play.Scene("village");
        Host.Frame();
        Find("Ending").SendMessage("OnFTW");
        Host.Run(2);
        Assert.True(Find("Ending/Victory").activeSelf);
        Key(KeyCode.F10);
        Click("Ending/Cutscene/Skip");
        Host.Frame();
        Assert.Equal("Intro", Application.loadedLevelName);
        NoErrorLine();
    }

    [Fact]
    public void MusicFadesTracksTakesTheSliderVolumeAndAnswersItsKeys() {
        Play.Scene("village");
        Host.Run(1);
        MusicControl music = Play.Get<MusicControl>("Music");
        Assert.Equal(MusicControl.TrackType.ambient, music.GetCurrentTrackType());
        Click("Interface/OptionsButton");
        // Setting the slider while options are open changes the live volume at once; the
        // preference is only checked after Close.
        Find(Options + "/Pages/Sound/MusicVolume").SendMessage("SetValue", 0.5f);
        Assert.Equal(0.5f, music.currentVolume);
        Click(Options + "/Close");
        Assert.Equal(0.5f, PlayerPrefs.GetFloat("MusicVolume"));

        music.CrossFadeRandomTrack(MusicControl.TrackType.tense);
        // The tense track uses two sources: the "-fade" source plays the intro clip, and the plain
        // source plays the loop.
        AudioSource intro = Play.Get<AudioSource>("Music/tense-tense-loop-fade"), loop = Play.Get<AudioSource>("Music/tense-tense-loop");
        Assert.True(intro.isPlaying && intro.clip.name == "tense-intro");
        Host.Run(22);   // the loop starts once the intro has faded in and half of it has played
        // 0.45 sits just under the slider's 0.5, so the loop has reached about its full volume and
        // the intro source has stopped.
        Assert.True(loop.isPlaying && loop.volume > 0.45f);
        Assert.Single(music.GetComponentsInChildren<AudioSource>(false), s => s.isPlaying);
        Key(KeyCode.F10);
        // F10 silences every music source and leaves no current track; pressing it again restarts
        // the tense track from its intro.
        Assert.Equal(MusicControl.TrackType.none, music.GetCurrentTrackType());
        Assert.DoesNotContain(music.GetComponentsInChildren<AudioSource>(false), s => s.isPlaying);
        Key(KeyCode.F10);
        Assert.Equal("tense-intro", intro.clip.name);
        Assert.True(intro.isPlaying);

        AudioSource beat = Play.Get<AudioSource>("Music/Heartbeat");
        // Heartbeat takes the volume directly, and a volume of zero stops the beat.
        MusicControl.Heartbeat(0.4f);
        Assert.True(beat.isPlaying && beat.volume == 0.4f);
        MusicControl.Heartbeat(0);
        Assert.False(beat.isPlaying);
        Key(KeyCode.F11);
        // F11 switches off the interface camera, and F12 writes a screenshot-*.png file into
        // Host.dataPath.
        Assert.False(Play.Get<Camera>("Interface/Camera").enabled);
        Key(KeyCode.F12);
        Assert.NotEmpty(Directory.GetFiles(Host.dataPath, "screenshot-*.png"));
        NoErrorLine();
    }

    [Fact]
    public void MusicFadesALoopUnderItsOutroAndStaysSilentWhenMutedDuringAnIntro() {
        Play.Scene("village");
        Host.Run(1);
        MusicControl music = Play.Get<MusicControl>("Music");
        AudioSource drums = Play.Get<AudioSource>("Music/battle-battle-drums");
        music.CrossFadeRandomTrack(MusicControl.TrackType.battle);
        music.CrossFadeRandomTrack(MusicControl.TrackType.tense);
        Host.Run(1);
        Assert.True(drums.isPlaying);   // still fading under the outro
        Host.Run(8);   // the intro has faded in; its loop waits for half of it
        Key(KeyCode.F10);
        Host.Run(5);
        Assert.DoesNotContain(music.GetComponentsInChildren<AudioSource>(false), s => s.isPlaying);
        NoErrorLine();
    }

    [Fact]
    public void SandboxSoundsPlayAtTheirTimes() {
        Play.Scene("sandbox");
        Host.Frame();
        AudioSource water = Play.Get<AudioSource>("Fountain");
        Assert.True(water.isPlaying && water.clip.name.StartsWith("water"));
        ToonAudio voice = Play.Get<ToonAudio>("Heldric");
        // SayClip returns the length of the clip it starts, 1.5 s here, and returns 0 while the
        // previous line is still playing. Waiting 1.6 s, just past that length, lets it speak
        // again.
        Assert.Equal(1.5f, voice.SayClip(voice.GetDieClip()));
        Assert.Equal(0f, voice.SayClip(voice.GetDieClip()));   // voice lines never overlap
        Host.Run(1.6f);
        Assert.Equal(1.5f, voice.SayClip(voice.GetDieClip()));
        AudioSource feet = Play.Get<AudioSource>("Heldric/Feet");
        Assert.Null(feet.clip);
        Host.SetAxis("Vertical", 1);
        Host.Run(1);
        Host.SetAxis("Vertical", 0);
        Assert.StartsWith("step-grass", feet.clip.name);
        // The range is 0.35 to 0.5 scaled by 0.05, which is 0.0175 to 0.025.
        Assert.InRange(feet.volume, 0.35f * 0.05f, 0.5f * 0.05f);   // walking steps
        NoErrorLine();
    }

    [Fact]
    public void BirdsLoopingWithNoDelayCallOnceAFrameWithoutEnd() {
        Play.Scene("sandbox");
        Host.Frame();
        Play.Get<DelayedSoundClip>("Birds").delay = 0;
        Host.Run(5);   // past the 4 s wait already begun
        NoErrorLine();
    }

    [Fact]
    public void VoiceOnARootWithNoSourceOrDieClipPlaysAtItsPointAndTalksAgainOnceReactivated() {
        Play.Scene("sandbox");
        ToonAudio crier = new GameObject("Crier").AddComponent<ToonAudio>();
        Host.Frame();
        AudioClip call = new AudioClip("call", 2);
        Assert.Equal(2f, crier.PlayClip(call));
        Assert.Null(crier.GetDieClip());
        Assert.Equal(2f, crier.SayClip(call));
        // Turning the object off and on again lets SayClip return the full length a second time.
        // In the sandbox test, a second call made while speaking returned 0.
        crier.gameObject.SetActive(false);
        crier.gameObject.SetActive(true);
        Assert.Equal(2f, crier.SayClip(call));
        NoErrorLine();
    }

    [Fact]
    public void InterfaceHelpersShowTheirLabelsAndSendTheirMessages() {
        Play.Scene("village");
        Host.Frame();
        Assert.Equal("Version: 1.0.0", Play.Get<UILabel>("Interface/Version").text);
        Assert.False(Screen.showCursor);
        // Moving the mouse shows the cursor, and after 2.1 s without movement it is hidden again.
        Host.mousePosition = new Vector3(300, 300, 0);
        Host.Frame();
        Assert.True(Screen.showCursor);
        Host.Run(2.1f);
        Assert.False(Screen.showCursor);
        UICamera.Hover(Find("Interface/OptionsButton"));
        Assert.Equal("Music volume\nand keys", UITooltip.shownText);
        UICamera.Hover(null);
        Assert.Null(UITooltip.shownText);

        // Keeps the starting count, because the village may already have windows registered.
        float windows = WindowManager.count;
        Click("Interface/OptionsButton");
        Assert.Equal(windows + 1, WindowManager.count);
        Assert.True(Find(Options + "/Pages/Sound").activeSelf && !Find(Options + "/Pages/Keys").activeSelf);
        Host.SetAxis("Horizontal", 1);   // the right tab's input button
        Host.PressButton("Horizontal");
        Host.Run(0.06f);
        Host.SetAxis("Horizontal", 0);
        Assert.True(!Find(Options + "/Pages/Sound").activeSelf && Find(Options + "/Pages/Keys").activeSelf);
        Click(Options + "/Close");
        Assert.False(Find(Options).activeSelf);
        Assert.Equal(windows, WindowManager.count);
        NoErrorLine();
    }

    [Fact]
    public void SliderLabelShowsItsRangeCappedAtMaxOrTheCustomValueOfItsIndex() {
        Play.Scene("village");
        Click("Interface/OptionsButton");
        GameObject slider = Find(Options + "/Pages/Sound/MusicVolume");
        UISliderLabel label = slider.GetComponent<UISliderLabel>();
        slider.SendMessage("SetValue", 0.35f);
        Assert.Equal("35%", label.label.text);
        label.minValue = 20;
        label.maxValue = 90;
        slider.SendMessage("SetValue", 0.8f);
        Assert.Equal("90%", label.label.text);
        label.customValues = new[] { "Off", "Low", "High" };
        slider.SendMessage("SetValue", 0.9f);
        Assert.Equal("Low%", label.label.text);
        slider.SendMessage("SetValue", 1.0f);
        Assert.Equal("High%", label.label.text);
    }

    [Fact]
    public void RigAnswersTheKeysAndItsSwordPushesTheDummy() {
        Play.Scene("sandbox");
        Host.Frame();
        Animator anim = Play.Get<Animator>("Heldric");
        Transform heldric = anim.transform;
        Host.Hold(KeyCode.Space);
        Host.Frame();
        Assert.True(anim.GetBool("attack"));
        Host.Release(KeyCode.Space);
        Host.Frame();
        Assert.False(anim.GetBool("attack"));
        Key(KeyCode.H);
        Assert.True(anim.GetBool("isWorking"));
        Key(KeyCode.Delete);
        Assert.True(anim.GetBool("isDead"));
        Host.SetAxis("Vertical", 1);
        Host.Run(0.5f);
        Assert.Equal(Vector3.zero, heldric.position);   // the dead do not walk
        Key(KeyCode.Insert);
        Host.SetAxis("Horizontal", 1);
        Host.Run(1);
        Host.SetAxis("Vertical", 0);
        Host.SetAxis("Horizontal", 0);
        Assert.False(anim.GetBool("isDead"));
        // After a second of forward and right input the rig has sped up past 0.3, moved more than
        // one unit and turned more than 60 degrees.
        Assert.True(anim.GetFloat("speed") > 0.3f && heldric.position.magnitude > 1);
        Assert.True(heldric.eulerAngles.y > 60);

        // A melee hit pushes the Dummy's rigidbody and spawns a HitFX clone, which is gone again
        // within a second.
        Find("Heldric").SendMessage("OnMeleeHit");
        Host.Frame();
        Assert.True(Play.Get<Rigidbody>("Dummy").velocity.magnitude > 0.5f);
        Assert.NotNull(Find("HitFX(Clone)"));
        Host.Run(1);
        Assert.Null(Find("HitFX(Clone)"));
        NoErrorLine();
    }

    [Fact]
    public void MoversReachTheirPointsAndTheirClipsFollow() {
        Play.Scene("sandbox");
        Host.Frame();
        Vector3 cartTo = new Vector3(-10, 0, 10), walkerTo = new Vector3(10, 0, 15);
        Find("Cart").SendMessage("SetDestination", cartTo);
        Find("Walker").SendMessage("SetDestination", walkerTo);
        Host.mousePosition = new Vector3(512, 384, 0);   // the middle of the screen looks at the origin
        Host.Press(KeyCode.Mouse0);
        Host.Run(1);
        SetAniState toon = Play.Get<SetAniState>("Toon");
        Assert.Equal(ToonState.run, toon.toonState);
        Assert.True(Play.Get<Animator>("Walker").GetFloat("speed") > 0.1f);
        Host.Run(7);
        Transform cart = Find("Cart").transform;
        Assert.True(Vector3.Distance(cart.position, cartTo) < 0.3f);
        // The Marker is expected to sit exactly on the cart's position once the cart has arrived.
        Assert.Equal(cart.position, Find("Marker").transform.position);
        Assert.True(Vector3.Distance(Find("Walker").transform.position, walkerTo) < 2);
        Assert.True(Vector3.Distance(toon.transform.position, Vector3.zero) < 0.1f);
        Assert.Equal(ToonState.idle, toon.toonState);
        // attack_melee plays once; after 1.1 s the toon has gone back to idle.
        toon.SetState(ToonState.attack_melee);
        Assert.True(toon.animation.IsPlaying("attack"));
        Host.Run(1.1f);   // the attack plays once, then idle
        Assert.True(toon.animation.IsPlaying("idle"));
        NoErrorLine();
    }

    [Fact]
    public void RagdollTakesOverTheBodyAndIdlerReturnsFromItsVariations() {
        Play.Scene("sandbox");
        Host.Frame();
        Assert.Null(Find("Corpse"));
        Renderer body = Play.Get<Renderer>("Ragdoll/Body");
        Assert.True(body.enabled);
        Assert.Equal("Diffuse", Assert.Single(body.materials).shader.name);   // the outline is dropped

        Animator idler = Play.Get<Animator>("Idler");
        bool varied = false, back = false;
        // Steps up to 600 frames. varied is set once any frame is outside an idle-tagged state,
        // and back is set at the first idle frame after that, which ends the loop early.
        for (int i = 0; i < 600 && !back; i++) {
            Host.Frame();
            bool idle = idler.GetCurrentAnimatorStateInfo(0).IsTag("idle");
            varied |= !idle;
            back = varied && idle;
        }
        Assert.True(back);
        Host.Run(10);
        Assert.Null(Find("Ragdoll"));
        NoErrorLine();
    }

    [Fact]
    public void WindowManagerClosesTheLastUnregistersWithoutClosingAndCounts() {
        WindowManager windows = WindowManager.Instance;
        windows.UnRegisterAll();
        Assert.False(windows.CloseLast());
        GameObject a = new GameObject("A"), b = new GameObject("B");
        windows.Open(a);
        windows.Open(b);
        Assert.Equal(2, WindowManager.count);
        // Closing the last window deactivates b, which leaves a as the newest window; closing b
        // again returns false.
        Assert.True(windows.CloseLast());
        Assert.False(b.activeSelf);
        Assert.Same(a, windows.GetLastWindow());
        Assert.False(windows.Close(b));
        // UnRegister removes a but leaves it active, and a second UnRegister of the same object
        // returns false.
        Assert.True(windows.UnRegister(a));
        Assert.True(a.activeSelf);
        Assert.False(windows.UnRegister(a));
        Assert.Equal(0, WindowManager.count);
    }

    [Fact]
    public void KeyMapEditsFollowTheirRules() {
        RBInput.RemoveAllButtons();
        RBInput.DefaultButtons();
        RBInput.RemapButtonSlot("Select", 0, KeyCode.Space);   // overwrites
        RBInput.RemapButtonSlot("Select", 5, KeyCode.F);       // past the end: appended
        RBInput.RemapButtonSlot("Nothing", 0, KeyCode.F);      // unknown: ignored
        RBInput.AddButton("Select", KeyCode.E, KeyCode.G);     // E is there already
        Assert.Equal(new[] { KeyCode.Space, KeyCode.E, KeyCode.F, KeyCode.G }, RBInput.GetButtonKeyCodes("Select"));
        // Removing particular keys keeps the rest; RemoveButton with no keys drops the whole
        // button, and its text then reads None.
        RBInput.RemoveButton("Select", KeyCode.E, KeyCode.F);
        Assert.Equal(new[] { KeyCode.Space, KeyCode.G }, RBInput.GetButtonKeyCodes("Select"));
        RBInput.RemoveButton("Select");
        Assert.DoesNotContain("Select", RBInput.GetButtonsArray());
        Assert.Equal("None", RBInput.GetButtonText("Select"));
        Assert.Equal("1", RBInput.GetButtonText("Weapon Unarmed"));
        Assert.Equal("Mouse left click", RBInput.GetButtonText("Move"));
        // Of several keys, the button's text shows the first, and FindButton finds the button from
        // any of its keys.
        RBInput.RemapButtons("Build", KeyCode.N, KeyCode.M);
        Assert.Equal("N", RBInput.GetButtonText("Build"));
        Assert.Equal("Build", RBInput.FindButton(KeyCode.M));
    }

    [Fact]
    public void KeyMapSavesButtonsWithKeysAndLoadsThemOverTheDefaults() {
        Play.Scene("sandbox");
        RBInput.RemoveAllButtons();
        RBInput.AddButton("Select", KeyCode.Return, KeyCode.E);
        RBInput.AddButton("Empty");
        RBInput.AddButton("Build", KeyCode.N);
        RBInput.SaveKeyMap();
        Assert.Equal("Select:13|101,Build:110", PlayerPrefs.GetString("KeyMap"));
        RBInput.RemoveAllButtons();
        RBInput.DefaultButtons();
        // Loading replaces only the buttons in the string: Build becomes N alone, while Cancel
        // keeps its default Escape.
        RBInput.LoadKeyMap();
        Assert.True(RBInput.isLoaded);
        Assert.Equal(new[] { KeyCode.N }, RBInput.GetButtonKeyCodes("Build"));
        Assert.Equal(new[] { KeyCode.Escape }, RBInput.GetButtonKeyCodes("Cancel"));
        // A key given by name rather than by number makes LoadKeyMap throw FormatException.
        PlayerPrefs.SetString("KeyMap", "Build:B");
        Assert.Throws<FormatException>(() => RBInput.LoadKeyMap());
    }

    [Fact]
    public void AxisEasesTowardItsButtonsAndRecentresOnlyWithAutoCenter() {
        Play.Scene("sandbox");
        RBInput.RemoveAllButtons();
        RBInput.DefaultButtons();
        Host.Hold(KeyCode.D);
        Host.Frame();
        Assert.Equal(0.1f, RBInput.GetAxis("Horz"), 4);   // smooth 5 x 0.02 s of the way to 1
        Assert.Equal(0.19f, RBInput.GetAxis("Horz"), 4);
        Host.Hold(KeyCode.A);
        Host.Frame();
        Assert.Equal(0.171f, RBInput.GetAxis("Horz"), 4);   // both held: toward the centre
        Host.Release(KeyCode.A);
        Host.Release(KeyCode.D);
        Host.Frame();
        Assert.Equal(0.1539f, RBInput.GetAxis("Horz"), 4);
        // With auto-centre off, the axis keeps 0.1539 even though no key is held.
        RBInput.ModifyAxis("Horz", 5, false);
        Assert.Equal(0.1539f, RBInput.GetAxis("Horz"), 4);
        // Adding the axis again starts it from zero, and an unknown axis reads as zero.
        RBInput.AddAxis("Horz", "Left", "Right");
        Assert.Equal(0f, RBInput.GetAxis("Horz"));
        Assert.Equal(0f, RBInput.GetAxis("Nothing"));
    }

    [Fact]
    public void MusicVolumeSetInTheOptionsIsWrittenAtQuitAndReadOnTheNextStart() {
        Play.Scene("village");
        Host.Frame();
        Click("Interface/OptionsButton");
        Find(Options + "/Pages/Sound/MusicVolume").SendMessage("SetValue", 0.35f);
        Host.End();   // quit with the options open
        Assert.Contains("MusicVolume\t0.35", File.ReadAllText(Path.Combine(Host.dataPath, "PlayerPrefs.txt")));
        Play.Scene("village");   // the next start
        Host.Run(3);
        Assert.Equal(0.35f, MusicControl.Instance.currentVolume);
        Click("Interface/OptionsButton");
        Assert.Equal("35%", Play.Get<UILabel>(Options + "/Pages/Sound/MusicVolume/Label").text);
        NoErrorLine();
    }

    [Fact]
    public void HoldingSpaceEntersTheSwordAttackWhoseHitPushesTheDummy() {
        Play.Scene("sandbox");
        Host.Frame();
        Host.Hold(KeyCode.Space);
        Host.Run(0.2f);
        Assert.True(Play.Get<Animator>("Heldric").GetCurrentAnimatorStateInfo(0).IsTag("attack"));
        Assert.Equal(Vector3.zero, Play.Get<Rigidbody>("Dummy").velocity);
        Host.Run(0.4f);
        Host.Release(KeyCode.Space);
        Assert.True(Play.Get<Rigidbody>("Dummy").velocity.z > 0.5f);
        NoErrorLine();
    }

    [Fact]
    public void AButtonLeftWithNoKeysShowsNoneOnTheKeysPage() {
        Play.Scene("village");
        Host.Frame();
        RBInput.RemoveButton("Powder Keg", KeyCode.V);
        Click("Interface/OptionsButton");
        Click(Options + "/KeysTab");
        Assert.Equal("None", Play.Get<UILabel>(Options + "/Pages/Keys/PowderKeg").text);
        NoErrorLine();
    }

    [Fact]
    public void AKeyButtonThatCallsOnClickOnItsPressCallsOncePerPressAndRelease() {
        Play.Scene("village");
        Host.Frame();
        Play.Get<UIRBInputButton>("HUD/BuildButton").condition = UIRBInputButton.ButtonCondition.ButtonDown;
        Key(KeyCode.B);
        Assert.True(Play.Get<ShowPlots>("Plots").isShown);
        NoErrorLine();
    }

    [Fact]
    public void ArrowAndLetterKeysSwitchTheOptionsTabsThroughTheHorizontalButton() {
        Play.Scene("village");
        Host.Frame();
        Click("Interface/OptionsButton");
        Key(KeyCode.RightArrow);
        Assert.True(Find(Options + "/Pages/Keys").activeSelf);
        Key(KeyCode.A);
        Assert.True(Find(Options + "/Pages/Sound").activeSelf);
        NoErrorLine();
    }

    [Fact]
    public void F11SwitchesTheScreenLogoWhileTheInterfaceIsHidden() {
        Play.Scene("village");
        Host.Frame();
        ScreenLogo logo = Camera.main.GetComponent<ScreenLogo>();
        Assert.False(logo.enabled);
        Key(KeyCode.F11);
        Assert.True(logo.enabled);
        Key(KeyCode.F11);
        Assert.False(logo.enabled);
    }

    [Fact]
    public void TypedCommandsGoOnPastANullStartWhatTheyPickAndLeaveTheHoverWithTheMouse() {
        StringWriter output = new StringWriter();
        Commands commands = new Commands(output);
        Play.Scene("village");
        Host.Frame();
        commands.Run("get Plots/Plot1 Plot.plotBuilding.name");
        Assert.Equal("plotBuilding is null: Plot.plotBuilding.name", output.ToString().Trim());
        commands.Run("key B");
        commands.Run("pick Plots/Plot1");
        // key B shows the plots first, so picking Plot1 opens the build window.
        Assert.True(Find("Windows/BuildWindow").activeSelf);
        commands.Run("hover Interface/OptionsButton");
        commands.Run("mouse 500 300");
        Assert.Null(UICamera.hoveredObject);
        NoErrorLine();
    }

    [Fact]
    public void VictoryPlaysTheEndingThenLeavesTheWindowsChoicesOpen() {
        Play.Scene("village");
        Host.Frame();
        Objectives o = Play.Get<Objectives>("TownCenter");
        for (int i = 0; i < 7; i++) o.CompleteObjective(i);
        Host.Run(2);
        Assert.True(Find("Ending/Victory").activeSelf);
        Host.Run(8);
        Assert.Equal("village", Application.loadedLevelName);
        Assert.False(Find("Ending/Victory").activeSelf);
        Click("Windows/VictoryWindow/EndlessButton");
        // The cutscene's own windows are gone with it, so build mode opens again.
        Assert.Equal(0, WindowManager.Instance.GetWindowCount());
        NoErrorLine();
    }

    [Fact]
    public void VillageHUDShowsTheTownAndADoubleClickOnTheWaveTimerStartsTheWave() {
        Play.Scene("village");
        Host.Run(2);
        TownCenter town = TownCenter.Instance;
        MobSpawner spawner = Play.Get<MobSpawner>("MobMaster");
        GameObject timer = Find("HUD/VillageHUD");
        // The label reads like "178s"; the trailing s is trimmed before parsing, and two seconds
        // into a 180 s wait it falls between 176 and 179.
        Assert.InRange(int.Parse(timer.GetComponent<UILabel>().text.TrimEnd('s')), 176, 179);   // first wave at 180 s
        Assert.Equal("3/0", Play.Get<UILabel>("HUD/VillageHUD/Population").text);
        Assert.Equal(town.coins + " (+0)", Play.Get<UILabel>("HUD/VillageHUD/Coins").text);

        int coins = town.coins, total = town.totalCoins;
        UICamera.Click(timer);
        Assert.Equal(coins, town.coins);   // one click does nothing
        UICamera.Click(timer);
        int bonus = town.coins - coins;
        Assert.True(bonus > 0);
        Assert.Equal(total + bonus, town.totalCoins);
        // The coins label shows the current coins followed by the last bonus in brackets.
        Assert.Equal(town.coins + " (+" + bonus + ")", Play.Get<UILabel>("HUD/VillageHUD/Coins").text);
        Host.Run(1.1f);
        Assert.True(spawner.IsSpawning);
        Assert.Equal("0s", timer.GetComponent<UILabel>().text);
        NoErrorLine();
    }
}
