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

	void OnKilledTarget(GameObject victim) {
		player.kegKills++;
		player.totalKills++;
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
