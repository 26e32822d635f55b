/*
 * Drives the player through the village scene with simulated input. The constructor reloads the
 * scene with seed 1 for each test. Tests then feed mouse clicks, key presses and HUD clicks, and
 * advance the world with Host.Frame and Host.Run before checking health, energy, kill counters and
 * positions. The helpers share the player field that the constructor sets. Enemy places its target
 * relative to the player's current position, so most fights call Away first. ClickOn turns a world
 * point into a screen position, so clicks take the same camera path as real mouse input.
 */
using UnityEngine;
using Xunit;

// The player of the village: controls, fights, skills, pickups, kegs and rebirth.
public class PlayerTests {
    /// <summary>
    /// Set anew for every test, since xUnit builds a fresh instance of the class for each test
    /// method.
    /// </summary>
    PlayerMaster player;

    /// <summary>
    /// Each test gets a reloaded village and one frame of play before it acts.
    /// </summary>
    public PlayerTests() {
        Play.Scene("village");
        player = Play.Get<PlayerMaster>("Player");
        Host.Frame();
    }

    // Out of the villagers' and animals' reach, so that the fights are the player's alone.
    void Away() {
        player.transform.position = new Vector3(-60, 0, 60);
        // Stop follows the jump, so the player begins standing rather than finishing an earlier
        // move.
        player.SendMessage("Stop");
    }

    // An enemy to fight: an object tagged Enemy with Health and a collider on the Agents layer,
    // placed beside the player.
    Health Enemy(float dx, float dz, float hp = 100) {
        GameObject e = new GameObject("Goblin");
        e.tag = "Enemy";
        // The layer is looked up by name. The collider lets clicks and attacks find the goblin,
        // and the kinematic rigidbody keeps physics from moving it.
        e.layer = LayerMask.NameToLayer("Agents");
        e.transform.position = player.transform.position + new Vector3(dx, 0, dz);
        BoxCollider box = e.AddComponent<BoxCollider>();
        box.size = new Vector3(1, 2, 1);
        box.center = new Vector3(0, 1, 0);
        e.AddComponent<Rigidbody>().isKinematic = true;
        Health health = e.AddComponent<Health>();
        // Both values start at hp, so a goblin of 30 dies after exactly 30 damage.
        health.max = health.current = hp;
        return health;
    }

    // The mouse over a world point (the camera's 60 degree view of the 1024 x 768 screen), then the Move button.
    static void ClickOn(Vector3 p) {
        Transform cam = Camera.main.transform;
        Vector3 d = p - cam.position;
        // z is the point's depth along the view. tan 30 degrees is half of the 60 degree vertical
        // field of view.
        float z = Vector3.Dot(d, cam.forward), tan = (float)System.Math.Tan(System.Math.PI / 6);
        // Horizontal offset over depth over tan gives -1..1 across the view; 0.75 is 768/1024 for
        // the wider screen. The result maps to 0..1024 and 0..768. A point straight down the view
        // axis lands at (512, 384), the screen's centre.
        Host.mousePosition = new Vector3((Vector3.Dot(d, cam.right) / z / tan * 0.75f + 1) * 512, (Vector3.Dot(d, cam.up) / z / tan + 1) * 384, 0);
        Press(KeyCode.Mouse0);
    }

    static void ClickOn(Health enemy) {
        // One unit up is the middle of the goblin's 2 unit tall box, whose centre is at y = 1, so
        // the click lands on its collider.
        ClickOn(enemy.transform.position + Vector3.up);
    }

    // Down for a frame, then up for a frame, so the next press is a new one.
    static void Press(KeyCode key) {
        Host.Press(key);
        Host.Frame();
        Host.Frame();
    }

    static void Click(string slot) {
        // Clicks the button directly by its path; slots are named QB1, QB2, and so on.
        UICamera.Click(Host.FindPath("HUD/QuickBar/" + slot));
    }

    Energy Energy() {
        return player.GetComponent<Energy>();
    }

    [Fact]
    public void PlayerWalksTargetsAnEnemyAndKillsItWithTheSword() {
        Away();
        // The spot is 6 units east. Arriving within 2 units in 3 s counts as reaching it.
        Vector3 spot = player.transform.position + new Vector3(6, 0, 0);
        ClickOn(spot);
        Host.Run(3);
        Assert.True(Vector3.Distance(player.transform.position, spot) < 2, "at " + player.transform.position);

        Health goblin = Enemy(10, 0, 30);
        // Alpha2 picks the sword, as the swordKills check below shows; Alpha3 and Alpha1 select
        // the bow and no weapon in the later test.
        Press(KeyCode.Alpha2);
        ClickOn(goblin);
        Host.Run(8);
        Assert.True(goblin.isDead);
        // One kill is counted for the weapon, in the total, and by the object's name in killStats.
        Assert.Equal(1, player.swordKills);
        Assert.Equal(1, player.totalKills);
        Assert.Equal(1, player.killStats["Goblin"]);
    }

    [Fact]
    public void StopAndADeadTargetEndTheChase() {
        Away();
        Health goblin = Enemy(20, 0);
        ClickOn(goblin);
        Host.Run(1);
        // After a second of the chase, the player has moved at least half a unit east of x = -60.
        Assert.True(player.transform.position.x > -59.5f);
        Press(KeyCode.X);
        Vector3 stopped = player.transform.position;
        // For 6 s after X, the player stays put and the goblin, 20 units off, keeps its full 100.
        Host.Run(6);
        Assert.True(Vector3.Distance(stopped, player.transform.position) < 0.5f);
        Assert.Equal(100, goblin.current);

        ClickOn(goblin);
        Host.Run(1);
        // The goblin is killed from outside mid-chase. The player must then stay within half a
        // unit, as when stopped by X.
        goblin.OnDamage(new Hit(1000));
        Vector3 dropped = player.transform.position;
        Host.Run(6);
        Assert.True(Vector3.Distance(dropped, player.transform.position) < 0.5f);
    }

    [Fact]
    public void EachWeaponCountsItsKillsAndTheBowSpendsOneArrowAShot() {
        Away();
        // Two arrows allow exactly two shots.
        player.arrows = 2;
        Press(KeyCode.Alpha3);
        Health far = Enemy(10, 0, 25);   // in bow range, out of melee reach
        // The arrow in the quiver is the projectile. Its parent shows when it leaves and when it
        // comes back.
        Arrow arrow = player.GetComponentInChildren<Arrow>();
        ClickOn(far);
        Assert.Null(arrow.transform.parent);   // the quiver's arrow flies at the first shot
        Host.Run(3.5f);
        // After 3.5 s, the arrow is back under the Quiver object.
        Assert.Equal("Quiver", arrow.transform.parent.name);
        Assert.Equal(0, player.arrows);
        Assert.Equal(5, far.current);   // two shots of 10, then no arrows: the player closes in
        Host.Run(8);
        Assert.True(far.isDead);
        Assert.Equal(1, player.bowKills);

        Press(KeyCode.Alpha1);
        // The goblin is 1.5 units off, within unarmed reach, with only 5 hp.
        Health near = Enemy(1.5f, 0, 5);
        ClickOn(near);
        Host.Run(2);
        Assert.True(near.isDead);
        Assert.Equal(1, player.unarmedKills);
        // Kills with different weapons add up in totalKills: one by bow, one unarmed.
        Assert.Equal(2, player.totalKills);
    }

    [Fact]
    public void DeadPlayerIsRebornAtAFinishedShrineAndRefusesControls() {
        Plot plot = Play.Get<Plot>("Plots/Plot1");
        // The plot starts inactive; it is switched on and given a frame before Build.
        plot.gameObject.SetActive(true);
        Host.Frame();
        plot.Build(Resources.Load("Structures/RebirthShrine") as GameObject);
        // Without OnFinishBuilt, the shrine would only be placed, not counted as a finished
        // building.
        TownCenter.Instance.OnFinishBuilt(plot);
        Health health = player.GetComponent<Health>();
        health.OnDamage(new Hit(1000));
        Assert.True(player.isDead);
        Assert.Equal(1, player.deaths);
        // While dead, the player is refused build mode and keg placement with V.
        Assert.False(player.SetBuilding(true));
        Press(KeyCode.V);
        Assert.Equal(0, player.KegCount);

        RebirthShrine shrine = plot.plotBuilding.GetComponent<RebirthShrine>();
        Host.Run(5);
        Assert.InRange(shrine.percentDone, 0.4f, 0.6f);   // resurect_time 10
        // The 5 s and 5.5 s waits together pass the 10 s rebirth, with half a second to spare.
        Host.Run(5.5f);
        Assert.False(player.isDead);
        Assert.Equal(health.max, health.current);
        // The player comes back beside the shrine with full health and may build again.
        Assert.True(Vector3.Distance(player.transform.position, shrine.transform.position) <= 2.5f);
        Assert.True(player.SetBuilding(true));
    }

    [Fact]
    public void QuickBarSlotCastsAFireballAtTheTargetAndTimesItsCooldown() {
        Away();
        Health goblin = Enemy(0, 5);
        ClickOn(goblin);
        // QB2 is Fireball. Its cast takes 15 of the 100 energy at once, before it lands.
        Click("QB2");
        Assert.Equal(85, Energy().current, 0);
        Host.Run(1);
        Assert.InRange(goblin.current, 70, 80);   // 25 fire, give or take a fifth
        UIButton slot = Play.Get<UIButton>("HUD/QuickBar/QB2");
        // The slot is disabled during the cooldown and enabled again within 5.5 s of the cast.
        Assert.False(slot.isEnabled);
        Host.Run(4.5f);
        Assert.True(slot.isEnabled);

        // Hovering shows the tooltip's coloured text. Hover(null) clears it so no tooltip is left
        // for later tests.
        UICamera.Hover(slot.gameObject);
        Assert.StartsWith("[FFCC00]Fireball[-]", UITooltip.shownText);
        Assert.Contains("[FFCCCC]Fire[-] on hit", UITooltip.shownText);
        UICamera.Hover(null);
    }

    [Fact]
    public void CastIsRefusedWithoutTargetEnergyOrWithinTheCooldown() {
        Away();
        Click("QB4");   // Toxic Bolt needs a target
        // With no target, nothing is cast and no energy is spent.
        Assert.Equal(100, Energy().current, 0);

        ClickOn(Enemy(0, 5));
        // 4 energy is one short of the bolt's 5, so the cast is refused and the 4 is kept.
        Energy().current = 4;
        Click("QB4");   // 5 energy
        Assert.Equal(4, Energy().current, 1);

        Energy().current = 100;
        Skill paralyse = QuickBarSlot.skillSystem.GetSkill("Paralyse");
        // OnCast is sent straight to the player. The first Paralyse costs 10, and the second,
        // within the cooldown, costs nothing.
        player.SendMessage("OnCast", paralyse);
        Assert.Equal(90, Energy().current, 1);
        player.SendMessage("OnCast", paralyse);   // cooldown 20
        Assert.Equal(90, Energy().current, 1);
        // A Paralyse object under the goblin shows the first cast reached it.
        Assert.NotNull(Host.FindPath("Goblin/Paralyse"));
    }

    [Fact]
    public void HealAndGroundSkillsActWhereTheyAreMeant() {
        Health health = player.GetComponent<Health>();
        health.current = 10;
        // QB10 is Heal, cast on the player itself; from 10 it brings health back to max.
        Click("QB10");
        Assert.Equal(health.max, health.current);

        Away();
        Health goblin = Enemy(0, 4);
        ClickOn(goblin);
        Click("QB1");   // Tainted Soil
        GameObject area = Host.FindPath("Tainted Soil");
        Assert.NotNull(area);
        // The ground area appears at the targeted goblin's position, not at the player's.
        Assert.Equal(goblin.transform.position, area.transform.position);
        Assert.NotNull(Host.FindPath("Player/Heal"));
        Host.Run(10.5f);
        Assert.Null(Host.FindPath("Player/Heal"));   // Heal has no condition: AutoDestruct's default 10 s
    }

    [Fact]
    public void ASecondSkillSystemLoadsItsOwnCatalog() {
        SkillSystem skills = new SkillSystem();
        skills.init();
        // A new SkillSystem with init finds skills on its own, apart from the quick bar's static
        // one.
        Assert.NotNull(skills.GetSkill("Heal"));
    }

    [Fact]
    public void PlayerTakesThePickupItWalksOnto() {
        // Clicks where the first pickup lies, so the player walks onto it.
        ClickOn(Host.FindPath("Pickups").transform.GetChild(0).position);
        Host.Run(3);
        Assert.Equal(0, Host.FindPath("Pickups").transform.childCount);
        // Exactly one item, the sword, ends up in the player's list.
        Item sword = Assert.Single(player.items);
        Assert.Equal("Sword", sword._name);

        // Item's own sums: damage 5 physical and 3 fire.
        Assert.Equal(8, sword.GetAttribValue(ItemAttribTypes.damage));
        Assert.Equal(0, sword.GetAttribValue(ItemAttribTypes.health));
        // Two damage entries, physical then fire; index 1 holds the fire's 3.
        Assert.Equal(2, sword.GetDamageArray().Length);
        Assert.Equal(3, sword.GetDamageArray()[1].amount);
        Assert.Contains(" [CCCCCC]Physical Damage: [-][00FF00]+5[-] \n", sword.GetTooltip());
    }

    [Fact]
    public void KegIsPlacedExplodesOnAnEnemyAndCountsItsKill() {
        Away();
        // One press leaves one in ammo and one keg out, so the player started with two.
        Press(KeyCode.V);
        Assert.Equal(1, player.KegAmmo);
        Assert.Equal(1, player.KegCount);
        // The goblin is one unit off, within the keg's blast. A single frame is enough for the keg
        // to go off.
        Health goblin = Enemy(1, 0, 50);
        Host.Frame();
        Assert.True(goblin.isDead);
        Assert.Equal(0, player.KegCount);
        Assert.Equal(1, player.kegKills);
        Assert.Equal(1, player.totalKills);
        Assert.Equal(1, player.killStats["Goblin"]);
    }

    [Fact]
    public void KegsReloadUpToThePopulationAndArePickedUpWithShift() {
        Press(KeyCode.V);
        Press(KeyCode.V);
        Press(KeyCode.V);   // no ammo left
        Assert.Equal(0, player.KegAmmo);
        Assert.Equal(2, player.KegCount);
        // The third press found no ammo, so two kegs stay out; placed plus ammo then grows to 3.
        Host.Run(15.5f);   // 2 placed + 1 reloaded: the 3 villagers' cap
        Assert.Equal(1, player.KegAmmo);
        // Another 16 s adds nothing: placed plus ammo stays at the cap of 3.
        Host.Run(16);
        Assert.Equal(1, player.KegAmmo);

        Host.Hold(KeyCode.LeftShift);
        // Shift with V picks a keg back up: ammo goes from 1 to 2, and kegs out from 2 to 1.
        Press(KeyCode.V);
        Host.Release(KeyCode.LeftShift);
        Assert.Equal(2, player.KegAmmo);
        Assert.Equal(1, player.KegCount);

        player.KegAmmo = 0;
        TownCenter.Instance.WaveEnd();   // refilled up to the population
        // With one keg still out and 3 villagers, the refill gives 2, not 3.
        Assert.Equal(2, player.KegAmmo);
    }

    [Fact]
    public void WaveStartLeavesBuildMode() {
        Assert.True(player.SetBuilding(true));
        // A wave's start takes the player out of build mode, back to idle.
        TownCenter.Instance.WaveStart();
        Assert.Equal(PlayerMaster.State.idle, player.myState);
    }

    [Fact]
    public void PickedUpItemsJoinTheHitAndRaiseThePlayersValues() {
        ClickOn(Host.FindPath("Pickups").transform.GetChild(0).position);
        Host.Run(3);
        Away();
        Health goblin = Enemy(1.5f, 0);
        goblin.resistances[(int)Damage.DamageType.fire] = 1;
        ClickOn(goblin);
        // The goblin is within reach, so the click hits at once; it started at 100.
        Assert.Equal(83, goblin.current);   // 10 + 5 physical + 3 fire less 1

        GameObject ring = new GameObject("Ring");
        // The Ring carries an item built here. The Pickup message adds its attributes to the
        // player's values.
        Item item = ring.AddComponent<ItemGO>()._item = new Item();
        item._attribList.Add(new ItemAttrib { type = ItemAttribTypes.health, amount = 20 });
        item._attribList.Add(new ItemAttrib { type = ItemAttribTypes.energy, amount = 10 });
        item._attribList.Add(new ItemAttrib { type = ItemAttribTypes.speed, amount = 0.5f });
        item._attribList.Add(new ItemAttrib { type = ItemAttribTypes.resist, damageType = Damage.DamageType.ice, amount = 4 });
        player.SendMessage("Pickup", ring);
        Health health = player.GetComponent<Health>();
        // 100 + 20 health, 100 + 10 energy, a speed scale of 1 + 0.5, and 4 ice resistance;
        // physical resistance stays 0.
        Assert.Equal(120, health.max);
        Assert.Equal(110, Energy().max);
        Assert.Equal(1.5f, player.GetComponent<AIMovement>().speedScale);
        Assert.Equal(4, health.GetResistance(Damage.DamageType.ice));
        Assert.Equal(0, health.GetResistance(Damage.DamageType.physical));
    }

    [Fact]
    public void TargetedCastBeyondTheSkillRangeIsRefused() {
        Away();
        // 9 units north is beyond Fireball's range of 5.
        Health goblin = Enemy(0, 9);
        ClickOn(goblin);
        Click("QB2");   // Fireball, range 5
        Assert.Equal(100, Energy().current, 0);
        // A refused cast spends nothing and starts no cooldown.
        Assert.True(Play.Get<UIButton>("HUD/QuickBar/QB2").isEnabled);

        // At 4 units, the goblin is in range, so the same click now casts.
        goblin.transform.position = player.transform.position + new Vector3(0, 0, 4);
        Click("QB2");
        Assert.Equal(85, Energy().current, 0);
        Assert.NotNull(Host.FindPath("FireballFX(Clone)"));
    }

    [Fact]
    public void HeartbeatFollowsTheWoundsAndStopsWhenHealedOrDead() {
        Health health = player.GetComponent<Health>();
        AudioSource beat = Play.Get<AudioSource>("Music/Heartbeat");
        // At a quarter of max health, the beat plays at half volume.
        health.current = health.max / 4;
        Host.Frame();
        Assert.True(beat.isPlaying);
        Assert.Equal(0.5f, beat.volume, 2);
        Click("QB10");   // Heal
        Host.Frame();
        Assert.False(beat.isPlaying);

        health.current = 10;
        Host.Frame();
        Assert.True(beat.isPlaying);
        // Death stops the beat even though health is still low.
        health.OnDamage(new Hit(1000));
        Host.Frame();
        Assert.False(beat.isPlaying);
    }

    [Fact]
    public void FireballPassesTheGoblinsAgroSphereAndHitsIt() {
        // The tutorial's own goblin is used, not one made by Enemy, so its agro sphere lies in the
        // fireball's path.
        Health goblin = Play.Get<TutorialMapStart>("Tutorial").startMob.GetComponent<Health>();
        player.transform.position = goblin.transform.position + new Vector3(4, 0, 0);
        player.SendMessage("Stop");
        Host.Frame();
        ClickOn(goblin);
        Click("QB2");
        Press(KeyCode.X);   // so that only the fireball hurts it
        Host.Run(1);
        // 20 to 30 covers the 25 fire with the spread allowed in the other fireball test.
        Assert.InRange(goblin.max - goblin.current, 20, 30);
    }

    [Fact]
    public void ABuildInsideTheBannersAuraLeavesTheHitAtBaseTimesBonusAfterLeaving() {
        Plot banner = Play.Get<Plot>("Plots/Plot1"), tent = Play.Get<Plot>("Plots/Plot2");
        banner.gameObject.SetActive(true);
        tent.gameObject.SetActive(true);
        Host.Frame();
        banner.Build(Resources.Load("Structures/Banner") as GameObject);
        TownCenter.Instance.OnFinishBuilt(banner);
        // 3 units south of the banner, inside its aura.
        player.transform.position = banner.transform.position + new Vector3(0, 0, -3);
        player.SendMessage("Stop");
        Host.Frame();
        Assert.Equal(10 * 1.2f * 1.2f, player.baseHit.damageArray[0].amount, 3);   // the town's bonus and the aura's
        tent.Build(Resources.Load("Structures/Tent") as GameObject);
        TownCenter.Instance.OnFinishBuilt(tent);
        Away();
        Host.Frame();
        // Out of the aura, only the town's factor of 1.2 is left on the base hit.
        Assert.Equal(10 * 1.2f, player.baseHit.damageArray[0].amount, 3);
    }
}
