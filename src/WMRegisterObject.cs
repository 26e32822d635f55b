/*
 * Registers its object as an open window with WindowManager while it is enabled, and unregisters
 * it without deactivating it when disabled.
 */
using UnityEngine;

public class WMRegisterObject : MonoBehaviour {

	void OnEnable () {
		WindowManager.Instance.Open (gameObject);
	}
	
	void OnDisable() {
		WindowManager.Instance.UnRegister (gameObject);
	}
}
