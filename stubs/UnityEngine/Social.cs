// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: the active platform (Google Play Games once it is
// activated) answers; before that no user is signed in and every report fails.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile
	{
		string id { get; }
		string userName { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		public static ISocialPlatform Active { get; set; }

		/// <summary>
		/// With no platform set, this stub answers with a user who is never signed in and whose
		/// Authenticate reports false, and reports fail; Unity instead falls back to its own
		/// default platform.
		/// </summary>
		public static ILocalUser localUser { get { return Active != null ? Active.localUser : NoUser.Instance; } }

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (Active != null)
				Active.ReportProgress(achievementID, progress, callback);
			else if (callback != null)
				callback(false);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (Active != null)
				Active.ReportScore(score, board, callback);
			else if (callback != null)
				callback(false);
		}

		public static void ShowAchievementsUI()
		{
			if (Active != null)
				Active.ShowAchievementsUI();
		}

		public static void ShowLeaderboardUI()
		{
			if (Active != null)
				Active.ShowLeaderboardUI();
		}

		class NoUser : ILocalUser
		{
			public static readonly NoUser Instance = new NoUser();

			public string id { get { return "0"; } }
			public string userName { get { return ""; } }
			public bool authenticated { get { return false; } }

			public void Authenticate(Action<bool> callback)
			{
				if (callback != null)
					callback(false);
			}
		}
	}
}
