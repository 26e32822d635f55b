/*
 * Keeps each achievement's completion in PlayerPrefs under "Achievement " plus its title, 1 when
 * complete. Awake sets Instance and restores saved completions; the static methods go through
 * Instance, so before Awake they see no achievements.
 */
using UnityEngine;

/// <summary>
/// Holds the achievements and keeps their completion in PlayerPrefs, one key per title.
/// </summary>
public class AchievementMaster : MonoBehaviour {
	public static AchievementMaster Instance;

	public Achievement[] achievements = new Achievement[0];

	void Awake() {
		Instance = this;
		foreach (Achievement a in achievements) {
			// A missing key reads as 0, so only titles saved as 1 complete.
			if (PlayerPrefs.GetInt("Achievement " + a.title) == 1)
				a.Complete();
		}
	}

	public static Achievement[] GetAchievments() {
		return Instance != null ? Instance.achievements : new Achievement[0];
	}

	public static Achievement FindAchievement(string title) {
		foreach (Achievement a in GetAchievments()) {
			// Titles are matched exactly; the first match wins.
			if (a.title == title)
				return a;
		}
		return null;
	}

	public static void Complete(Achievement achievement) {
		achievement.Complete();
		PlayerPrefs.SetInt("Achievement " + achievement.title, 1);
		PlayerPrefs.Save();
		Debug.Log("Achievement complete: " + achievement.title);
	}

	public static void ResetAll() {
		foreach (Achievement a in GetAchievments()) {
			a.Reset();
			PlayerPrefs.SetInt("Achievement " + a.title, 0);
		}
		PlayerPrefs.Save();
	}
}
