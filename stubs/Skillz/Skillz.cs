// Stand-in for the Skillz SDK: a plain stand-in for a game's tournament server, not Skillz's code.
// Nothing is contacted: LaunchSkillz opens a session and begins a match at once (unless the host holds it
// back), ReportScore or AbortMatch ends the match and the session. Reported scores are kept for tests.
using System.Collections.Generic;
using UnityEngine;

namespace SkillzSDK
{
	public enum Environment { Sandbox, Production }

	public class Match
	{
		public long ID;
		public string Name;
	}

	// Put on the delegate prefab; registers the game with the service when it wakes.
	public class SkillzDelegateInit : MonoBehaviour
	{
		public int GameID;
		public Environment SkillzEnvironment;

		void Awake()
		{
			DontDestroyOnLoad(gameObject);
			Api.Initialize(GameID, SkillzEnvironment);
		}
	}

	public static class Api
	{
		public static event System.Action<Match> OnMatchWillBegin;
		public static event System.Action OnSkillzWillExit;

		public static bool IsInitialized { get; private set; }
		public static int GameID { get; private set; }
		public static Environment SkillzEnvironment { get; private set; }
		public static bool IsSessionActive { get; private set; }
		public static bool IsMatchInProgress { get { return CurrentMatch != null; } }
		public static Match CurrentMatch { get; private set; }

		// Host side: LaunchSkillz begins a match at once unless hostHoldMatch; hostBeginMatch begins it later.
		public static bool hostHoldMatch;
		public static List<int> hostReportedScores = new List<int>();
		public static int hostAbortedMatches;
		static long nextMatchID = 1;

		// A new host world (Host.Reset) forgets the old world's subscribers and state.
		static Api()
		{
			Host.onReset += () =>
			{
				OnMatchWillBegin = null;
				OnSkillzWillExit = null;
				hostReset();
			};
		}

		public static void hostReset()
		{
			IsInitialized = false;
			IsSessionActive = false;
			CurrentMatch = null;
			hostHoldMatch = false;
			hostReportedScores.Clear();
			hostAbortedMatches = 0;
		}

		public static void Initialize(int gameID, Environment environment)
		{
			GameID = gameID;
			SkillzEnvironment = environment;
			IsInitialized = true;
		}

		public static void LaunchSkillz()
		{
			if (!IsInitialized || IsSessionActive)
			{
				Debug.LogWarning("Skillz: not initialised or already launched");
				return;
			}
			IsSessionActive = true;
			if (!hostHoldMatch) hostBeginMatch();
		}

		public static void hostBeginMatch()
		{
			if (!IsSessionActive || IsMatchInProgress) return;
			CurrentMatch = new Match { ID = nextMatchID++, Name = (SkillzEnvironment == Environment.Sandbox ? "Sandbox" : "Tournament") + " match" };
			if (OnMatchWillBegin != null) OnMatchWillBegin(CurrentMatch);
		}

		public static void ReportScore(int score)
		{
			if (!IsMatchInProgress) return;
			hostReportedScores.Add(score);
			EndSession();
		}

		public static void AbortMatch()
		{
			if (!IsMatchInProgress) return;
			hostAbortedMatches++;
			EndSession();
		}

		// Leaves the session (also what the player's exit from the portal does).
		public static void EndSession()
		{
			if (!IsSessionActive) return;
			CurrentMatch = null;
			IsSessionActive = false;
			if (OnSkillzWillExit != null) OnSkillzWillExit();
		}
	}
}
