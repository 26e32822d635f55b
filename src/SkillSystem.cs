/*
 * Builds the table of skill definitions, keyed by title, and hands them out by name. init fills
 * the table once per instance, guarded by isLoaded, so QuickBarSlot's shared static instance can
 * call it from every slot's Start. Each region sets one Skill's numbers, text, target type, damage
 * or condition, loads its prefab and sounds from Resources, then adds it. Callers get the same
 * Skill object for a title every time, so changes such as lastCast or SetSource reach every
 * holder.
 */
using UnityEngine;
using System.Collections.Generic;

	public class SkillSystem {
        /// <summary>
        /// Keys are the titles, matched exactly and case-sensitively, so GetSkill must be asked for
        /// names such as "Toxic Bolt" as written here.
        /// </summary>
        private Dictionary<string,Skill> _skills = new Dictionary<string,Skill>();
        private bool isLoaded = false;
        public Skill GetSkill(string name){
            Skill s;
            // A missing name leaves s at null, so unknown titles return null rather than throwing.
            // QuickBarSlot disables its button in that case.
            _skills.TryGetValue(name, out s);
            return s;
        }
        public void init () {
            // Without this guard, a second run would call Add with titles already present and
            // throw.
            if (isLoaded) return;
            Skill skill;
            #region Tainted Soil
            skill = new Skill();
            skill.title = "Tainted Soil";
            skill.iconName = "tainted-soil";
            skill.text = "Taint the soil to deal damage over time\n to any enemies who enter";
            skill.castTime = 0.5f;
            skill.range = 5;
            skill.cooldown = 20;
            skill.energy = 25;
            // QuickBarSlot later calls SetSource with the player, which assigns the condition's
            // sourceGO.
            skill.condition = new Condition(null, Condition.ConditionType.poisoned, 10, 7, 0);

            // Ground targeting makes SpawnFX build an area effect from this condition rather than
            // a timed effect on the target.
            skill.canTarget = Skill.TargetTypes.ground;
            // Resources.Load returns null when no asset matches, and the as cast yields null for
            // the wrong type. SpawnFX then returns without spawning anything.
            skill.prefabFX = Resources.Load("Tainted-SoilFX") as GameObject;
            skill.castAudio = Resources.Load("Tainted-Soil-Loop") as AudioClip;
            _skills.Add(skill.title, skill); 
            #endregion

            #region Cloud Strike
            skill = new Skill();
            skill.title = "Cloud Strike";
            skill.iconName = "cloud-strike";
            skill.text = "Summon a bolt of lightning from the\nheavens to strike all foes in target area";
            skill.castTime = 0.4f;
            skill.range = 5;
            skill.cooldown = 20;
            skill.energy = 25;
            skill.effectRadius = 3.5f;
            skill.canTarget = Skill.TargetTypes.ground;
            skill.condition = new Condition(null, Condition.ConditionType.shocked, 100, 1, 0);
            skill.prefabFX = Resources.Load("Cloud-StrikeFX") as GameObject;
            skill.castAudio = Resources.Load("cloud-strike") as AudioClip;
            _skills.Add(skill.title, skill); 
            #endregion

            #region Downpour
            skill = new Skill();
            skill.title = "Downpour";
            skill.iconName = "downpour";
            skill.text = "Causes heavy rain over area slowing all\n enemies in the mud";
            skill.castTime = 0.5f;
            skill.range = 5;
            skill.cooldown = 20;
            skill.energy = 25;
            skill.condition = new Condition(null, Condition.ConditionType.slowed, 0.5f, 7, 0);
            skill.canTarget = Skill.TargetTypes.ground;
            skill.prefabFX = Resources.Load("DownpourFX") as GameObject;
            skill.castAudio = Resources.Load("downpour") as AudioClip;
            _skills.Add(skill.title, skill); 
            #endregion
            
            #region Paralyse
            skill = new Skill();
            skill.title = "Paralyse";
            skill.iconName = "paralyse";
            skill.text = "Magical hex that binds target preventing\nattacking or movement";
            skill.range = 5;
            skill.cooldown = 20;
            skill.energy = 10;
            skill.condition = new Condition(null, Condition.ConditionType.paralyzed, 0.001f, 5, 0);

            // Enemy targeting keeps SpawnFX's holder parented to the target, and it is destroyed
            // by AutoDestruct instead of becoming an area.
            skill.canTarget = Skill.TargetTypes.enemy;
            skill.prefabFX = Resources.Load("ParalyseFX") as GameObject;
            skill.castAudio = Resources.Load("spell02") as AudioClip;
            _skills.Add(skill.title, skill); 
            #endregion

            #region Ensnare
            skill = new Skill();
            skill.title = "Ensnare"; 
            skill.iconName = "ensnare";
            skill.text = "Slow target movement speed";
            skill.castTime = 0.5f;
            skill.range = 5;
            skill.cooldown = 20;
            skill.energy = 10;
            skill.condition = new Condition(null, Condition.ConditionType.slowed, 0.25f, 5, 0);

            // Ensnare sets no prefabFX, so SpawnFX returns at once and SpawnProjectile only logs a
            // warning for it.
            skill.canTarget = Skill.TargetTypes.enemy;
            _skills.Add(skill.title, skill); 
            #endregion
            
            #region Toxic Bolt
            skill = new Skill();
            skill.title = "Toxic Bolt";
            skill.iconName = "poison-bolt";
            skill.text = "Hurls a bolt of toxins at the target with\nchance of poison target";
            skill.castTime = 0;
            skill.range = 5;
            skill.projectileSpeed = 20;
            skill.cooldown = 1;
            skill.energy = 5;
            // A chance of 0.25 reads in the tooltip as "Has 25% chance of condition". A value of 1
            // or more reads as a certain infliction.
            skill.conditionChance = 0.25f;
            skill.damage = new Damage(8, Damage.DamageType.poison);
            skill.condition = new Condition(null, Condition.ConditionType.poisoned, 5, 5, 0);
            // Any as the target type makes projectiles use HitMask.none and the tooltip list
            // "Any".
            skill.canTarget = Skill.TargetTypes.any;
            skill.prefabFX = Resources.Load("Poison-BoltFX") as GameObject;
            skill.castAudio = Resources.Load("spell01") as AudioClip;
            skill.impactAudio = Resources.Load("poison-splat") as AudioClip;
            _skills.Add(skill.title, skill);
            #endregion

            #region Ice Blast
            skill = new Skill();
            skill.title = "Ice Blast";
            skill.iconName = "ice-blast";
            skill.text = "Shower the target with shards of ice that\nhave a chance to freeze target";
            skill.castTime = 0;
            skill.range = 5;
            skill.projectileSpeed = 18;
            skill.cooldown = 1;
            skill.energy = 10;
            skill.conditionChance = 0.5f;
            skill.damage = new Damage(10, Damage.DamageType.ice);
            skill.condition = new Condition(null, Condition.ConditionType.frozen, 8, 5, 0);
            skill.canTarget = Skill.TargetTypes.any;
            skill.prefabFX = Resources.Load("Ice-BlastFX") as GameObject;
            skill.castAudio = Resources.Load("ice-blast") as AudioClip;
            _skills.Add(skill.title, skill);
            #endregion

            #region Fireball
            skill = new Skill();
            skill.title = "Fireball";
            skill.iconName = "fireball";
            skill.text = "Hurls a ball of fire at the target with a\nsmall chance to cause burning";
            skill.castTime = 0.5f;
            skill.range = 5;
            skill.projectileSpeed = 15;
            // CooldownTimer disables the slot and sweeps its fill over these 5 seconds.
            skill.cooldown = 5;
            skill.energy = 15;
            skill.conditionChance = 0.1f;
            skill.damage = new Damage(25, Damage.DamageType.fire);
            skill.condition = new Condition(null, Condition.ConditionType.burning, 10, 5, 0);
            skill.canTarget = Skill.TargetTypes.any;
            skill.prefabFX = Resources.Load("FireballFX") as GameObject;
            skill.castAudio = Resources.Load("fireball") as AudioClip;
            skill.impactAudio = Resources.Load("fire-hit") as AudioClip;
            _skills.Add(skill.title, skill);
            #endregion
            
            #region Heal
            skill = new Skill();
            skill.title = "Heal";
            skill.iconName = "heal";
            skill.text = "Heals target player or self if non-player\n is targeted";
            skill.castTime = 1;
            skill.range = 5;
            skill.cooldown = 20;
            skill.energy = 15;
            // If this yields a negative amount, the tooltip prints its negation and says heal on
            // use instead of naming a damage type.
            skill.damage = new Damage(-100);

            // Player targeting lists as "Self, other players" and selects HitMask.player in
            // SpawnProjectile.
            skill.canTarget = Skill.TargetTypes.player;
            skill.prefabFX = Resources.Load("HealFX") as GameObject;
            _skills.Add(skill.title, skill);
            #endregion
            isLoaded = true;
        }
	}
