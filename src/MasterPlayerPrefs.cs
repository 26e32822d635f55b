using UnityEngine;

/// <summary>
/// Game-wide settings: the build's development flags and saved options.
/// </summary>
public static class MasterPlayerPrefs {
	public static bool isDevMode = false;
	public static bool isCheatsEnabled = false;

	/// <summary>
	/// A bool saved as the int 1 or 0; defaultValue when no preference is saved.
	/// </summary>
	public static bool GetBool(string key, bool defaultValue) {
		if (!PlayerPrefs.HasKey(key))
			return defaultValue;
		return PlayerPrefs.GetInt(key) != 0;
	}
}
