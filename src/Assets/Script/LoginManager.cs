/*
 * Keeps one platform login object alive across scene loads. The static Inst property builds it on
 * first use as a GoogleManager component on a new GameObject. The virtual methods here are the
 * do-nothing defaults that the component can override. The account name is the only state held
 * here, and it is cleared on Awake and on Logout.
 */
using System;
using UnityEngine;

/// <summary>
/// 플랫폼 로그인 매니저 (계정, 업적, 리더보드, 클라우드 저장).
/// Inst 는 플랫폼 구현(GoogleManager)을 만든다.
/// </summary>
public abstract class LoginManager : MonoBehaviour
{
	private static LoginManager _inst = null;

	// 로그인한 계정 이름 (세이브 키)
	protected string _accountName = null;

	public static LoginManager Inst
	{
		get
		{
			// The object is created only once; later reads return the cached component.
			if (_inst == null)
			{
				GameObject go = new GameObject("LoginManager", typeof(GoogleManager));
				_inst = go.GetComponent<GoogleManager>();
			}
			return _inst;
		}
	}

	private void Awake()
	{
		// Keeps the object alive across scene loads, then runs the overridable _Awake hook.
		DontDestroyOnLoad(this);
		this._Awake();
	}

	public virtual void _Awake()
	{
		_accountName = null;
	}

	public virtual void Init()
	{
	}

	public virtual void Login()
	{
	}

	public virtual void Logout()
	{
		_accountName = null;
	}

	public virtual bool IsLogin()
	{
		return false;
	}

	public virtual string GetEmail()
	{
		return string.Empty;
	}

	public virtual void GetGoogleEmailAsync(Action<GooglePlayGames.BasicApi.CommonStatusCodes, string> callback)
	{
	}

	public string GetAccountName()
	{
		return _accountName;
	}

	// 업적 진행 기록
	public virtual void RegisterAchievement(string id, int curStep)
	{
	}

	// 리더보드 점수 등록
	public virtual void RegisterLeaderboard(string leaderboardId, int score)
	{
	}

	public virtual bool SaveToCloud()
	{
		return false;
	}

	public virtual bool LoadFromCloud()
	{
		return false;
	}

	// 리더보드 ID (미궁은 스테이지별)
	public string GetLeaderboardId(eLeaderboardType type, int stageId)
	{
		// Maze boards are kept per stage; for example, stage 3 gives
		// leaderboard_maze_clear_damage_3. Any type not listed returns an empty string.
		switch (type)
		{
		case eLeaderboardType.StoryClearDamage:
			return "leaderboard_story_clear_damage";
		case eLeaderboardType.MazeClearDamage:
			return string.Format("leaderboard_maze_clear_damage_{0}", stageId);
		case eLeaderboardType.UnitPower:
			return "leaderboard_unit_power";
		case eLeaderboardType.PartyPower:
			return "leaderboard_party_power";
		}
		return string.Empty;
	}
}
