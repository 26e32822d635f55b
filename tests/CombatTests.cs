/*
 * Plays out fights in the arena scene, where an orc, a mob, a toon and a troll wave mob meet two
 * villagers and an archer, and checks targeting, leashing, deaths, projectiles, area hits and
 * conditions. Arena loads the scene and then installs a log handler that keeps every line
 * containing Error or Exception, and most tests end by requiring that list to be empty. Listener
 * counts the death, hurt and kill messages that a Health sends around it. Play time passes through
 * Host.Frame and Host.Run, but conditions expire on the wall clock, so the condition tests call
 * Thread.Sleep.
 */
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

public class CombatTests {
    /// <summary>
    /// A new list for each test, since xUnit creates a fresh instance of the class for every test.
    /// </summary>
    readonly List<string> errors = new List<string>();

    // The arena, with every error or exception line kept.
    void Arena() {
        Play.Scene("arena");
        // Installed after the scene loads, so only lines logged from here on are kept.
        Host.log = line => { if (line.Contains("Error") || line.Contains("Exception")) errors.Add(line); };
    }

    static GameObject Find(string path) {
        return Host.FindPath(path);
    }

    // Counts the death and hurt messages an object gets.
    class Listener : MonoBehaviour {
        public int died, hurt, killed;
        public GameObject last;
        /// <summary>
        /// last holds the argument of the latest OnDie or OnKilledTarget: the killer for the victim
        /// itself, the victim for the notifier and the killer.
        /// </summary>
        void OnDie(GameObject go) { died++; last = go; }
        void OnHurt(Hit hit) { hurt++; }
        void OnKilledTarget(GameObject go) { killed++; last = go; }
    }

    [Fact]
    public void EnemiesKillTheirTargetsAndGoBackToRoaming() {
        Arena();
        // 30 s is enough for the enemies to kill both villagers and the archer, after which
        // neither the orc nor the mob holds a target.
        Host.Run(30);
        foreach (string v in new[] { "VillagerA", "VillagerB", "Archer" }) {
            Assert.True(Play.Get<Health>(v).isDead, v);
        }
        Assert.Null(Play.Get<OrcAI>("Orc").myTargetObject);
        Assert.Null(Play.Get<MobAI>("Mob").myTargetObject);
        Vector3 orc = Find("Orc").transform.position, mob = Find("Mob").transform.position;
        // Positions are read once the targets are gone; any change over the next 8 s shows
        // roaming. Assert.NotEqual on Vector3 uses the exact Equals, so even a small step counts.
        Host.Run(8);
        Assert.NotEqual(orc, Find("Orc").transform.position);
        Assert.NotEqual(mob, Find("Mob").transform.position);
        Assert.Empty(errors);
    }

    [Fact]
    public void EnemiesKilledThroughHealthStopAndPlayTheirDeath() {
        Arena();
        Host.Run(1);
        // Slam on Impacts is the area hit that kills the orc; the mob and toon are killed by
        // 500-point hits credited to the archer.
        Find("Impacts").SendMessage("EnableObject", "Slam");
        foreach (string e in new[] { "Mob", "Toon" }) {
            Hit kill = new Hit(500);
            kill.source = Find("Archer");
            Find(e).SendMessage("OnDamage", kill);
        }
        Host.Run(1);
        // The orc's death shows as its Animator flag, the mob's and toon's as a playing die clip.
        Assert.True(Play.Get<Animator>("Orc").GetBool("isDead"));
        Assert.True(Play.Get<Animation>("Mob").IsPlaying("die"));
        Assert.True(Play.Get<Animation>("Toon").IsPlaying("die"));
        foreach (string e in new[] { "Orc", "Mob", "Toon" }) {
            Assert.True(Play.Get<Health>(e).isDead, e);
            // Each dead enemy has stopped navigating and has its Agro child switched off.
            Assert.False(Play.Get<NavMeshAgent>(e).enabled, e);
            Assert.False(Find(e + "/Agro").activeSelf, e);
        }
        Vector3 at = Find("Mob").transform.position;
        // After 15 s the dead mob lies where it fell, while the toon has been removed from the
        // scene.
        Host.Run(15);
        Assert.Equal(at, Find("Mob").transform.position);
        Assert.Null(Find("Toon"));
        Assert.Empty(errors);
    }

    [Fact]
    public void EnemiesLeashHomeAndTheToonDropsATargetThatLeavesItsAgro() {
        Arena();
        // The frost area is switched off so that it plays no part here.
        Find("Frost").SetActive(false);
        Host.Run(0.5f);
        // Each target stays within the enemy's agro range but strays past it from home.
        foreach (string v in new[] { "VillagerA", "VillagerB" }) {
            Health h = Play.Get<Health>(v);
            // Health raised to 1000 so the villagers live through the 6 s chase.
            h.max = h.current = 1000;
            h.transform.position += new Vector3(0, 0, 17);
        }
        Find("Archer").transform.position = new Vector3(0, 0, 40);
        Host.Run(6);
        Assert.Null(Play.Get<OrcAI>("Orc").myTargetObject);
        Assert.Null(Play.Get<MobAI>("Mob").myTargetObject);
        // Assert.Equal compares Vector3 with the exact Equals, so each destination must be exactly
        // the enemy's home: (-20, 0, 0) for the orc and (20, 0, 0) for the mob.
        Assert.Equal(new Vector3(-20, 0, 0), Play.Get<NavMeshAgent>("Orc").destination);
        Assert.Equal(new Vector3(20, 0, 0), Play.Get<NavMeshAgent>("Mob").destination);
        // The archer, 40 units out, stands outside the toon's agro, and the toon no longer heads
        // for that spot.
        Assert.NotEqual(new Vector3(0, 0, 40), Play.Get<NavMeshAgent>("Toon").destination);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheToonInTheFrostAreaSlowsAndTakesConditionDamage() {
        Arena();
        Host.Run(0.5f);
        Health toon = Play.Get<Health>("Toon");
        // Read after the bolt's hit, so only the frost area's damage follows.
        float afterBolt = toon.current;
        Host.Run(3);
        // Three seconds in the frost cost exactly 3, one a second, checked to 3 decimals; the
        // toon's speed is 3.5 scaled by the frozen factor, and frozen is its worst condition.
        Assert.Equal(afterBolt - 3, toon.current, 3);
        Assert.Equal(3.5f * Condition.MOVEMENT_FROZEN, Play.Get<NavMeshAgent>("Toon").speed, 3);
        Assert.Equal(Condition.ConditionType.frozen, Play.Get<AiToon>("Toon").worstCondition.conditionType);
        Assert.Empty(errors);
    }

    [Fact]
    public void ProjectileAreaHitAndArrowReachTheirTargets() {
        Arena();
        Host.Run(0.5f);
        // 20 damage within 20% from the bolt, and the frost area's first 1.
        float lost = 100 - Play.Get<Health>("Toon").current;
        // The range is 20 ± 20 %, i.e. 16 to 24, plus the frost area's first 1: 17 to 25.
        Assert.InRange(lost, 17, 25);
        // The bolt stays as a child of the toon it struck, with its collider switched off.
        Assert.NotNull(Find("Toon/Bolt"));
        Assert.False(Find("Toon/Bolt").GetComponent<Collider>().enabled);

        Vector3 crate = Find("Crate").transform.position;
        // The Slam area hit kills the orc and moves the crate, while VillagerA lives.
        Find("Impacts").SendMessage("EnableObject", "Slam");
        Host.Run(0.5f);
        Assert.True(Play.Get<Health>("Orc").isDead);
        Assert.False(Play.Get<Health>("VillagerA").isDead);
        Assert.NotEqual(crate, Find("Crate").transform.position);

        GameObject arrow = Find("Archer/Quiver/Arrow");
        Vector3 rest = arrow.transform.position;
        // Aimed 60 along z; half a second later the arrow has left the quiver and passed z = 40.
        arrow.SendMessage("Shoot", new Vector3(0, 1.5f, 60));
        Host.Run(0.5f);
        Assert.Null(arrow.transform.parent);
        Assert.True(arrow.transform.position.z > 40);
        // Three seconds more and it is back under Quiver, at exactly its resting position.
        Host.Run(3);
        Assert.Equal("Quiver", arrow.transform.parent.name);
        Assert.Equal(rest, arrow.transform.position);
        Assert.Empty(errors);
    }

    [Fact]
    public void AStoppedArrowIsDestroyedAndTheAreaHitStrikesEachTimeItIsEnabled() {
        Arena();
        Arrow arrow = Play.Get<Arrow>("Archer/Quiver/Arrow");
        // With auto-return off, the shot arrow stays loose in the scene until it is destroyed.
        arrow.isAutoReturned = false;
        // One frame runs first, so the arrow has had its first frame before Shoot.
        Host.Frame();
        arrow.Shoot(new Vector3(0, 1.5f, 60));
        Host.Run(4);
        // Unparented, it is found at the root as Arrow: still there at 4 s, gone by 6.5 s.
        Assert.NotNull(Find("Arrow"));
        Host.Run(2.5f);
        Assert.Null(Find("Arrow"));

        Health orc = Play.Get<Health>("Orc");
        orc.max = orc.current = 450;
        GameObject impacts = Find("Impacts");
        impacts.SendMessage("EnableObject", "Slam");
        impacts.SendMessage("EnableObject", "Slam");
        // The orc loses 200 over the two back-to-back sends of Slam (450 to 250) and another 200
        // when none is sent before Slam (250 to 50).
        Assert.Equal(250, orc.current);
        impacts.SendMessage("EnableObject", "none");
        impacts.SendMessage("EnableObject", "Slam");
        Assert.Equal(50, orc.current);
    }

    [Fact]
    public void DamageIsResistedHealsUpToMaxAndSparesTheImmune() {
        Play.Scene("arena");
        Health h = new GameObject("Dummy").AddComponent<Health>();
        Listener l = h.gameObject.AddComponent<Listener>();
        h.resistances[(int)Damage.DamageType.fire] = 5;
        // Fire 20 less the resistance of 5 is 15, plus 3 ice unresisted: 100 - 18 = 82. OnDamage
        // reports true for this hit.
        Assert.True(h.OnDamage(new Hit(null, new[] { new Damage(20, Damage.DamageType.fire), new Damage(3, Damage.DamageType.ice) })));
        Assert.Equal(82, h.current);
        // 4 fire is fully resisted by 5: health stays at 82 and no OnHurt is sent, so hurt stays
        // at 1.
        h.OnDamage(new Hit(new Damage(4, Damage.DamageType.fire)));
        Assert.Equal(82, h.current);
        Assert.Equal(1, l.hurt);
        // A negative hit heals, and health stops at the maximum of 100.
        h.OnDamage(new Hit(-50));
        Assert.Equal(100, h.current);
        h.isImmune = true;
        // An immune target still reports true but loses nothing.
        Assert.True(h.OnDamage(new Hit(500)));
        Assert.Equal(100, h.current);
        h.current = 50;
        // Regeneration at 10 a second for 1 s takes 50 to 60; the heal of 70 is then capped at
        // 100.
        h.regenRate = 10;
        Host.Run(1);
        Assert.Equal(60, h.current, 0);
        h.Heal(70);
        Assert.Equal(100, h.current);
    }

    [Fact]
    public void DeathIsSentOnceToItselfItsNotifierAndTheKiller() {
        Play.Scene("arena");
        Health h = new GameObject("Victim").AddComponent<Health>();
        Listener self = h.gameObject.AddComponent<Listener>();
        Listener child = Kit.Obj("Agro", h.gameObject).AddComponent<Listener>();
        Listener notify = new GameObject("Notify").AddComponent<Listener>();
        Listener killer = new GameObject("Killer").AddComponent<Listener>();
        h.dieNotify = notify.gameObject;
        // Lowered directly, then a hit of nothing runs the death.
        h.current = -5;
        Hit hit = new Hit(0);
        hit.source = killer.gameObject;
        // OnDamage reports false on the killing call and again on the repeat, and each death
        // message below arrives once.
        Assert.False(h.OnDamage(hit));
        Assert.False(h.OnDamage(hit));
        Assert.True(h.isDead);
        Assert.Equal(0, self.hurt);
        // The victim's own OnDie carries the killer, and no OnHurt was sent for the zero hit.
        Assert.Equal((1, killer.gameObject), (self.died, self.last));
        // The Agro child also receives OnDie.
        Assert.Equal(1, child.died);
        // The dieNotify object and the killer are both given the victim, through OnDie and
        // OnKilledTarget.
        Assert.Equal((1, h.gameObject), (notify.died, notify.last));
        Assert.Equal((1, h.gameObject), (killer.killed, killer.last));
        // Health reads 0 after being set to -5, and a heal does not lift a dead target.
        h.Heal(30);
        Assert.Equal(0, h.current);
    }

    [Fact]
    public void ConditionsTimeOutAndGiveTheirDamage() {
        // No source; the frozen condition deals 2 and has expired once the 80 ms below have
        // passed.
        Condition frozen = new Condition(null, Condition.ConditionType.frozen, 2, 0.05f);
        // Only the condition built with a fifth argument reports IsDelayed.
        Condition later = new Condition(null, Condition.ConditionType.slowed, 1, 1, 0.5f);
        Assert.True(frozen.IsActive() && later.IsActive() && later.IsDelayed() && !frozen.IsDelayed());
        Damage d = Assert.Single(frozen.GetDamageEffects());
        Assert.Equal((2f, Damage.DamageType.ice), (d.amount, d.type));
        // The delayed slowed condition gives no damage effects.
        Assert.Empty(later.FindDamageEffects());
        // Frozen moves at a quarter of full speed, burning at full speed.
        Assert.Equal((0.25f, 1f), (frozen.GetMovementSpeed(), new Condition(null, Condition.ConditionType.burning, 1, 1).GetMovementSpeed()));
        // Conditions run on the wall clock, so a real 80 ms sleep is what lets the frozen
        // condition expire.
        Thread.Sleep(80);
        Assert.False(frozen.IsActive());
        Assert.Empty(frozen.GetDamageEffects());
        // A copy is active again and still finds the ice damage.
        Assert.Single(new Condition(frozen).FindDamageEffects());
        Assert.True(new Condition(frozen).IsActive());
    }

    [Fact]
    public void TheToonSuffersTheWorstOfEachTypeResistsFreezesAndRecovers() {
        Arena();
        Find("Frost").SetActive(false);
        Find("Bolt").SetActive(false);
        Host.Frame();
        GameObject go = Find("Toon");
        GameObject archer = Find("Archer");
        AiToon toon = go.GetComponent<AiToon>();
        Health health = go.GetComponent<Health>();
        health.resistances[(int)Damage.DamageType.poison] = 5;
        // Poison of 3 against a poison resistance of 5 is not taken at all, so the conditions list
        // stays empty.
        go.SendMessage("OnApplyCondition", new Condition(archer, Condition.ConditionType.poisoned, 3, 5));
        Assert.Empty(toon.conditions);
        go.SendMessage("OnApplyCondition", new Condition(archer, Condition.ConditionType.burning, 1, 5));
        go.SendMessage("OnApplyCondition", new Condition(archer, Condition.ConditionType.burning, 3, 5));
        go.SendMessage("OnApplyCondition", new Condition(archer, Condition.ConditionType.frozen, 2, 1.1f));
        // Of the two burnings, the one of 3 is kept as the worst of its type; health is at 99 once
        // these are applied.
        Assert.Equal(3, toon.worstConditions[Condition.ConditionType.burning].amount);
        Assert.Equal(99, health.current);
        Host.Run(1.05f);
        // One tick of the worst burning (3) and the frozen (2), not all three.
        Assert.Equal(94, health.current);
        // Paralysis stops the toon's Animation and zeroes its agent's velocity.
        go.SendMessage("OnApplyCondition", new Condition(archer, Condition.ConditionType.paralyzed, 0, 1.1f));
        Assert.False(go.GetComponent<Animation>().enabled);
        Assert.Equal(Vector3.zero, go.GetComponent<NavMeshAgent>().velocity);
        // A real 1.2 s sleep outlasts the 1.1 s frozen and paralyzed conditions; the next second
        // of play finds them expired, turns the animation back on and leaves only burning among
        // the worst conditions.
        Thread.Sleep(1200);
        Host.Run(1.05f);
        Assert.True(go.GetComponent<Animation>().enabled);
        Assert.Equal(Condition.ConditionType.burning, Assert.Single(toon.worstConditions.Values).conditionType);
        Assert.Empty(errors);
    }

    [Fact]
    public void AKillWithNoSourceLeavesTheIdleMobAndToonDeadWithoutAnError() {
        Arena();
        Find("Frost").SetActive(false);
        Find("Bolt").SetActive(false);
        // VillagerB and the archer are moved far off, so the mob and toon are idle when struck.
        Find("VillagerB").transform.position = new Vector3(60, 0, 60);
        Find("Archer").transform.position = new Vector3(-60, 0, 60);
        Host.Frame();
        foreach (string e in new[] { "Mob", "Toon" }) {
            // A hit with no source still kills each enemy and disables its agent, with no error
            // logged.
            Find(e).SendMessage("OnDamage", new Hit(500));
            Assert.True(Play.Get<Health>(e).isDead, e);
            Assert.False(Play.Get<NavMeshAgent>(e).enabled, e);
        }
        Assert.Empty(errors);
    }

    [Fact]
    public void AConditionTakenJustAfterTheLastExpiredTicksOnceASecond() {
        Arena();
        Find("Frost").SetActive(false);
        Find("Bolt").SetActive(false);
        Host.Frame();
        // The toon and a wave mob: each burns 1, the loop finds it expired, then a burning of 2 starts.
        Health[] burnt = { Play.Get<Health>("Toon"), Play.Get<Health>("Troll") };
        float[] before = { burnt[0].current, burnt[1].current };
        // Burning of 1 for 1.1 s, then a real 1.2 s sleep, so it has expired by the next tick.
        foreach (Health h in burnt) h.SendMessage("OnApplyCondition", new Condition(null, Condition.ConditionType.burning, 1, 1.1f));
        Thread.Sleep(1200);
        Host.Run(1.05f);
        // The later burning of 2 must tick on its own; the total loss is 5, checked to 3 decimals,
        // for both the toon and the troll.
        foreach (Health h in burnt) h.SendMessage("OnApplyCondition", new Condition(null, Condition.ConditionType.burning, 2, 5));
        Host.Run(1.05f);
        Assert.Equal(before[0] - 5, burnt[0].current, 3);
        Assert.Equal(before[1] - 5, burnt[1].current, 3);
        Assert.Empty(errors);
    }

    [Fact]
    public void TheToonKeepsFightingItsTargetWhenAnotherVillagerPassesThroughItsAgro() {
        Arena();
        Find("Frost").SetActive(false);
        Find("Bolt").SetActive(false);
        Host.Run(1);
        Transform passer = Find("VillagerB").transform;
        // VillagerB is placed 3 units from the toon for one frame, inside its agro, then sent far
        // away.
        passer.position = Find("Toon").transform.position + new Vector3(3, 0, 0);
        Host.Frame();
        passer.position = new Vector3(60, 0, 60);
        Host.Run(1);   // a swing begun before lands
        Health archer = Play.Get<Health>("Archer");
        float before = archer.current;
        Host.Run(3);
        // The archer keeps losing health over the next 3 s, so the toon stayed on it.
        Assert.True(archer.current < before);
        Assert.Empty(errors);
    }

    [Fact]
    public void AnArrowShotBeforeItsFirstFrameStillReturnsToItsQuiver() {
        Arena();
        GameObject arrow = Find("Archer/Quiver/Arrow");
        Vector3 rest = arrow.transform.position;
        // Shoot comes before the arrow has run any frame; 3.5 s later it is back under Quiver at
        // exactly its resting place.
        arrow.GetComponent<Arrow>().Shoot(new Vector3(0, 1.5f, 60));
        Host.Run(3.5f);
        Assert.Equal("Quiver", arrow.transform.parent.name);
        Assert.Equal(rest, arrow.transform.position);
    }

    [Fact]
    public void AWaveMobWithTwoMeshesOfOneNameGivesWayToItsRagdoll() {
        Arena();
        Host.Frame();
        GameObject troll = Find("Troll");
        // Two visible meshes of one name, as a model's left and right pieces may be.
        Kit.Art(Kit.Obj("strap", troll));
        Kit.Art(Kit.Obj("strap", troll));
        // A hit of 1000 kills the troll; one frame later the troll is gone and its ragdoll
        // instance is in the scene, with no error from the repeated mesh names.
        troll.SendMessage("OnDamage", new Hit(1000));
        Host.Frame();
        Assert.Null(Find("Troll"));
        Assert.NotNull(Find("TrollRagdoll(Clone)"));
        Assert.Empty(errors);
    }

    [Fact]
    public void AMobWithoutAMarkerOrAnAgroChildStillStarts() {
        Arena();
        // Neither child is under the mob when it starts.
        Find("Mob/minimap-marker-enemy").transform.parent = null;
        Find("Mob/Agro").transform.parent = null;
        Host.Frame();
        MobAI mob = Play.Get<MobAI>("Mob");
        // The mob still makes itself the source of its base hit.
        Assert.Same(mob.gameObject, mob.baseHit.source);
        Assert.Empty(errors);
    }

    [Fact]
    public void AModelWithoutRunOrAttackStartsPlaysHurtForHitAndAStateSetFromOutside() {
        Arena();
        GameObject model = Kit.Obj("Model", null, 0, 0, -10);
        Animation clips = model.AddComponent<Animation>();
        // Only idle, walk and hurt clips, each 0.5 s long; there is no run or attack clip.
        foreach (string name in new[] { "idle", "walk", "hurt" }) clips.AddClip(new AnimationClip(name, 0.5f), name);
        SetAniState state = model.AddComponent<SetAniState>();
        Host.Frame();
        // Set directly on the component; after the next frame the hurt clip is playing.
        state.toonState = ToonState.hit;   // as a script sets it
        Host.Frame();
        Assert.True(clips.IsPlaying("hurt"));
        Assert.Empty(errors);
    }
}
