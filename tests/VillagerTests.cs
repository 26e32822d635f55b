/*
 * Checks the village's and arena's AI agents: villagers, critters and goblins. Each test loads a
 * scene, moves agents and sends them messages such as OnDamage, OnAgro, OnApplyCondition and
 * GiveBow. It then runs the clock and reads their state, health, counters and positions. Villagers
 * and Critters read the agents from the scene hierarchy at each call, so a list reflects deaths
 * and replacements at the moment it is built. CritterBeside switches off a critter's navigation so
 * it stays where it is put. Several tests run a few seconds before they read the agents.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class VillagerTests {

    static List<AIMind> Villagers() {
        List<AIMind> list = new List<AIMind>();
        // GetComponent gives null for a child without AIMind, which would then go into the list as
        // null.
        foreach (Transform t in Host.FindPath("Villagers").transform) list.Add(t.GetComponent<AIMind>());
        return list;
    }

    static List<GameObject> Critters() {
        List<GameObject> list = new List<GameObject>();
        // Only children that carry AIAnimal are counted as critters.
        foreach (Transform t in Host.FindPath("Critters").transform)
            if (t.GetComponent<AIAnimal>() != null) list.Add(t.gameObject);
        return list;
    }

    // A critter brought next to a villager, as a target that does not fight back.
    static GameObject CritterBeside(AIMind villager, float distance) {
        // Always takes the first critter listed under Critters.
        GameObject critter = Critters()[0];
        critter.transform.position = villager.transform.position + new Vector3(distance, 0, 0);
        // With its NavMeshAgent off, the critter stays at the spot it was put.
        critter.GetComponent<NavMeshAgent>().enabled = false;
        return critter;
    }

    [Fact]
    public void VillagersAreDressedByRandomVillager() {
        Play.Scene("village");
        Host.Run(1);
        foreach (AIMind v in Villagers()) {
            // RandomVillager is expected to be gone once it has dressed the villager.
            Assert.Null(v.GetComponent<RandomVillager>());
            // The object's name tells which body should be active; only the matching one is.
            bool male = v.name == "villager-male";
            Assert.True(male || v.name == "villager-female", v.name);
            Assert.True(v.transform.Find(male ? "villager_male_body" : "villager_female_body").gameObject.activeSelf);
            Assert.False(v.transform.Find(male ? "villager_female_body" : "villager_male_body").gameObject.activeSelf);
            Assert.False(string.IsNullOrEmpty(v.myName));
            Assert.InRange(v.courage, 0.5f, 0.8f);
            // No building gives villager weapons yet, so they go unarmed.
            Assert.Equal(WeaponType.punch, v.myWeapon);
        }
    }

    [Fact]
    public void VillagersRoamAndOneWorksAtTheBuiltZone() {
        Play.Scene("village");
        WorkZone zone = Play.Get<WorkZone>("TownCenter/Lumberyard/WorkZone");
        // The first idle villager walks there (half speed, at most ~25 s) and works for 30 s.
        Host.Run(30);
        Assert.True(zone.InUse);
        List<AIMind> workers = Villagers().FindAll(v => v.myState == AIMind.State.work);
        Assert.Single(workers);
        Assert.True(Vector3.Distance(workers[0].transform.position, zone.standPoint) < 0.5f);
        // The villagers who are not working keep roaming or idling.
        Assert.Contains(Villagers(), v => v.myState == AIMind.State.roam || v.myState == AIMind.State.idle);
    }

    [Fact]
    public void VillagerKillsACritterThatComesNearAndCountsItUnderItsCleanName() {
        Play.Scene("village");
        Host.Run(3);
        AIMind villager = Villagers()[0];
        GameObject critter = CritterBeside(villager, 4);
        // Instantiated objects carry Unity's (Clone) suffix, and killStats keys are the names
        // without it.
        string kind = critter.name.Replace("(Clone)", "");
        // killStats is static and shared by all tests, so the count is read before the fight and
        // compared as +1.
        int kills = AIMind.killStats[kind];
        Host.Run(15);
        Assert.True(critter.GetComponent<Health>().isDead);
        Assert.Equal(kills + 1, AIMind.killStats[kind]);
        // Once the critter is dead, the villager is no longer in the attack state.
        Assert.NotEqual(AIMind.State.attack, villager.myState);
    }

    [Fact]
    public void CritterKilledByAVillagerPaysItsCoinsSinksAndIsReplaced() {
        Play.Scene("village");
        Host.Run(3);
        // The village holds 4 critters.
        Assert.Equal(4, Critters().Count);
        GameObject critter = Critters()[0];
        Hit hit = new Hit(1000);
        // The hit's source is a villager, which is what makes the critter's coins go to the town.
        hit.source = Villagers()[0].gameObject;
        int coins = TownCenter.Instance.coins;
        critter.SendMessage("OnDamage", hit);
        Assert.Equal(coins + critter.GetComponent<AIMind>().coinValue, TownCenter.Instance.coins);
        float y = critter.transform.position.y;
        Host.Run(7);
        // Within 7 s, the dead critter has sunk below where it died.
        Assert.True(critter.transform.position.y < y);
        Host.Run(4);
        // After 11 s it is destroyed; Unity's overloaded == makes a destroyed object equal null.
        Assert.True(critter == null);
        Host.Run(60);
        // Within another 60 s, a replacement brings the count back to 4.
        Assert.Equal(4, Critters().Count);
    }

    [Fact]
    public void HurtVillagerCallsForHelpAndRunsHomeOnceHurtPastItsCourage() {
        Play.Scene("village");
        Host.Run(11);
        AIMind villager = Villagers()[0];
        // Courage 0.5: the first 40 leaves 60 of 100, above half; the second leaves 20, past it.
        villager.courage = 0.5f;
        GameObject critter = CritterBeside(villager, 1);
        Hit hit = new Hit(40);
        hit.source = critter;
        villager.SendMessage("OnDamage", hit);
        // 60% health is within its courage: it stays, and the others come to help.
        Assert.NotEqual(AIMind.State.flee, villager.myState);
        // At least one other villager answers the call by moving.
        Assert.Contains(Villagers(), v => v != villager && v.myState == AIMind.State.move);
        villager.SendMessage("OnDamage", hit);
        Assert.Equal(AIMind.State.flee, villager.myState);
        // A fleeing villager ignores new agro and keeps home as its destination.
        villager.SendMessage("OnAgro", critter);
        Assert.Equal(AIMind.State.flee, villager.myState);
        Assert.Equal(villager.homePosition, villager.GetComponent<NavMeshAgent>().destination);
    }

    [Fact]
    public void BowShootsOneArrowAShotFromRangeThenFallsBackToMelee() {
        Play.Scene("village");
        Host.Run(3);
        AIMind villager = Villagers()[0];
        villager.SendMessage("GiveBow");
        Assert.True(villager.hasBow);
        // One arrow allows one shot only, then melee.
        villager.arrowCount = 1;
        // Out of the others' way, so only this villager fights.
        villager.transform.position = new Vector3(25, 0, -30);
        GameObject critter = CritterBeside(villager, 8);
        Health health = critter.GetComponent<Health>();
        Arrow arrow = villager.GetComponentInChildren<Arrow>();
        Transform quiver = arrow.transform.parent;
        villager.SendMessage("OnAgro", critter);
        Host.Frame();
        // The shot lands in the same frame: 5 damage from more than 7 units away.
        Assert.Equal(0, villager.arrowCount);
        Assert.Equal(health.max - 5, health.current);
        Assert.True(Vector3.Distance(villager.transform.position, critter.transform.position) > 7);
        // The quiver's arrow flies at the critter's chest and is back in the quiver after its 3 s flight.
        Assert.Null(arrow.transform.parent);
        Assert.Equal(critter.transform.position + Vector3.up, arrow.targetPoint);
        Host.Run(2.98f);
        // Just under 3 s later, the villager has closed to within 2 units and struck in melee.
        Assert.True(Vector3.Distance(villager.transform.position, critter.transform.position) <= 2);
        Assert.True(health.current < health.max - 5);
        Host.Run(0.1f);
        // The 0.1 s more passes the 3 s flight, and the arrow is back in its quiver.
        Assert.Equal(quiver, arrow.transform.parent);
    }

    [Fact]
    public void WaveGoblinsWalkFromTheirAreaToTheirHomeInTownAndFightTheVillagers() {
        Play.Scene("village");
        Host.Frame();
        // SpawnNow starts the wave at once instead of waiting for its timer.
        Play.Get<MobSpawner>("MobMaster").SpawnNow();
        Host.Run(2);
        AIMind goblin = Play.Get<AIMind>("Mobs/Goblin");
        Assert.Equal(AIMind.State.move, goblin.myState);
        // After 2 s, the goblin is still moving and over 30 units from its home in town.
        Assert.True(Vector3.Distance(goblin.transform.position, goblin.homePosition) > 30);
        Host.Run(25);
        Assert.True(TownCenter.Instance.villagerDeathCount > 0);
    }

    [Fact]
    public void ArenaGoblinIsDressedFightsAVillagerNearItAndLeavesARagdollWhenKilled() {
        Play.Scene("arena");
        Host.Run(1);
        // Picked by tag and exact name among all enemies in the arena.
        AIMind goblin = System.Array.Find(GameObject.FindGameObjectsWithTag("Enemy"), e => e.name == "Goblin").GetComponent<AIMind>();
        Assert.Null(goblin.GetComponent<RandomGoblin>());
        Assert.False(string.IsNullOrEmpty(goblin.myName));
        Health villager = Play.Get<Health>("VillagerA");
        // 3 units from the goblin is close enough to draw it into a fight.
        villager.transform.position = goblin.transform.position + new Vector3(3, 0, 0);
        Host.Run(3);
        Assert.True(villager.current < villager.max);
        goblin.GetComponent<Health>().OnDamage(new Hit(1000));
        Host.Frame();
        // A frame after the killing hit, the goblin is destroyed and a GoblinRagdoll clone is in
        // the scene.
        Assert.True(goblin == null);
        Assert.NotNull(Host.FindPath("GoblinRagdoll(Clone)"));
    }

    [Fact]
    public void LevelRaisesMaxHealthByATenthOfTheBasePerLevelAndHeals() {
        Play.Scene("village");
        Host.Run(1);
        AIMind villager = Villagers()[0];
        Health health = villager.GetComponent<Health>();
        health.current = 10;
        villager.SetLevel(3);
        villager.SetLevel(5);
        Assert.Equal(5, villager.myLevel);
        // After SetLevel(3) and SetLevel(5), max is 150: 100 base plus five tenths, not eight.
        // Health is refilled from 10 to match.
        Assert.Equal(150, health.max);
        Assert.Equal(150, health.current);
    }

    [Fact]
    public void ConditionsStopAndHurtAMobEachSecondUntilTheyWearOff() {
        Play.Scene("village");
        Host.Run(1);
        GameObject goblin = Play.Get<TutorialMapStart>("Tutorial").startMob;
        Health health = goblin.GetComponent<Health>();
        Health player = Play.Get<Health>("Player");
        player.transform.position = goblin.transform.position + new Vector3(5, 0, 0);
        player.SendMessage("Stop");
        // With ice resistance 2, the frozen condition is not kept at all.
        health.resistances[(int)Damage.DamageType.ice] = 2;
        goblin.SendMessage("OnApplyCondition", new Condition(null, Condition.ConditionType.frozen, 2, 5));
        Assert.Empty(goblin.GetComponent<AIMind>().conditions);
        goblin.SendMessage("OnApplyCondition", new Condition(null, Condition.ConditionType.poisoned, 5, 1.1f));
        goblin.SendMessage("OnApplyCondition", new Condition(null, Condition.ConditionType.poisoned, 3, 1.1f));
        goblin.SendMessage("OnApplyCondition", new Condition(null, Condition.ConditionType.paralyzed, 0, 1.1f));
        goblin.SendMessage("OnAgro", player.gameObject);
        Vector3 at = goblin.transform.position;
        // The goblin is ordered at the player but stays in place, and the player keeps full
        // health.
        Host.Run(1.05f);
        // The first poison hurts at once, then each second only the worst of the two; paralysed, it neither walks nor strikes.
        Assert.Equal(health.max - 5 - 5, health.current);
        Assert.Equal(at, goblin.transform.position);
        Assert.Equal(player.max, player.current);
        System.Threading.Thread.Sleep(1200);
        // Both 1.2 s of real time and 3 s of run time pass, beyond the 1.1 given to the
        // conditions. No more poison lands, and the goblin, free again, reaches the player and
        // hurts it.
        Host.Run(3);
        Assert.Equal(health.max - 5 - 5, health.current);
        Assert.True(player.current < player.max);
    }

    [Fact]
    public void DeleteCheatKillsTheCrittersWithoutCoinsOrAnErrorAndTheySinkAway() {
        Play.Scene("village");
        List<string> errors = new List<string>();
        // Any logged line that mentions an exception is collected; the list must stay empty.
        Host.log = line => { if (line.Contains("Exception")) errors.Add(line); };
        // The flags are static, so finally switches them back off even when an assert fails;
        // otherwise later tests would run with cheats on.
        MasterPlayerPrefs.isDevMode = MasterPlayerPrefs.isCheatsEnabled = true;
        try {
            Host.Run(3);
            // Income is set to 0, so any coin change could only come from the kills.
            TownCenter.Instance.incomeRate = 0;
            List<GameObject> critters = Critters();
            int coins = TownCenter.Instance.coins;
            // Delete kills every critter, yet pays no coins.
            Host.Press(KeyCode.Delete);
            Host.Frame();
            Assert.All(critters, c => Assert.True(c.GetComponent<Health>().isDead));
            Assert.Equal(coins, TownCenter.Instance.coins);
            Host.Run(11);
            Assert.All(critters, c => Assert.True(c == null));
            Assert.Empty(errors);
        } finally {
            MasterPlayerPrefs.isDevMode = MasterPlayerPrefs.isCheatsEnabled = false;
        }
    }

    [Fact]
    public void AnAuraOnABuildingWithoutABonusRaisesTheHitOnceForAVillagerWithTwoColliders() {
        Play.Scene("village");
        Host.Frame();
        GameObject yard = Host.FindPath("TownCenter/Lumberyard");
        GameObject aura = Kit.Obj("Aura", yard, "Untagged", "Ignore Raycast");
        aura.transform.position = yard.transform.position;
        // A sphere of radius 4 on the lumberyard, carrying a BonusDamage, forms the aura.
        Kit.Sphere(aura, 4, true).gameObject.AddComponent<BonusDamage>();
        // A villager whose body has a second collider enters the aura by both.
        AIMind villager = Villagers()[0];
        // A second collider of radius 0.5 on the villager's own object.
        Kit.Sphere(villager.gameObject, 0.5f, false);
        Hit hit = villager.baseHit;
        float before = hit.damageArray[0].amount;
        villager.transform.position = yard.transform.position;
        Host.Frame();
        // The factor applies once, 1.2 and not 1.44, although both colliders entered.
        Assert.Equal(before * 1.2f, hit.damageArray[0].amount, 4);
        villager.transform.position += new Vector3(50, 0, 0);
        Host.Frame();
        // Moving 50 units away takes the bonus off exactly, back to the value before.
        Assert.Equal(before, hit.damageArray[0].amount, 4);
    }

    [Fact]
    public void AVampireObeliskDrainsTwoEnemiesWithItsTwoBeamsAndHealsHalfAPointASecond() {
        Play.Scene("village");
        Host.Frame();
        Plot plot = Play.Get<Plot>("Plots/Plot1");
        plot.gameObject.SetActive(true);
        Host.Frame();
        plot.Build(Resources.Load("Structures/Vampire Obelisk") as GameObject);
        TownCenter.Instance.OnFinishBuilt(plot);
        // Two enemies and an ally in its range.
        Health[] near = new Health[3];
        for (int i = 0; i < 3; i++) {
            // The first two are tagged Enemy and the third Villager, all on the Agents layer, 3 to
            // 5 units east of the obelisk.
            GameObject go = Kit.Obj(i < 2 ? "Foe" : "Ally", null, i < 2 ? "Enemy" : "Villager", "Agents");
            go.transform.position = plot.plotBuilding.position + new Vector3(3 + i, 0, 0);
            Kit.Box(go, 1, 2, 1);
            go.AddComponent<Rigidbody>().isKinematic = true;
            near[i] = go.AddComponent<Health>();
        }
        Host.Run(1);
        // Within a second both enemies lose health, one beam on each.
        Assert.True(near[0].current < 100 && near[1].current < 100);
        Object.Destroy(near[0].gameObject);
        Object.Destroy(near[1].gameObject);
        near[2].current = 50;
        Host.Run(2);
        // With the enemies gone, the ally at 50 gains half a point a second for 2 s: about 51,
        // with half a point either way.
        Assert.InRange(near[2].current, 50.5f, 51.5f);
    }
}
