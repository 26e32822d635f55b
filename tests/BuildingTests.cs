/*
 * Drives the village scene the way a player would: UI clicks go through UICamera.Click, plots and
 * buildings are chosen with Host.Pick, and time passes through Host.Frame and Host.Run. Assertions
 * then read the town centre, plots, windows and buildings. Village loads the scene and runs one
 * frame, and only then sets the coins, so every cost asserted below is measured from that sum.
 * StartBuild and Build chain the steps of the build flow in the order the windows need them.
 * Building.killCount is static, so it is read as a difference and never as an absolute value.
 */
using UnityEngine;
using Xunit;

public class BuildingTests {
    /// <summary>
    /// Set by Village; each test reads and writes the town centre's coins and totals through it.
    /// </summary>
    TownCenter town;

    void Village(int coins) {
        Play.Scene("village");
        town = Play.Get<TownCenter>("TownCenter");
        Host.Frame();
        // Assigned after the first frame, so the sums the tests assert start from this figure,
        // whatever the scene's start-up did to the coins.
        town.coins = coins;
    }

    static void Click(string path) {
        // Finds the object by its path and sends it the UI click, as a tap on that widget would.
        UICamera.Click(Host.FindPath(path));
    }

    // Build mode on, the plot picked, the building's list item clicked (the first listed if null) and Build.
    static void StartBuild(string plot, string name) {
        // The build button is clicked only while the plots are not yet shown, so a second
        // StartBuild in the same test leaves build mode as it is.
        if (!Play.Get<ShowPlots>("Plots").isShown) Click("HUD/BuildButton");
        Host.Frame();
        Host.Pick(Host.FindPath("Plots/" + plot));
        Host.Frame();
        foreach (Transform item in Host.FindPath("Windows/BuildWindow/BuildAreaPanel/Table").transform) {
            // Matching the name plus ':' stops "Tent" from also matching an item whose short name
            // only begins with Tent.
            if (name != null && item.name.StartsWith(name + ":")) UICamera.Click(item.gameObject);
        }
        // The cost is taken at this click: in the discount test the coins have already dropped to
        // 836 before Finish or Cancel is pressed in the confirm window.
        Click("Windows/BuildWindow/BuildButton");
    }

    static Building Build(string plot, string name) {
        StartBuild(plot, name);
        // Walls open no confirm window, so the wall test calls StartBuild alone rather than this.
        Click("Windows/RotateConfirmWindow/Finish");
        Host.Frame();
        // Whatever building the plot now holds, or null if nothing was placed there.
        return Play.Get<Plot>("Plots/" + plot).plotBuilding;
    }

    // The buildings behind the list items, named "shortName:id".
    static System.Collections.Generic.List<Building> Listed(Transform table) {
        var list = new System.Collections.Generic.List<Building>();
        // Each item is named shortName:id, and the part after the colon indexes
        // BuildList.buildingList; "Beam Obelisk:7" gives the building at index 7. An item name
        // without a colon would throw here.
        foreach (Transform item in table) list.Add(BuildList.buildingList[int.Parse(item.name.Split(':')[1])].GetComponent<Building>());
        return list;
    }

    /// <summary>
    /// A bare target at a point: tagged Enemy unless another tag is given (Villager for an ally),
    /// on the Agents layer, with a box collider and a fresh Health.
    /// </summary>
    static GameObject Foe(Vector3 at, string tag = "Enemy") {
        GameObject go = new GameObject(tag);
        go.tag = tag;
        go.layer = LayerMask.NameToLayer("Agents");
        go.transform.position = at;
        go.AddComponent<BoxCollider>();
        go.AddComponent<Health>();
        return go;
    }

    [Fact]
    public void BuildModeBuildsATentThatRaisesTheCapAndTheTownGrowsToIt() {
        Village(60);
        // Read before building, so the same plot can be seen locked now and unlocked once the town
        // has grown.
        Plot locked = Play.Get<Plot>("Plots/Plot5");
        Building tent = Build("Plot1", "Tent");
        Assert.Equal("Tent", tent.shortName);
        Assert.True(tent.isInUse);
        Assert.Equal(PlayerMaster.State.build, Play.Get<PlayerMaster>("Player").myState);
        // 60 less the tent's price leaves 10, so the tent is charged 50; the player stays in build
        // mode after placing it.
        Assert.Equal(10, town.coins);
        Assert.Equal(5, town.populationCap);
        Assert.True(locked.isLocked);
        // 25 s a villager, less the tent's 20 % respawn rate.
        Host.Run(45.0f);
        // At 20 s a villager, 45 s covers arrivals at 20 s and 40 s, after which the population
        // must stand at the cap of 5 and Plot5 must be open.
        Assert.Equal(5, town.population);
        Assert.False(locked.isLocked);
        // Escape ends build mode: the player goes back to idle and the plots that build mode
        // showed are hidden again.
        Host.Press(KeyCode.Escape);
        Host.Frame();
        Assert.Equal(PlayerMaster.State.idle, Play.Get<PlayerMaster>("Player").myState);
        Assert.False(Host.FindPath("Plots/Plot2").activeSelf);
    }

    [Fact]
    public void ABuiltBuildingIsUpgradedAndSoldThroughItsWindows() {
        Village(1000);
        Build("Plot2", "Campfire");
        // The campfire costs 60 (1000 to 940).
        Assert.Equal(940, town.coins);
        // The placed building is an instance named Campfire(Clone) under Plots; picking it opens
        // its upgrade window.
        Host.Pick(Host.FindPath("Plots/Campfire(Clone)"));
        Click("Windows/UpgradeWindow/UpgradeButton");
        Host.Frame();
        Building fire = Play.Get<Plot>("Plots/Plot2").plotBuilding;
        Assert.Equal(2, fire.upgradeLevel);
        // Level 2 costs 120 (940 to 820) and sets the town's bonus heal rate to 0.5.
        Assert.Equal(820, town.coins);
        Assert.Equal(0.5f, town.bonusHealRate);
        Host.Pick(fire.gameObject);
        Click("Windows/UpgradeWindow/SellButton");
        // The sale is confirmed in a separate window whose message names the refund, and the coins
        // then rise by exactly that 60 (820 to 880).
        Assert.Contains("60 coins", Play.Get<UILabel>("Windows/ConfirmWindow/Message").text);
        Click("Windows/ConfirmWindow/ConfirmButton");
        Host.Frame();
        Assert.Equal(880, town.coins);
        Assert.Null(Play.Get<Plot>("Plots/Plot2").plotBuilding);
        Assert.Equal(0f, town.bonusHealRate);
        // After the sale the campfire's heal bonus is gone and no window is left open.
        Assert.Equal(0, WindowManager.Instance.GetWindowCount());
    }

    [Fact]
    public void CostsAreDiscountedAndTruncatedACancelRefundsTheCostASaleTheRefund() {
        Village(1000);
        Build("Plot1", "Market");
        // The market costs 80 and brings the 15 % discount that the next two charges use.
        Assert.Equal(920, town.coins);
        // 99 with the market's 0.15 discount is 84.15, charged as 84.
        StartBuild("Plot2", "Fletcher");
        Assert.Equal(836, town.coins);
        // Cancel in the confirm window gives back the whole 84 taken at the Build click, returning
        // the coins to 920.
        Click("Windows/RotateConfirmWindow/Cancel");
        Assert.Equal(920, town.coins);
        int arrows = Play.Get<PlayerMaster>("Player").arrows;
        // Built again for real, costing 84 once more and leaving 836; the fletcher adds 10 arrows
        // to the player.
        Building fletcher = Build("Plot2", "Fletcher");
        Assert.Equal(arrows + 10, Play.Get<PlayerMaster>("Player").arrows);
        Host.Pick(fletcher.gameObject);
        Click("Windows/UpgradeWindow/SellButton");
        Click("Windows/ConfirmWindow/ConfirmButton");
        // A refund of 50 less 15 % is 42.5, paid as 42.
        Assert.Equal(836 + 42, town.coins);
    }

    [Fact]
    public void PlotsListOnlyTheBuildingsOfTheirSizeAndClassAndWallsFinishAtOnce() {
        Village(1000);
        // A wall plot takes its building at once: the barrier is in use without Finish and no
        // rotate-confirm window opens.
        StartBuild("Wall", "Spiked Barrier");
        Assert.True(Play.Get<Plot>("Plots/Wall").plotBuilding.isInUse);
        Assert.False(Host.FindPath("Windows/RotateConfirmWindow").activeSelf);
        // Build mode is still on, so picking Plot1 refills the build window's list for that plot.
        Host.Pick(Host.FindPath("Plots/Plot1"));
        Transform table = Host.FindPath("Windows/BuildWindow/BuildAreaPanel/Table").transform;
        // Plot1 is a small plot, so every listed building is small, and the Tent is among them.
        Assert.All(Listed(table), b => Assert.Equal(Building.PlotSize.small, b.plotSize));
        Assert.Contains(Listed(table), b => b.shortName == "Tent");
        // The Defence filter narrows the list to defence buildings, and the Beam Obelisk's item
        // (id 7) shows as selected.
        Click("Windows/BuildWindow/Filters/Defence");
        Assert.All(Listed(table), b => Assert.Equal(Building.BuildingClass.Defence, b.buildingClass));
        Assert.True(table.Find("Beam Obelisk:7/Selected").gameObject.activeSelf);
        Click("Windows/BuildWindow/CloseButton");
    }

    [Fact]
    public void TheUpgradeListGreysLowerLevelsAndHidesLevelsAboveTheTechLevel() {
        Village(1000);
        GameObject fire = Build("Plot1", "Campfire").gameObject;
        // Raised after building and before the upgrade window opens, so the list is built for tech
        // level 2.
        town.techLevel = 2;
        Host.Pick(fire);
        Transform table = Host.FindPath("Windows/UpgradeWindow/BuildAreaPanel/Table").transform;
        // Three rows at tech level 2: the level-1 row, the campfire's own level, has its collider
        // off so it cannot be clicked, and the level-2 row is marked selected.
        Assert.Equal(3, table.childCount);
        Assert.False(table.Find("1=Campfire:1").collider.enabled);
        Assert.True(table.Find("2=Campfire:2/Selected").gameObject.activeSelf);
        // Closing and picking again refills the same table object, now with one row fewer at tech
        // level 1.
        town.techLevel = 1;
        Click("Windows/UpgradeWindow/CloseButton");
        Host.Pick(fire);
        Assert.Equal(2, table.childCount);
        Click("Windows/UpgradeWindow/CloseButton");
    }

    [Fact]
    public void AttributesSumExceptMeleeCappedAndHealWeaponsDiscountTakingTheLargest() {
        Village(0);
        Transform plots = Host.FindPath("Plots").transform;
        for (int i = 0; i < 3; i++) {
            // Three bare buildings under Plots; B0 and B1 are in use, B2 is not.
            Building b = new GameObject("B" + i).AddComponent<Building>();
            b.transform.parent = plots;
            b.isInUse = i < 2;
            foreach (BuildingAttribute.AttributeType t in new[] { BuildingAttribute.AttributeType.population,
                BuildingAttribute.AttributeType.bonus_melee_damage, BuildingAttribute.AttributeType.bonus_heal_rate,
                BuildingAttribute.AttributeType.villager_weapons, BuildingAttribute.AttributeType.build_discount }) {
                BuildingAttribute a = new BuildingAttribute();
                a.attribute = t;
                // Melee gets 30 on each building; every other attribute gets 0.1, 0.2 and 0.3 on
                // B0, B1 and B2.
                a.amount = t == BuildingAttribute.AttributeType.bonus_melee_damage ? 30 : (i + 1) * 0.1f;
                b.attributes.Add(a);
            }
        }
        // Sent by name, so the totals are worked out at once, without a frame.
        town.SendMessage("TotalBuildingAttributes");
        // Population sums the buildings in use: 0.1 + 0.2 = 0.3, compared to 4 decimals since the
        // float sum is inexact; B2's 0.3 is left out.
        Assert.Equal(0.3f, town.buildingAttributeValues[(int)BuildingAttribute.AttributeType.population], 4);
        // Melee sums to 30 + 30 = 60 and is held at 50.
        Assert.Equal(50f, town.bonusMeleeDamage);
        // Heal rate, discount and villager weapons take the largest value in use, 0.2: neither the
        // sum 0.3 nor B2's unused 0.3.
        Assert.Equal(0.2f, town.bonusHealRate);
        Assert.Equal(0.2f, town.BuildDiscount);
        Assert.Equal(0.2f, town.buildingAttributeValues[(int)BuildingAttribute.AttributeType.villager_weapons]);
    }

    [Fact]
    public void AVillagersDeathCostsTheTownButNeverBelowZero() {
        Village(700);
        GameObject villager = GameObject.FindGameObjectsWithTag("Villager")[0];
        // A hit of 1000 kills a villager: the town pays 500 (700 to 200) and loses one of its
        // population.
        villager.GetComponent<Health>().OnDamage(new Hit(1000f));
        Assert.Equal(200, town.coins);
        Assert.Equal(2, town.population);
        Host.Frame();
        // The next death would take another 500 from 200, but the coins stop at 0.
        GameObject.FindGameObjectsWithTag("Villager")[0].GetComponent<Health>().OnDamage(new Hit(1000f));
        Assert.Equal(0, town.coins);
    }

    [Fact]
    public void ABeamObeliskBurnsAnEnemyInRangeAndCountsItsKill() {
        Village(1000);
        Building obelisk = Build("Plot1", "Beam Obelisk");
        // An enemy 5 units along +z from the obelisk, starting at full health.
        Health foe = Foe(obelisk.position + new Vector3(0, 0, 5)).GetComponent<Health>();
        Host.Run(1.0f);
        // 5 a second from the building's damage attribute.
        Assert.InRange(foe.current, 94f, 96f);
        // killCount is static and outlives this test, so the kill is counted as a rise from this
        // reading.
        int kills = Building.killCount;
        foe.current = 0.5f;
        // At about 5 a second, half a second deals about 2.5, well past the 0.5 left.
        Host.Run(0.5f);
        Assert.True(foe.isDead);
        Assert.Equal(kills + 1, Building.killCount);
    }

    [Fact]
    public void AVampireObeliskStoresDrainedHealthAndHealsAHurtAlly() {
        Village(1000);
        Building obelisk = Build("Plot1", "Vampire Obelisk");
        Health foe = Foe(obelisk.position + new Vector3(0, 0, 5)).GetComponent<Health>();
        // An ally tagged Villager 3 units to the side, hurt to 50 only after the obelisk has
        // drained the enemy for a second, so there is stored health to give.
        Health ally = Foe(obelisk.position + new Vector3(3, 0, 0), "Villager").GetComponent<Health>();
        VampireObelisk vampire = obelisk.GetComponent<VampireObelisk>();
        Host.Run(1.0f);
        Assert.True(foe.current < 100f);
        Assert.True(vampire.storedHealth > 0f);
        ally.current = 50f;
        Host.Run(2.0f);
        Assert.True(ally.current > 50f);
    }

    [Fact]
    public void ABannerRaisesTheMeleeHitOfVillagersInsideAndRestoresItOnExit() {
        Village(1000);
        Building banner = Build("Plot1", "Banner");
        GameObject villager = GameObject.FindGameObjectsWithTag("Villager")[0];
        Hit hit = villager.GetComponent<AIMind>().baseHit;
        float before = hit.damageArray[0].amount;
        // Standing at the banner raises the villager's first melee damage by 20 % after one frame,
        // e.g. 10 to 12; compared to 4 decimals.
        villager.transform.position = banner.position;
        Host.Frame();
        Assert.Equal(before * 1.2f, hit.damageArray[0].amount, 4);
        // 50 units away is outside the banner's reach, and one frame later the original amount is
        // back.
        villager.transform.position = banner.position + new Vector3(50, 0, 0);
        Host.Frame();
        Assert.Equal(before, hit.damageArray[0].amount, 4);
    }

    [Fact]
    public void HoverTintsABuildingAtItsMaxLevelRedAndOutlinesIt() {
        Village(1000);
        Building tent = Build("Plot1", "Tent");
        Renderer art = tent.GetComponent<Renderer>();
        // Mouse enter and exit are sent by name, as the engine sends them on hover.
        tent.gameObject.SendMessage("OnMouseEnter");
        // The tent is at its highest level, so hover tints it red and adds a second material with
        // the outline shader; reading material gives the renderer's own copy, not the shared one.
        Assert.Equal(Color.red, art.material.color);
        Assert.Equal(2, art.materials.Length);
        Assert.Equal("Outlined/NewOutline", art.materials[1].shader.name);
        tent.gameObject.SendMessage("OnMouseExit");
        // Exit removes the outline material and brings back white.
        Assert.Equal(Color.white, art.material.color);
        Assert.Single(art.materials);
    }

    [Fact]
    public void APlotWithNoBuildingInTheFilterShowsNoBuildButtonAndIgnoresUpAndDown() {
        Village(1000);
        int thrown = 0;
        // Any logged line containing Exception is counted; the test ends by requiring none.
        Host.log = line => { if (line.Contains("Exception")) thrown++; };
        Click("HUD/BuildButton");
        Host.Frame();
        Host.Pick(Host.FindPath("Plots/Plot1"));
        Host.Frame();
        Assert.True(Host.FindPath("Windows/BuildWindow/BuildButton").activeSelf);
        // The Production filter chosen here is still in force when the wall plot is picked, and
        // the wall has no production building, so its list is empty and no Build button shows.
        Click("Windows/BuildWindow/Filters/Production");
        Click("Windows/BuildWindow/CloseButton");
        Host.Pick(Host.FindPath("Plots/Wall"));
        Assert.Empty(Listed(Host.FindPath("Windows/BuildWindow/BuildAreaPanel/Table").transform));
        Assert.False(Host.FindPath("Windows/BuildWindow/BuildButton").activeSelf);
        // Up and down with an empty list must not throw; frames run between the presses so that
        // each key is handled.
        Host.Press(KeyCode.UpArrow);
        Host.Frame();
        Host.Frame();
        Host.Press(KeyCode.DownArrow);
        Host.Frame();
        Assert.Equal(0, thrown);
    }
}
