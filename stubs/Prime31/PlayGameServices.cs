// Stand-in for Prime31's Google Play Game Services plugin: a plain stand-in for a sign-in service, not
// Prime31's code. Nothing leaves the process: sign-in succeeds unless hostSignInFails is set, and the
// "server" side (scores, achievements, snapshots) is kept in memory in the host* statics, which tests may
// read and set. Events are raised from inside the call, as the service's answers.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace Prime31
{
	public enum GPGLeaderboardTimeScope { AllTime }

	public enum GPGSnapshotConflictPolicy { LONGEST_PLAYTIME }

	public class GPGSnapshotMetadata
	{
		public double lastModifiedTimestamp; // milliseconds since 1970, UTC
	}

	public class GPGSnapshot
	{
		public GPGSnapshotMetadata metadata = new GPGSnapshotMetadata();
		public byte[] snapshotData;
	}

	public class GPGScore
	{
		public long value;
	}

	public static class GPGManager
	{
		public static event Action<string> authenticationSucceededEvent;
		public static event Action<string> authenticationFailedEvent;
		public static event Action<string, string> unlockAchievementFailedEvent;
		public static event Action<string, bool> unlockAchievementSucceededEvent;
		public static event Action<GPGScore> loadCurrentPlayerLeaderboardScoreSucceededEvent;
		public static event Action<GPGSnapshot> loadSnapshotSucceededEvent;
		public static event Action<string> loadSnapshotFailedEvent;
		public static event Action saveSnapshotSucceededEvent;
		public static event Action<string> saveSnapshotFailedEvent;

		// A new host world (Host.Reset) forgets the old world's subscribers.
		static GPGManager()
		{
			Host.onReset += () =>
			{
				authenticationSucceededEvent = authenticationFailedEvent = loadSnapshotFailedEvent = saveSnapshotFailedEvent = null;
				unlockAchievementFailedEvent = null;
				unlockAchievementSucceededEvent = null;
				loadCurrentPlayerLeaderboardScoreSucceededEvent = null;
				loadSnapshotSucceededEvent = null;
				saveSnapshotSucceededEvent = null;
			};
		}

		internal static void Authenticated(bool ok, string text)
		{
			Action<string> e = ok ? authenticationSucceededEvent : authenticationFailedEvent;
			if (e != null) e(text);
		}

		internal static void AchievementUnlocked(string id, bool ok, bool newly)
		{
			if (ok) { if (unlockAchievementSucceededEvent != null) unlockAchievementSucceededEvent(id, newly); }
			else if (unlockAchievementFailedEvent != null) unlockAchievementFailedEvent(id, "not signed in");
		}

		internal static void ScoreLoaded(GPGScore score)
		{
			if (loadCurrentPlayerLeaderboardScoreSucceededEvent != null) loadCurrentPlayerLeaderboardScoreSucceededEvent(score);
		}

		internal static void SnapshotLoaded(GPGSnapshot snapshot, string error)
		{
			if (snapshot != null) { if (loadSnapshotSucceededEvent != null) loadSnapshotSucceededEvent(snapshot); }
			else if (loadSnapshotFailedEvent != null) loadSnapshotFailedEvent(error);
		}

		internal static void SnapshotSaved(string error)
		{
			if (error == null) { if (saveSnapshotSucceededEvent != null) saveSnapshotSucceededEvent(); }
			else if (saveSnapshotFailedEvent != null) saveSnapshotFailedEvent(error);
		}
	}

	public static class PlayGameServices
	{
		// Host side: switches and the service's recorded state.
		public static bool hostSignInFails;             // the next sign-ins (button or silent) fail
		public static bool hostSignedIn { get; private set; }
		public static int hostSignInAttempts;           // authenticate + attemptSilentAuthentication calls
		public static HashSet<string> hostAchievements = new HashSet<string>();      // unlocked ids
		public static Dictionary<string, long> hostLeaderboards = new Dictionary<string, long>(); // best per board
		public static Dictionary<string, GPGSnapshot> hostSnapshots = new Dictionary<string, GPGSnapshot>();
		public static List<string> hostShown = new List<string>(); // "leaderboard:<id>", "achievements"
		static double lastTimestamp;

		// A new host world (Host.Reset) forgets the signed-in player and everything the service holds.
		static PlayGameServices()
		{
			Host.onReset += () =>
			{
				hostSignInFails = hostSignedIn = false;
				hostSignInAttempts = 0;
				hostAchievements.Clear();
				hostLeaderboards.Clear();
				hostSnapshots.Clear();
				hostShown.Clear();
			};
		}

		// Stores a snapshot as if another device had saved it now.
		public static GPGSnapshot hostSetSnapshot(string name, string text)
		{
			GPGSnapshot s = new GPGSnapshot { snapshotData = Encoding.UTF8.GetBytes(text) };
			s.metadata.lastModifiedTimestamp = NextTimestamp();
			hostSnapshots[name] = s;
			return s;
		}

		static double NextTimestamp()
		{
			// Strictly increasing, so two saves in one millisecond still order.
			lastTimestamp = Math.Max(lastTimestamp + 1, (DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds);
			return Math.Floor(lastTimestamp);
		}

		public static void enableDebugLog(bool enable) { }

		public static void authenticate() { SignIn(); }

		public static void attemptSilentAuthentication() { SignIn(); }

		static void SignIn()
		{
			hostSignInAttempts++;
			hostSignedIn = !hostSignInFails;
			GPGManager.Authenticated(hostSignedIn, hostSignedIn ? "player1" : "sign-in failed");
		}

		public static void signOut() { hostSignedIn = false; }

		public static void unlockAchievement(string achievementId, bool showsCompletionNotification)
		{
			bool newly = hostSignedIn && hostAchievements.Add(achievementId);
			GPGManager.AchievementUnlocked(achievementId, hostSignedIn, newly);
		}

		public static void submitScore(string leaderboardId, long score, string scoreTag)
		{
			if (!hostSignedIn) return;
			long best;
			if (!hostLeaderboards.TryGetValue(leaderboardId, out best) || score > best) hostLeaderboards[leaderboardId] = score;
		}

		// Answers with the player's best, or null when the board holds no score of theirs.
		public static void loadCurrentPlayerLeaderboardScore(string leaderboardId, GPGLeaderboardTimeScope timeScope, bool isSocial)
		{
			if (!hostSignedIn) return;
			long best;
			GPGManager.ScoreLoaded(hostLeaderboards.TryGetValue(leaderboardId, out best) ? new GPGScore { value = best } : null);
		}

		public static void showLeaderboard(string leaderboardId) { if (hostSignedIn) hostShown.Add("leaderboard:" + leaderboardId); }

		public static void showAchievements() { if (hostSignedIn) hostShown.Add("achievements"); }

		public static void loadSnapshot(string snapshotName)
		{
			GPGSnapshot s;
			if (!hostSignedIn) GPGManager.SnapshotLoaded(null, "not signed in");
			else if (!hostSnapshots.TryGetValue(snapshotName, out s)) GPGManager.SnapshotLoaded(null, "snapshot not found: " + snapshotName);
			else GPGManager.SnapshotLoaded(s, null);
		}

		public static void saveSnapshot(string snapshotName, bool createIfMissing, byte[] data, string description, GPGSnapshotConflictPolicy conflictPolicy, long playedTime, long progressValue)
		{
			if (!hostSignedIn) { GPGManager.SnapshotSaved("not signed in"); return; }
			if (!createIfMissing && !hostSnapshots.ContainsKey(snapshotName)) { GPGManager.SnapshotSaved("snapshot not found: " + snapshotName); return; }
			GPGSnapshot s = hostSetSnapshot(snapshotName, "");
			s.snapshotData = (byte[])data.Clone();
			GPGManager.SnapshotSaved(null);
		}

		public static void deleteSnapshot(string snapshotName) { if (hostSignedIn) hostSnapshots.Remove(snapshotName); }
	}

	public static class Utils
	{
		public static void logObject(object obj) { Debug.Log(obj == null ? "null" : JsonExtensions.toJson(obj)); }
	}

	// Real JSON: objects become Dictionary<string,object>, arrays List<object>, whole numbers long,
	// other numbers double, plus string, bool and null.
	public static class JsonExtensions
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

		public static string toJson(this object obj) { return JsonSerializer.Serialize(obj, obj.GetType(), options); }

		public static Dictionary<string, object> dictionaryFromJson(this string json)
		{
			using (JsonDocument doc = JsonDocument.Parse(json)) return Convert(doc.RootElement) as Dictionary<string, object>;
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = Convert(p.Value);
					return d;
				case JsonValueKind.Array:
					List<object> l = new List<object>();
					foreach (JsonElement i in e.EnumerateArray()) l.Add(Convert(i));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number:
					long n;
					return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}
	}
}
