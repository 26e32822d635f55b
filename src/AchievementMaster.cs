using UnityEngine;

/// <summary>
/// Holds the achievements and keeps their completion.
/// </summary>
public class AchievementMaster : MonoBehaviour {
	public static AchievementMaster Instance;

	public Achievement[] achievements = new Achievement[0];

	public static Achievement[] GetAchievments() {
		return Instance != null ? Instance.achievements : new Achievement[0];
	}

	public static Achievement FindAchievement(string title) {
		foreach (Achievement a in GetAchievments()) {
			if (a.title == title)
				return a;
		}
		return null;
	}

	public static void Complete(Achievement achievement) {
	}

	public static void ResetAll() {
	}
}
