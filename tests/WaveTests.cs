/*
 * Drives the village scene through scripted frames to check the wave spawner, objective list,
 * tutorial, victory window, kill camera, map camera, achievements and music. Each test loads a
 * scene, fetches components by object path, advances simulated time with Host.Frame or Host.Run,
 * then asserts on component fields, UI labels and static flags. The helpers above the tests are
 * shared: LiveWeight sums living mobs by weight, EndWave forces the running wave to expire, and
 * SetObjectives replaces the town's objective list. Run lengths such as 1.1 or 2.1 seconds are
 * picked to cross one or two of the once-a-second ticks the scripts check on.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class WaveTests {
    static MobSpawner Spawner() { return Play.Get<MobSpawner>("MobMaster"); }
    static Objectives Goals() { return Play.Get<Objectives>("TownCenter"); }

    /// <summary>
    /// Walks every Health under the Mobs object, skips dead ones and weights the rest by name
    /// prefix: Goblin 1, Orc 3, anything else 5. For example, five live goblins and one live orc
    /// give 5 + 3 = 8.
    /// </summary>
    static int LiveWeight() {
        int weight = 0;
        foreach (Health h in Host.FindPath("Mobs").GetComponentsInChildren<Health>()) {
            if (!h.isDead) weight += h.name.StartsWith("Goblin") ? 1 : h.name.StartsWith("Orc") ? 3 : 5;
        }
        return weight;
    }

    // Ends the running wave at the spawner's next once-a-second tick.
    static void EndWave(MobSpawner s) {
        // Backdating the wave start by waveDuration plus one extra second puts the wave's end in
        // the past, and the 1.1-second run crosses one tick so the spawner acts on it.
        s.SetNextWaveTime(Time.time - s.waveDuration - 1);
        Host.Run(1.1f);
    }

    /// <summary>
    /// Builds one item per given action, in order, titled with the enum name and asking for amount
    /// 1 of a level-1 Tent, so currentID indexes these items and not the scene's own list.
    /// </summary>
    static void SetObjectives(params Objectives.ObjectiveItem.Actions[] actions) {
        Objectives o = Goals();
        o.objectiveList = new List<Objectives.ObjectiveItem>();
        foreach (Objectives.ObjectiveItem.Actions a in actions) {
            Objectives.ObjectiveItem item = new Objectives.ObjectiveItem();
            item.title = a.ToString();
            item.action = a;
            item.amount = 1;
            item.buildingName = "Tent";
            item.level = 1;
            o.objectiveList.Add(item);
        }
    }

    [Fact]
    public void WaveSpawnsToItsBudgetAndKillsFreeWeightAndPayCoins() {
        Play.Scene("village");
        MobSpawner s = Spawner();
        TownCenter town = Play.Get<TownCenter>("TownCenter");
        // One frame lets the scene's components run before the wave is forced.
        Host.Frame();
        s.SpawnNow();
        Host.Run(1.1f);
        Assert.True(TownCenter.isUnderAttack);
        // Only the goblins (weight 1) qualify during the first wave: five of them fill the budget of 5.
        Assert.Equal(5, s.MobCount);
        Assert.Equal(5, LiveWeight());
        int coins = town.coins;
        // Each killed goblin pays the coinValue of the first wave entry's prefab; with a coinValue
        // of 10, five kills add 50.
        s.KillAllMobs();
        Assert.Equal(0, s.MobCount);
        Assert.Equal(coins + 5 * s.waveMobArray[0].mobPrefab.GetComponent<AIMind>().coinValue, town.coins);
        // With the dead goblins no longer counted, the spawner refills the free budget back to
        // five within two ticks.
        Host.Run(2.1f);
        Assert.Equal(5, s.MobCount);
    }

    [Fact]
    public void BudgetGrowsEachWaveAndLaterMobsJoin() {
        Play.Scene("village");
        MobSpawner s = Spawner();
        Host.Frame();
        s.SpawnNow();
        Host.Run(1.1f);
        // Ending the first wave moves the wave index to 1 and raises the budget from 5 to 8.
        EndWave(s);
        Assert.Equal(1, s.wave);
        Assert.Equal(8, s.maxWaveWeightValue);
        s.SpawnNow();
        // Only 3 weight is free, so the new spawn adds three goblins or one orc.
        Host.Run(2.1f);
        // The five goblins left from the first wave count against the new budget of 8.
        Assert.Equal(8, LiveWeight());
    }

    [Fact]
    public void AKilledPrePlacedEnemyOfALaterMapLeavesTheBudgetAsItWas() {
        Play.Scene("village");
        MobSpawner s = Spawner();
        Play.Get<TownCenter>("TownCenter").mapID = 2;
        // The start mob stands for an enemy placed on a later map, which reports its death to the spawner.
        GameObject mob = Play.Get<TutorialMapStart>("Tutorial").startMob;
        mob.GetComponent<Health>().dieNotify = s.gameObject;
        Host.Frame();
        // The 5000-point hit kills the mob before any wave, and the check below expects the first
        // wave to fill exactly the base budget of 5.
        mob.SendMessage("OnDamage", new Hit(5000));
        s.SpawnNow();
        Host.Run(1.1f);
        Assert.Equal(5, LiveWeight());
    }

    [Fact]
    public void StartingAPausedWaveNowAfterItsTimeCostsNoCoins() {
        Play.Scene("village");
        MobSpawner s = Spawner();
        TownCenter town = Play.Get<TownCenter>("TownCenter");
        Host.Frame();
        // With a 2-second delay and the spawner disabled, the 3-second run leaves the wave time
        // already passed, so the timer reads 0.
        s.startDelay = 2;
        s.Disable();
        Host.Run(3);
        int coins = town.coins;
        s.SpawnNow();   // as a double click on the wave timer, which shows 0s
        Assert.Equal(coins, town.coins);
    }

    [Fact]
    public void SpawnerStopPausesAtItsWaveCountUntilEnabled() {
        Play.Scene("village");
        MobSpawner s = Spawner();
        // The trailing none gives the list an item after the stop, so currentID can move to 1 once
        // the stop completes.
        SetObjectives(Objectives.ObjectiveItem.Actions.spawnerStop, Objectives.ObjectiveItem.Actions.none);
        Host.Frame();
        s.SpawnNow();
        Host.Run(1.1f);
        EndWave(s);
        // The end of the first wave completes spawnerStop, which disables the spawner.
        Assert.False(s.isEnabled);
        Host.Run(1.1f);
        Assert.Equal(1, Goals().currentID);
        // A due wave time alone does not start spawning while the spawner is disabled.
        s.SetNextWaveTime(Time.time);
        Host.Run(3);
        Assert.False(s.IsSpawning);
        // Spawning resumes where it paused, which sets the next wave startDelay away.
        s.Enable();
        Host.Run(1.1f);
        // Pulling the wave time to now skips the startDelay wait that Enable set up.
        s.SetNextWaveTime(Time.time);
        Host.Run(2.1f);
        Assert.True(s.IsSpawning);
    }

    [Fact]
    public void MobsStayLevelOneBeforeWaveThreeUnlessInChallengeMode() {
        Play.Scene("village");
        MobSpawner s = Spawner();
        // A budget of 200 spawns enough goblins to sample the level rolls.
        s.maxWaveWeightValue = 200;
        Host.Frame();
        s.SpawnNow();
        Host.Run(1.1f);
        foreach (AIMind m in Host.FindPath("Mobs").GetComponentsInChildren<AIMind>()) Assert.Equal(1, m.myLevel);

        // gameMode is static, so the finally block restores Normal for the tests that follow.
        CampaignMap.gameMode = CampaignMap.GameMode.Challenge;
        try {
            Play.Scene("village");
            s = Spawner();
            s.maxWaveWeightValue = 200;
            Host.Frame();
            s.SpawnNow();
            // One goblin a frame.
            Host.Run(4.5f);
            Assert.Equal(2, Goals().currentID);   // Challenge has no tips, so the guidance objectives are done
        } finally {
            CampaignMap.gameMode = CampaignMap.GameMode.Normal;
        }
        // Indexed directly by myLevel, so levels 1 to 5 fit and slot 0 stays unused.
        int[] levels = new int[6];
        foreach (AIMind m in Host.FindPath("Mobs").GetComponentsInChildren<AIMind>()) levels[m.myLevel]++;
        // At wave 0 a roll above 0.90 gives level 5 (10%), otherwise one above 0.80 gives 2 or 3 (18%).
        Assert.Equal(0, levels[4]);
        // The ranges are wide enough to absorb the random rolls, while level 4 must never appear
        // at wave 0.
        Assert.InRange(levels[5], 7, 35);
        Assert.InRange(levels[2] + levels[3], 18, 56);
        Assert.True(levels[2] > 0 && levels[3] > 0);
    }

    [Fact]
    public void ObjectivesCompleteByTheirActionsAndFlagTheList() {
        Play.Scene("village");
        MobSpawner s = Spawner();
        Objectives o = Goals();
        PlayerMaster player = Play.Get<PlayerMaster>("Player");
        SetObjectives(Objectives.ObjectiveItem.Actions.none, Objectives.ObjectiveItem.Actions.build,
            Objectives.ObjectiveItem.Actions.kegKills, Objectives.ObjectiveItem.Actions.waves, Objectives.ObjectiveItem.Actions.none);
        // Setting a baseline of 5 before the keg objective begins means it later needs a sixth
        // kill, not five.
        player.kegKills = 5;
        Host.Run(2);
        // A none objective does not complete by itself over two seconds, and nothing has changed
        // the list yet.
        Assert.Equal(0, o.currentID);
        Assert.False(o.isListChanged);

        // Marking one ahead of the current one does not move current.
        o.CompleteObjective(4);
        Assert.Equal(0, o.currentID);
        o.CompleteObjective(0);
        Assert.Equal(1, o.currentID);
        Assert.True(o.isListChanged);
        // Opening the objective window clears the changed flag.
        UICamera.Click(Host.FindPath("HUD/ObjectiveButton"));
        Assert.False(o.isListChanged);
        // The label marks completed items with the green colour tag and the current one with
        // yellow.
        Assert.Contains("[00FF00]none[-]\n[FFFF00]build[-]", Host.FindPath("Windows/ObjectiveList/List").GetComponent<UILabel>().text);

        Plot plot = Play.Get<Plot>("Plots/Plot1");
        plot.gameObject.SetActive(true);
        Host.Frame();
        // Building a Tent and reporting it finished meets the build objective's Tent at level 1.
        plot.Build(Resources.Load("Structures/Tent") as GameObject);
        TownCenter.Instance.OnFinishBuilt(plot);
        Host.Run(1.1f);
        Assert.Equal(2, o.currentID);

        // Keg kills count from when the objective began.
        Host.Run(1.1f);
        Assert.Equal(2, o.currentID);
        // One past the baseline of 5 meets the amount of 1.
        player.kegKills = 6;
        Host.Run(1.1f);
        Assert.Equal(3, o.currentID);

        // The wave objective at index 3 is current; index 4 was already marked at the start.
        s.SpawnNow();
        Host.Run(1.1f);
        EndWave(s);
        Host.Run(1.1f);
        // The wave objective completes, and current skips the one already complete: all are done.
        Assert.True(o.isAllCompleted);
        Assert.True(TownCenter.hasWon);
    }

    [Fact]
    public void LastObjectiveShowsVictoryWhoseButtonsContinueOrLeave() {
        Play.Scene("village");
        Objectives o = Goals();
        Host.Run(1);
        Spawner().Disable();
        // Completing indices 0 to 5 leaves the victory window hidden; only index 6 shows it. The
        // spawner is disabled so the wave count stays 0.
        for (int i = 0; i < 6; i++) o.CompleteObjective(i);
        Host.Run(1);
        GameObject window = Host.FindPath("Windows/VictoryWindow");
        Assert.False(window.activeSelf);
        o.CompleteObjective(6);
        Assert.True(window.activeSelf);
        // The tutorial's keg step slowed time a little; it is back to normal a second after.
        Host.Run(1.1f);
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal("0", Host.FindPath("Windows/VictoryWindow/Waves").GetComponent<UILabel>().text);
        // Allows one or two elapsed seconds, since frame timing varies.
        Assert.Matches("^0:00:0[12]$", Host.FindPath("Windows/VictoryWindow/Time").GetComponent<UILabel>().text);

        // Continuing in endless mode hides the window and turns the spawner back on.
        UICamera.Click(Host.FindPath("Windows/VictoryWindow/EndlessButton"));
        Assert.False(window.activeSelf);
        Assert.True(Spawner().isEnabled);

        // The window is reopened by hand to reach its main-menu button.
        window.SetActive(true);
        UICamera.Click(Host.FindPath("Windows/VictoryWindow/MainMenuButton"));
        Host.Run(0.1f);
        Assert.Equal("main-menu", Application.loadedLevelName);
    }

    [Fact]
    public void TutorialHintsEachStepAndCompletesTheFirstTwoObjectives() {
        Play.Scene("village");
        Objectives o = Goals();
        TownCenter town = Play.Get<TownCenter>("TownCenter");
        UILabel tip = Play.Get<UILabel>("TipMessages/Background/Label");
        Host.Run(1);
        // Killing the start mob begins the tutorial's guided steps.
        Play.Get<TutorialMapStart>("Tutorial").startMob.SendMessage("OnDamage", new Hit(5000));
        Host.Run(3);
        Assert.Equal(1, o.currentID);
        Assert.Contains("yellow star", tip.text);
        UICamera.Click(Host.FindPath("HUD/ObjectiveButton"));
        Host.Run(6);
        Assert.Contains("Rotate the camera", tip.text);
        // Holding the right mouse button while Mouse X moves for one frame counts as rotating the
        // camera.
        Host.Hold(KeyCode.Mouse1);
        Host.SetAxis("Mouse X", 1);
        Host.Frame();
        Host.SetAxis("Mouse X", 0);
        Host.Release(KeyCode.Mouse1);
        Host.Run(6);
        Assert.Contains("Zoom the camera", tip.text);
        // One frame of scroll input counts as zooming and finishes the tutorial's second
        // objective.
        Host.SetAxis("Mouse ScrollWheel", 1);
        Host.Frame();
        Host.SetAxis("Mouse ScrollWheel", 0);
        int coins = town.coins;
        Host.Run(1);
        Assert.Equal(2, o.currentID);
        Assert.True(town.coins >= coins + 1000);
    }

    [Fact]
    public void TutorialWithoutTipsKillsTheStartMobAndGivesCoinsAndKegs() {
        Play.Scene("village");
        TownCenter town = Play.Get<TownCenter>("TownCenter");
        PlayerMaster player = Play.Get<PlayerMaster>("Player");
        Health mob = Play.Get<TutorialMapStart>("Tutorial").startMob.GetComponent<Health>();
        Host.Frame();
        // The tips prompt is already up after the first frame.
        Assert.True(Host.FindPath("Center/AskForTips").activeSelf);
        int coins = town.coins;
        UICamera.Click(Host.FindPath("Center/AskForTips/NoButton"));
        Host.Run(0.6f);
        Assert.True(mob.isDead);
        Assert.False(Host.FindPath("Center/AskForTips").activeSelf);
        Assert.True(town.coins >= coins + 1500);
        Assert.Equal(4, player.KegAmmo);
        // The two objectives only the tips complete are done, so the build step is current.
        Assert.Equal(2, Goals().currentID);
    }

    [Fact]
    public void KegKillCameraZoomsOnTheLastKillThenFollowsThePlayer() {
        Play.Scene("village");
        Objectives o = Goals();
        PlayerMaster player = Play.Get<PlayerMaster>("Player");
        FollowTrackingCamera cam = Camera.main.GetComponent<FollowTrackingCamera>();
        Host.Frame();
        // Marking 0 to 5 leaves the keg-kill objective current.
        for (int i = 0; i < 6; i++) o.CompleteObjective(i);
        // Half a second away from the objectives' once-a-second check, which would end the
        // objective before the kill camera starts.
        Host.Run(1.5f);
        // Three kills in one step start the kill camera, which aims at a temporary target object.
        player.kegKills += 3;
        Host.Run(0.1f);
        Assert.Equal("killcam-temp", cam.target.name);
        Assert.True(Host.FindPath("HUD/KegKillCam").activeSelf);
        // Two seconds at a time scale of 0.2, then the way back to normal time.
        Host.Run(14);
        Assert.Equal(player.transform, cam.target);
        Assert.False(Host.FindPath("HUD/KegKillCam").activeSelf);
        Assert.Equal(1f, Time.timeScale);
        // The keg kills completed the last objective, so victory shows once the camera is done.
        Assert.True(Host.FindPath("Windows/VictoryWindow").activeSelf);
    }

    [Fact]
    public void F3TogglesTheMapCameraAndItsFadeAndRightShiftPlaysItsTween() {
        Play.Scene("village");
        GameObject mapShot = Host.FindPath("MapShotCamera");
        Camera ui = Host.FindPath("Interface/Camera").GetComponent<Camera>();
        Host.Frame();
        // Holding right shift makes F3 also play the map camera's tween.
        Host.Hold(KeyCode.RightShift);
        Host.Press(KeyCode.F3);
        Host.Run(0.04f);
        // The first F3 switches to the map camera and turns off the UI camera.
        Assert.True(mapShot.activeSelf && !ui.enabled && mapShot.GetComponent<iTweenEvent>().playing);
        Host.Press(KeyCode.F3);
        Host.Run(0.04f);
        Assert.True(!mapShot.activeSelf && ui.enabled && !mapShot.GetComponent<iTweenEvent>().playing);
        Host.Press(KeyCode.F3);
        // Part way through the tween the camera sits between its start height and its end height.
        Host.Run(1.5f);
        Host.Release(KeyCode.RightShift);
        Assert.InRange(mapShot.transform.position.y, 61f, 99f);   // flying down from its place
    }

    [Fact]
    public void AchievementsCompleteFromPlayAndStayInPlayerPrefs() {
        Play.Scene("village");
        // Clearing stored achievements first keeps earlier runs from counting.
        AchievementMaster.ResetAll();
        Host.Frame();
        // Ten thousand extra coins meet the achievement, which is checked within two ticks.
        Play.Get<TownCenter>("TownCenter").coins += 10000;
        Host.Run(2.1f);
        Assert.True(AchievementMaster.FindAchievement("Ebenezer Scrooge").isComplete);

        // The achievement survives a scene change because it is kept in PlayerPrefs.
        Play.Scene("main-menu");
        Host.Frame();
        Assert.True(AchievementMaster.FindAchievement("Ebenezer Scrooge").isComplete);
        // Completed icons are white and incomplete ones tinted.
        Assert.Equal(Color.white, Host.FindPath("AchievementsWindow/Table/Ebenezer Scrooge/Icon").GetComponent<UISprite>().color);
        Assert.NotEqual(Color.white, Host.FindPath("AchievementsWindow/Table/Indecisive/Icon").GetComponent<UISprite>().color);

        // After a reset, loading the menu again shows the achievement as not complete.
        AchievementMaster.ResetAll();
        Play.Scene("main-menu");
        Assert.False(AchievementMaster.FindAchievement("Ebenezer Scrooge").isComplete);
    }

    [Fact]
    public void EndlessModeAfterVictoryKeepsTheWavesComing() {
        Play.Scene("village");
        Objectives o = Goals();
        MobSpawner s = Spawner();
        Host.Frame();
        // Completing all seven objectives opens the victory window.
        for (int i = 0; i < 7; i++) o.CompleteObjective(i);
        UICamera.Click(Host.FindPath("Windows/VictoryWindow/EndlessButton"));
        for (int i = 0; i < 2; i++) {
            s.SpawnNow();
            Host.Run(1.1f);
            EndWave(s);
        }
        Assert.Equal(2, s.wave);
        // After two waves the timer is already counting toward the next one.
        Assert.True(s.secondsUntilWave > 0);
    }

    [Fact]
    public void MusicTurnsToBattleForAWaveAndBackToAmbientAfterIt() {
        Play.Scene("village");
        // One second lets the music controller start its ambient track.
        Host.Run(1);
        MusicControl music = Play.Get<MusicControl>("Music");
        Spawner().SpawnNow();
        Host.Run(1.1f);
        Assert.True(Spawner().IsSpawning);
        Assert.Equal(MusicControl.TrackType.battle, music.GetCurrentTrackType());
        EndWave(Spawner());
        // The track switches back as soon as the wave ends, with no further run needed.
        Assert.Equal(MusicControl.TrackType.ambient, music.GetCurrentTrackType());
    }
}
