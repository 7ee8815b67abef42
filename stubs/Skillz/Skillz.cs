// Stand-in for the Skillz SDK: a plain stand-in for a game's tournament server, not Skillz's code.
// Nothing is contacted: LaunchSkillz opens a session and begins a match at once, ReportScore ends the match
// and the session. Reported scores are kept for tests.
using System.Collections.Generic;
using UnityEngine;

namespace SkillzSDK
{
	public enum Environment { Sandbox }

	public class Match
	{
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

		public static int GameID { get; private set; }
		public static bool IsSessionActive { get; private set; }
		public static bool IsMatchInProgress { get { return match != null; } }
		public static List<int> hostReportedScores = new List<int>();
		static bool initialized;
		static Environment environment;
		static Match match;

		// A new host world (Host.Reset) forgets the old world's subscribers and state.
		static Api()
		{
			Host.onReset += () =>
			{
				OnMatchWillBegin = null;
				initialized = IsSessionActive = false;
				match = null;
				hostReportedScores.Clear();
			};
		}

		public static void Initialize(int gameID, Environment env)
		{
			GameID = gameID;
			environment = env;
			initialized = true;
		}

		public static void LaunchSkillz()
		{
			if (!initialized || IsSessionActive) return;
			IsSessionActive = true;
			match = new Match { Name = environment + " match" };
			if (OnMatchWillBegin != null) OnMatchWillBegin(match);
		}

		public static void ReportScore(int score)
		{
			if (!IsMatchInProgress) return;
			hostReportedScores.Add(score);
			match = null;
			IsSessionActive = false;
		}
	}
}
