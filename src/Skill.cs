/*
 * Holds one skill's tuning, text, assets, damage and condition, and places its effects or
 * projectile in the world. SetSource ties the damage and condition to a caster. SpawnFX builds an
 * effect at a target: either a ground area that applies its own Condition built from this one, or
 * a timed effect at the target. SpawnProjectile launches the prefab from the caster as a trigger
 * projectile carrying the damage, condition and chance.
 */
using UnityEngine;
public class Skill
{
    public enum TargetTypes {self, player, enemy, ground, any};
    public float lastCast = 0;
    public float energy = 1;
    public float castTime = 1;
    public float cooldown = 1;
    public int minLockLevel = 0;
    public float range = 5;
    public float effectRadius = 2.5f;
    public float projectileSpeed = 0;
    public float conditionChance = 1;
    public float scalePerLevel = 0.05f;
    public bool playerSafe = true;
    public string title = string.Empty;
    public string iconName = string.Empty;
    public string text = string.Empty;
    public GameObject prefabFX;
    public GameObject castPrefabFX;
    public AudioClip castAudio;
    public AudioClip impactAudio;
    public GameObject impactPrefabFX;
    /// <summary>
    /// This drives the tooltip text and whether SpawnFX attaches the effect to the target or leaves
    /// it in place. It also picks which hit mask a projectile ignores.
    /// </summary>
    public Skill.TargetTypes canTarget = Skill.TargetTypes.enemy;
    public Damage damage;
    public Condition condition;
    public void  SetSource(GameObject sourceGO){
        if (damage != null) damage.source = sourceGO;
        if (condition != null) condition.sourceGO = sourceGO;
    }
    public string TargetTypeText(){
        string msg = "Enemies";
        switch (canTarget) {
            case Skill.TargetTypes.enemy: msg = "Enemies"; break;
            case Skill.TargetTypes.self: msg ="Only Self"; break;
            case Skill.TargetTypes.player: msg = "Self, other players"; break;
            case Skill.TargetTypes.ground: msg = "Ground"; break;
            case Skill.TargetTypes.any: msg = "Any"; break;
        }
        return msg;
    }
    public void SpawnFX(GameObject targetGO){
        LayerMask specialEffect = LayerMask.NameToLayer("Ignore Raycast");
        if (prefabFX == null) {
            return;
        }
        // This empty holder is named after the skill. Unless the skill targets ground, it is
        // parented to the target so the effect follows it; otherwise it stays where the target
        // stood.
        GameObject skillGO = new GameObject(this.title);
        skillGO.transform.position = targetGO.transform.position;
        // spawn prefab at place
        if (canTarget != Skill.TargetTypes.ground) skillGO.transform.parent = targetGO.transform;
        GameObject effectGO = (GameObject)GameObject.Instantiate(prefabFX, targetGO.transform.position, Quaternion.identity);
        effectGO.transform.parent = skillGO.transform;
        effectGO.layer = specialEffect;
        // A ground skill with a condition becomes an area effect. It holds a new Condition built
        // from this one, waits castTime before starting, and uses effectRadius as its radius, for
        // example 3.5 for Cloud Strike.
        if (canTarget == Skill.TargetTypes.ground && condition != null){
            AOECondition aoe = effectGO.AddComponent<AOECondition>();
            aoe.condition = new Condition(this.condition);
            if (canTarget == Skill.TargetTypes.player || canTarget == Skill.TargetTypes.self) {
                aoe.effectPlayer = true;
            } else {
                aoe.effectPlayer = false;
            }
            aoe.startDelay = castTime;
            aoe.radius = effectRadius;
            aoe.soundFX = castAudio;
            aoe.init();
        } else {
            // play spell audio
            if (castAudio != null) AudioSource.PlayClipAtPoint(castAudio, skillGO.transform.position);
            // Lives as long as the condition plus its delay, for example 7 + 0 = 7s, or
            // AutoDestruct's default 10s without a condition, as for Heal.
            AutoDestruct destroyer = skillGO.AddComponent<AutoDestruct>();
            if (condition != null){
                destroyer.destroyTimeSecs = condition.duration+condition.delay;
            }
        }
    }
    public void SpawnProjectile(GameObject sourceGO, Vector3 targetPos, Vector3 offset){
        if (prefabFX == null){
            Debug.LogWarning("No prefab found for projectile.");
            return;
        }
        // The prefab must carry a Rigidbody and a SphereCollider, plus an AudioSource when
        // castAudio is set, because the lines below use them directly.
        GameObject projectileGO = (GameObject)GameObject.Instantiate(prefabFX, sourceGO.transform.position+offset, Quaternion.identity);
        Projectile projectile = projectileGO.AddComponent<Projectile>();
        if (canTarget == Skill.TargetTypes.player){
            projectile.ignoreMask = Projectile.HitMask.player;
        } else if (canTarget == Skill.TargetTypes.enemy) {
            projectile.ignoreMask = Projectile.HitMask.enemy;
        } else {
            projectile.ignoreMask = Projectile.HitMask.none;
        }
        projectile.speed = projectileSpeed;
        projectile.damageOnHit = damage;
        projectile.conditon = condition;
        projectile.conditionChance = conditionChance;
        projectile.sourceGO = sourceGO;
        projectile.impactAudio = impactAudio;
        // This stops physics reporting contacts between the new projectile and the caster it
        // spawns beside.
        Physics.IgnoreCollision(projectile.collider, sourceGO.collider);
        projectile.rigidbody.useGravity = false;
        projectileGO.transform.LookAt(targetPos);
        // VelocityChange ignores mass, so the projectile leaves at projectileSpeed along its
        // facing, for example 15 units per second for Fireball.
        projectile.rigidbody.AddForce(projectileGO.transform.forward*projectileSpeed, ForceMode.VelocityChange);
        ((SphereCollider)projectile.collider).radius = 0.2f;
        projectile.collider.isTrigger = true;
        if (castAudio != null){
            projectile.audio.clip = castAudio;
            projectile.audio.Play();
        }
    }
}
