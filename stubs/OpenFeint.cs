// Stand-in for the OpenFeint game network, which no longer exists: achievements and leaderboards
// are kept in memory, and each call writes a line.
using System.Collections.Generic;
using UnityEngine;

public class OpenFeint {
	private static HashSet<int> unlocked = new HashSet<int>();

	// "1" or "0" for the field "isUnlocked"; other fields are empty.
	public static string GetAchivementElementByIdAndField(int id, string field) {
		string value = field == "isUnlocked" ? (unlocked.Contains(id) ? "1" : "0") : "";
		Host.Write("OpenFeint: achievement " + id + " " + field + " = " + value);
		return value;
	}

	public static void UnlockAchievement(int id) {
		unlocked.Add(id);
		Host.Write("OpenFeint: achievement " + id + " unlocked");
	}

	public static void SubmitScore(string leaderboardId, int score) {
		Host.Write("OpenFeint: score " + score + " submitted to leaderboard " + leaderboardId);
	}

	internal static void Clear() { unlocked.Clear(); }
}
