// Stand-in for the Google Play Games plugin's PlayGamesPlatform and PlayGamesLocalUser (a sign-in service, not
// rebuilt). It signs in the device's Google account named by the setting PlayGamesPlatform.DeviceAccount
// (default: the environment variable LOSTKEEPER_GOOGLE_ACCOUNT; unset or empty = sign-in fails, as on a device
// with no Google account) and keeps, per account, achievements, leaderboard best scores and saved games in files
// under Application.persistentDataPath/googleplay/<account>/. Every callback runs at once, inside the call, except
// the saved games' callbacks: the plugin runs them on the game thread in a later frame (PlayGamesHelperObject).
// Achievement definitions (the Play Console's) are not here: every id is an incremental achievement of
// AchievementTotalSteps steps (the game reports its goal tiers as steps), hidden until progress is first reported.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		public const string AccountVariable = "LOSTKEEPER_GOOGLE_ACCOUNT";
		internal const int AchievementTotalSteps = 5;

		static PlayGamesPlatform sInstance;
		static string sDeviceAccount;
		static bool sDeviceAccountSet;

		PlayGamesClientConfiguration mConfiguration;
		PlayGamesLocalUser mLocalUser;
		SavedGameClient mSavedGameClient;

		// the Google account on the device; a test may set it (null or "" = no account); a signed-in player is signed out
		public static string DeviceAccount
		{
			get { return sDeviceAccountSet ? sDeviceAccount : Environment.GetEnvironmentVariable(AccountVariable); }
			set { sDeviceAccount = value; sDeviceAccountSet = true; if (sInstance != null) sInstance.mLocalUser.SignOut(); }
		}

		internal PlayGamesPlatform(PlayGamesClientConfiguration configuration)
		{
			mConfiguration = configuration;
			mLocalUser = new PlayGamesLocalUser();
			mSavedGameClient = new SavedGameClient(this);
		}

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (sInstance == null)
					sInstance = new PlayGamesPlatform(new PlayGamesClientConfiguration.Builder().Build());
				return sInstance;
			}
		}

		public static void InitializeInstance(PlayGamesClientConfiguration configuration)
		{
			if (sInstance != null)
			{
				Debug.LogWarning("PlayGamesPlatform already initialized. Ignoring this call.");
				return;
			}
			sInstance = new PlayGamesPlatform(configuration);
		}

		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		public ILocalUser localUser { get { return mLocalUser; } }

		public ISavedGameClient SavedGame { get { return mSavedGameClient; } }

		internal bool IsAuthenticated() { return mLocalUser.authenticated; }

		public void SignOut()
		{
			mLocalUser.SignOut();
		}

		public void GetUserEmail(Action<CommonStatusCodes, string> callback)
		{
			if (!IsAuthenticated())
			{
				callback(CommonStatusCodes.SignInRequired, null);
				return;
			}
			callback(CommonStatusCodes.Success, mLocalUser.Email);
		}

		public BasicApi.Achievement GetAchievement(string achievementId)
		{
			if (!IsAuthenticated())
			{
				Debug.LogError("GetAchievement can only be called after authentication.");
				return null;
			}
			if (string.IsNullOrEmpty(achievementId))
				return null;
			AchievementRecord record = LoadAchievements().GetValueOrDefault(achievementId) ?? new AchievementRecord();
			BasicApi.Achievement achievement = new BasicApi.Achievement();
			achievement.IsIncremental = true;
			achievement.IsRevealed = record.Revealed;
			achievement.IsUnlocked = record.Unlocked;
			achievement.CurrentSteps = record.Steps;
			return achievement;
		}

		public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
		{
			if (!IsAuthenticated() || string.IsNullOrEmpty(achievementId))
			{
				if (callback != null) callback(false);
				return;
			}
			UpdateAchievement(achievementId, delegate (AchievementRecord record)
			{
				record.Revealed = true;
				record.Steps = Math.Min(AchievementTotalSteps, record.Steps + Math.Max(0, steps));
			});
			if (callback != null) callback(true);
		}

		// progress in percent: 0 reveals, 100 unlocks, between sets the steps reached
		public void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			if (!IsAuthenticated() || string.IsNullOrEmpty(achievementId))
			{
				if (callback != null) callback(false);
				return;
			}
			UpdateAchievement(achievementId, delegate (AchievementRecord record)
			{
				record.Revealed = true;
				int steps = (int)Math.Ceiling(Math.Min(100.0, progress) / 100.0 * AchievementTotalSteps);
				record.Steps = Math.Max(record.Steps, steps);
			});
			if (callback != null) callback(true);
		}

		/// <summary>
		/// Only a higher score replaces the stored best; a Play Games leaderboard can also be set
		/// so that smaller is better, an ordering this stub does not model.
		/// </summary>
		public void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!IsAuthenticated() || string.IsNullOrEmpty(board))
			{
				if (callback != null) callback(false);
				return;
			}
			Dictionary<string, long> scores = Load<Dictionary<string, long>>("leaderboards.json");
			long best;
			if (!scores.TryGetValue(board, out best) || best < score)
			{
				scores[board] = score;
				Save("leaderboards.json", scores);
			}
			if (callback != null) callback(true);
		}

		/// <summary>
		/// This only logs, while the plugin opens the Play Games achievements screen over the game.
		/// </summary>
		public void ShowAchievementsUI()
		{
			Debug.Log("[GooglePlayGames] ShowAchievementsUI (nothing renders)");
		}

		/// <summary>
		/// This only logs, while the plugin opens the Play Games leaderboard screen.
		/// </summary>
		public void ShowLeaderboardUI()
		{
			Debug.Log("[GooglePlayGames] ShowLeaderboardUI (nothing renders)");
		}

		// ---- per-account files ----

		internal class AchievementRecord
		{
			public int Steps { get; set; }
			public bool Revealed { get; set; }
			[System.Text.Json.Serialization.JsonIgnore]
			public bool Unlocked { get { return Steps >= AchievementTotalSteps; } }
		}

		Dictionary<string, AchievementRecord> LoadAchievements()
		{
			return Load<Dictionary<string, AchievementRecord>>("achievements.json");
		}

		void UpdateAchievement(string achievementId, Action<AchievementRecord> change)
		{
			Dictionary<string, AchievementRecord> records = LoadAchievements();
			AchievementRecord record;
			if (!records.TryGetValue(achievementId, out record))
			{
				record = new AchievementRecord();
				records[achievementId] = record;
			}
			if (!record.Unlocked)
				change(record);
			Save("achievements.json", records);
		}

		internal string AccountFolder()
		{
			string account = mLocalUser.id;
			foreach (char c in Path.GetInvalidFileNameChars())
				account = account.Replace(c, '_');
			return Path.Combine(Application.persistentDataPath, "googleplay", account);
		}

		T Load<T>(string fileName) where T : new()
		{
			string path = Path.Combine(AccountFolder(), fileName);
			if (!File.Exists(path))
				return new T();
			return JsonSerializer.Deserialize<T>(File.ReadAllText(path)) ?? new T();
		}

		void Save<T>(string fileName, T value)
		{
			Directory.CreateDirectory(AccountFolder());
			File.WriteAllText(Path.Combine(AccountFolder(), fileName), JsonSerializer.Serialize(value));
		}
	}

	public class PlayGamesLocalUser : ILocalUser
	{
		string mAccount;

		internal PlayGamesLocalUser()
		{
		}

		public bool authenticated { get { return !string.IsNullOrEmpty(mAccount); } }

		/// <summary>
		/// The id, userName and Email all give the same account string here, and the per-account
		/// folder is named from it; the plugin's player id and display name come from the Play
		/// Games service and differ from the account.
		/// </summary>
		public string id { get { return authenticated ? mAccount : string.Empty; } }

		public string userName { get { return authenticated ? mAccount : string.Empty; } }

		public string Email { get { return authenticated ? mAccount : string.Empty; } }

		// signs in the device's Google account (PlayGamesPlatform.DeviceAccount); fails when there is none
		public void Authenticate(Action<bool> callback)
		{
			if (!authenticated)
			{
				string account = PlayGamesPlatform.DeviceAccount;
				if (!string.IsNullOrEmpty(account))
					mAccount = account;
			}
			if (callback != null)
				callback(authenticated);
		}

		internal void SignOut()
		{
			mAccount = null;
		}
	}

	// saved games of the signed-in account: googleplay/<account>/saves/<filename>.bytes, the played time beside it in .bytes.playtime
	class SavedGameClient : ISavedGameClient
	{
		PlayGamesPlatform mPlatform;

		internal SavedGameClient(PlayGamesPlatform platform)
		{
			mPlatform = platform;
		}

		class Metadata : ISavedGameMetadata
		{
			public bool IsOpen { get; set; }
			public string Filename { get; set; }
			public TimeSpan TotalTimePlayed { get; set; }
		}

		string FilePath(string filename)
		{
			return Path.Combine(mPlatform.AccountFolder(), "saves", filename + ".bytes");
		}

		/// <summary>
		/// The source and resolutionStrategy arguments are ignored, since each name maps to one
		/// local file with no cache and no conflicting copy; the plugin uses them to choose cached
		/// or network data and to settle conflicting saves.
		/// </summary>
		public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			callback = PlayGamesHelperObject.OnGameThread(callback);
			if (!mPlatform.IsAuthenticated())
			{
				callback(SavedGameRequestStatus.AuthenticationError, null);
				return;
			}
			if (string.IsNullOrEmpty(filename))
			{
				callback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			Metadata metadata = new Metadata();
			metadata.IsOpen = true;
			metadata.Filename = filename;
			string playedTimePath = FilePath(filename) + ".playtime";
			if (File.Exists(playedTimePath))
			{
				metadata.TotalTimePlayed = TimeSpan.FromTicks(long.Parse(File.ReadAllText(playedTimePath)));
			}
			callback(SavedGameRequestStatus.Success, metadata);
		}

		public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
		{
			completedCallback = PlayGamesHelperObject.OnGameThread(completedCallback);
			if (!mPlatform.IsAuthenticated())
			{
				completedCallback(SavedGameRequestStatus.AuthenticationError, null);
				return;
			}
			if (metadata == null || !metadata.IsOpen)
			{
				completedCallback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			string path = FilePath(metadata.Filename);
			completedCallback(SavedGameRequestStatus.Success, File.Exists(path) ? File.ReadAllBytes(path) : new byte[0]);
		}

		public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData,
			Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
		{
			callback = PlayGamesHelperObject.OnGameThread(callback);
			if (!mPlatform.IsAuthenticated())
			{
				callback(SavedGameRequestStatus.AuthenticationError, null);
				return;
			}
			if (metadata == null || !metadata.IsOpen || updatedBinaryData == null)
			{
				callback(SavedGameRequestStatus.BadInputError, null);
				return;
			}
			string path = FilePath(metadata.Filename);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllBytes(path, updatedBinaryData);
			// Only the played time is kept beside the data; the update's description is dropped,
			// whereas the plugin stores it with the saved game.
			if (updateForMetadata.UpdatedPlayedTime.HasValue)
			{
				File.WriteAllText(path + ".playtime", updateForMetadata.UpdatedPlayedTime.Value.Ticks.ToString());
			}
			Metadata committed = new Metadata();
			committed.IsOpen = false;
			committed.Filename = metadata.Filename;
			callback(SavedGameRequestStatus.Success, committed);
		}
	}

	// the plugin's helper object: it runs the services' callbacks on the game thread, in its Update
	public class PlayGamesHelperObject : MonoBehaviour
	{
		static PlayGamesHelperObject sInstance;
		static List<Action> sQueue = new List<Action>();

		public static void RunOnGameThread(Action action)
		{
			if (sInstance == null)
			{
				sQueue.Clear();
				GameObject go = new GameObject("PlayGamesHelperObject");
				DontDestroyOnLoad(go);
				sInstance = go.AddComponent<PlayGamesHelperObject>();
			}
			sQueue.Add(action);
		}

		internal static Action<T1, T2> OnGameThread<T1, T2>(Action<T1, T2> callback)
		{
			return delegate (T1 a, T2 b) { RunOnGameThread(delegate { callback(a, b); }); };
		}

		void Update()
		{
			List<Action> actions = sQueue;
			sQueue = new List<Action>();
			foreach (Action action in actions)
				action();
		}
	}
}
