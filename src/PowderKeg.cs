using UnityEngine;
using System.Collections;

/// <summary>
/// A powder keg the player places. It blows up when an enemy walks into its trigger.
/// </summary>
public class PowderKeg : MonoBehaviour {
	private const float KILL_CAM_TIME = 2.0f;	// How long the camera follows the blast

	public static bool isKillCamEnabled = true;

	public float radius = 5.0f;			// Enemies on the Agents layer within this are damaged
	public float damage = 100.0f;

	private PlayerMaster player;
	private bool hasExploded = false;

	void Awake() {
		player = GameObject.Find("Player").GetComponent<PlayerMaster>();
	}

	void OnTriggerEnter(Collider other) {
		if (hasExploded || other.tag != "Enemy")
			return;
		hasExploded = true;
		player.KegCount--;
		// The keg is the hit's source, so it hears OnKilledTarget for each kill.
		Hit hit = new Hit(gameObject, new Damage(damage, Damage.DamageType.fire));
		foreach (Collider col in Physics.OverlapSphere(transform.position, radius, 1 << LayerMask.NameToLayer("Agents"))) {
			if (col.tag == "Enemy")
				col.gameObject.SendMessage("OnDamage", hit, SendMessageOptions.DontRequireReceiver);
		}
		StartCoroutine(KillCam());
	}

	// A keg kill counts under its kind as the player's other kills do.
	void OnKilledTarget(GameObject victim) {
		player.kegKills++;
		player.totalKills++;
		string kind = victim.name.Replace("(Clone)", "");
		int count;
		player.killStats.TryGetValue(kind, out count);
		player.killStats[kind] = count + 1;
	}

	IEnumerator KillCam() {
		collider.enabled = false;
		if (isKillCamEnabled) {
			Camera.main.SendMessage("FollowZoomedTarget", gameObject);
			yield return new WaitForSeconds(KILL_CAM_TIME);
			Camera.main.SendMessage("FollowPlayer");
		}
		Destroy(gameObject);
	}
}
