/*
 * Connects the game to Google Play Games: it activates the platform with saved games enabled,
 * signs the player in, reports achievements and leaderboard scores, and stores or restores one
 * encrypted save slot in the cloud. Sign-in results and the outcome of each cloud save or load
 * reach the rest of the game as UI events through EventManager, not as return values. A save
 * passes through SaveToCloud, openSavedGame, onSavedGameOpenedToSave, saveGame and
 * onSavedGameWritten as a chain of callbacks. A load passes through LoadFromCloud, openSavedGame,
 * onSavedGameOpenedToRead, loadGameData and onSavedGameDataRead. Two fields hold state between
 * calls: the achievement ids with a report in flight, and the realtime mark of the last save.
 */
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using System.Collections.Generic;
using System.Text;
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class GoogleManager : LoginManager
{
	private static Action<bool> aas;

	/// <summary>
	/// Time.realtimeSinceStartup in seconds at the last save build; each save adds only the time
	/// elapsed since this mark to the slot's played time.
	/// </summary>
	private float _lastPlaytimeMark = 0f;

	/// <summary>
	/// Ids of achievements whose report is still in flight; RegisterAchievement returns early for
	/// these, so repeated calls send no duplicate report before the callback releases the id.
	/// </summary>
	private HashSet<string> _requestedAchievementList = new HashSet<string>();
	public GoogleManager() : base()  
	{

	}

	public override void _Awake()
	{
		base._Awake();
		// The configuration must be registered before Activate. Activate makes Play Games the
		// Social.Active platform, which GetEmail, Login and Logout rely on when they use
		// Social.localUser or cast Social.Active.
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.EnableSavedGames()
			.Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();
		_requestedAchievementList.Clear();
	}

	public override void GetGoogleEmailAsync(Action<CommonStatusCodes, string> callback)
	{
		PlayGamesPlatform.Instance.GetUserEmail(callback);
	}
	

	public override string GetEmail()
	{
		return ((PlayGamesLocalUser)Social.localUser).Email;
	}
	
	public override void Init()
	{
		Login();
	}

	public override void Login()
	{
		if (IsLogin())
			return;
		// Authentication is asynchronous; the outcome arrives in LoginGPGSCallBack, which raises
		// LoginOk or LoginFail.
		Social.localUser.Authenticate(LoginGPGSCallBack);
	}

	public void LoginGPGSCallBack(bool result)
	{
		Log.Debug(LogModule.User, "GoogleManager::LoginGPGSCallBack : Result:{0}", result);
		if (!result)
		{
			SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.LoginFail));
			return;
		}
		// The inherited account name is set to the Play Games player id, and only after a
		// successful sign-in.
		_accountName = Social.localUser.id;
		SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.LoginOk));
	}

	public override void Logout()
	{
		base.Logout();
		// base.Logout runs in every case; the Play Games sign-out is sent only while a player is
		// authenticated.
		if (!IsLogin())
			return;
		((PlayGamesPlatform)Social.Active).SignOut();
	}

	public override bool IsLogin()
	{
		return Social.localUser.authenticated;
	}

	/// <summary>
	/// Reports progress for an achievement only when the report would change it. Unknown ids and
	/// unlocked achievements are ignored. Incremental achievements send the difference between
	/// curStep and the stored steps: with 3 stored and a curStep of 7, an increment of 4 is sent. A
	/// curStep at or below the stored value sends nothing.
	/// </summary>
	public override void RegisterAchievement(string id, int curStep)
	{
		if (_requestedAchievementList.Contains(id) == true) return;

		GooglePlayGames.BasicApi.Achievement googleAchievment = PlayGamesPlatform.Instance.GetAchievement(id);
		if (googleAchievment == null) return;
		if (googleAchievment.IsUnlocked == true) return;
		
		if(googleAchievment.IsIncremental == true)
		{	if (curStep <= googleAchievment.CurrentSteps) return;

            _requestedAchievementList.Add(id);
            // A hidden achievement is first revealed by reporting 0 progress, and the increment is
            // sent only from that callback once the reveal succeeds.
            if (googleAchievment.IsRevealed == false)
            {
				Social.ReportProgress(id, 0, delegate (bool success)
				{
					if (success == true)
					{
						// CurrentSteps comes from the achievement fetched before the reveal, so
						// the increment is measured against the steps seen at call time.
						int newStep = curStep - googleAchievment.CurrentSteps;
						PlayGamesPlatform.Instance.IncrementAchievement(id, newStep, delegate (bool success2)
						{ 
							_requestedAchievementList.Remove(id);
						});
					}
                });
            }
			else
			{
				int newStep = curStep - googleAchievment.CurrentSteps;
				PlayGamesPlatform.Instance.IncrementAchievement(id, newStep, delegate (bool success)
				{ 
					_requestedAchievementList.Remove(id); 
				});
			}
		}
		else
		{
            // Non-incremental achievements are unlocked by reporting 100 percent; the id is
            // released from the in-flight set whatever the result.
            _requestedAchievementList.Add(id);
			Social.ReportProgress(id, 100.0f, delegate (bool success)
			{
				_requestedAchievementList.Remove(id); 
			});
		}
	}

	public override void RegisterLeaderboard(string leaderboardId, int score)
	{
		// The outcome of the report is not checked.
		Social.ReportScore(score, leaderboardId, delegate (bool success)
		{
		});
	}

	/// <summary>
	/// Returns false when no player is signed in. True only means the save has started; the result
	/// arrives later as SaveFileFromCloudOk or SaveFileFromCloudFail.
	/// </summary>
	public override bool SaveToCloud()
	{
		if (!IsLogin())
			return false;
		this.openSavedGame("savefile", true);
		return true;

	}
	public override bool LoadFromCloud()
	{
		if (!IsLogin())
			return false;
		this.openSavedGame("savefile", false);
		return true;
	}

	private void openSavedGame(string filename, bool isSave)
	{
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		
		// Both paths open the same slot from the network only. On a conflict the version with the
		// longest played time wins, which is why every save keeps the played time growing.
		if(isSave) savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseLongestPlaytime, this.onSavedGameOpenedToSave);
		else savedGameClient.OpenWithAutomaticConflictResolution(filename, DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseLongestPlaytime, this.onSavedGameOpenedToRead);
	}

	private void onSavedGameOpenedToSave(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			// The save content is the game's SaveData as indented JSON, encrypted by Secure and
			// stored as UTF-8 bytes; onSavedGameDataRead undoes these steps in reverse order.
			SaveData saveData = SBehaviourSingleton<GameManager>.Inst.MakeSaveData();
			string saveString = JsonUtility.ToJson(saveData, true);
			string encrpytString = Secure.Inst.Encrypt(saveString);
			
			float now = Time.realtimeSinceStartup;
			// Example: the slot holds 10 minutes, the mark is 0 and now is 600 seconds, so 20
			// minutes is written and the mark becomes 600. A save at 900 seconds then adds only
			// 300 seconds.
			TimeSpan totalPlaytime = game.TotalTimePlayed + TimeSpan.FromSeconds(now - _lastPlaytimeMark);
			_lastPlaytimeMark = now;
			this.saveGame(game, Encoding.UTF8.GetBytes(encrpytString), totalPlaytime);
		}
		else
		{
			SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.SaveFileFromCloudFail));
		}
	}

	private void saveGame(ISavedGameMetadata game, byte[] savedData, TimeSpan totalPlaytime)
	{
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
		builder = builder
			.WithUpdatedPlayedTime(totalPlaytime)
			.WithUpdatedDescription("Saved game at " + DateTime.Now);
		SavedGameMetadataUpdate updatedMetadata = builder.Build();
		
		// The commit needs the slot handle from the open callback; its result is reported in
		// onSavedGameWritten.
		savedGameClient.CommitUpdate(game, updatedMetadata, savedData, this.onSavedGameWritten);
	}

	private void onSavedGameWritten(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
            SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.SaveFileFromCloudOk));
		}
		else
		{
            SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.SaveFileFromCloudFail));
        }
	}

	private void onSavedGameOpenedToRead(SavedGameRequestStatus status, ISavedGameMetadata game)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			this.loadGameData(game);
		}
		else
		{
            SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.LoadFileFromCloudFail));
        }
	}
	
	private void loadGameData(ISavedGameMetadata game)
	{
		ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
		savedGameClient.ReadBinaryData(game, this.onSavedGameDataRead);
	}

	private void onSavedGameDataRead(SavedGameRequestStatus status, byte[] data)
	{
		if (status == SavedGameRequestStatus.Success)
		{
			// A missing or empty payload is reported as a load failure before any decrypting is
			// tried.
			if (data == null || data.Length == 0)
			{
                SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.LoadFileFromCloudFail));
                return;
			}

			string decryptString = Encoding.UTF8.GetString(data);
			string loadString = Secure.Inst.Decrypt(decryptString);
			SaveData saveData = JsonUtility.FromJson<SaveData>(loadString);

			// The decoded data replaces the current user's state before LoadFileFromCloudOk is
			// raised.
			World.Inst.GetUser().InitialzieUser(saveData);
			
            SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.LoadFileFromCloudOk));
        }
		else
		{
            SSingleton<EventManager>.Inst.ExecUIEventHandler(new UIEvent(UIEventCmd.LoadFileFromCloudFail));
        }
	}
}
