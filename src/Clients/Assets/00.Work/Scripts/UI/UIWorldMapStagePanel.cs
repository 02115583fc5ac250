/*
 * Popup that lists up to five entries of one stage (story or sub-story dungeons, ruins or mazes),
 * shows their clear and lock state, picks a default entry and sends the enter request. Awake
 * caches the child widgets of each slot once. Show and the three animation coroutines set the
 * grade and stage id, then rebuild the slots through updateStageInfo. The selected index and each
 * slot's id and canEnter flag are the shared state that the click handlers read. Entry goes
 * through OnClickEnter, then an optional full-inventory confirm, then enterStage, where
 * _isEntering blocks repeated requests.
 */
using UnityEngine;
using System.Collections;

/// <summary> 월드맵 스테이지 팝업 : 스토리/서브스토리 던전, 유적, 미궁 선택 및 입장 </summary>
public class UIWorldMapStagePanel : UIBase
{
	/// <summary>
	/// Per-slot cache of widgets plus the id and enter flag filled by updateStageInfo; being a
	/// struct, its fields are always written through the array element, never through a local copy.
	/// </summary>
	public struct DungeonHolder
	{
		public GameObject	holder;
		public UILabel		nameLabel;
		public UILabel		staminaLabel;
		public GameObject	clearNode;
		public GameObject	lockNode;
		public GameObject	selectedNode;
		public Animation	anim;

		public int			id;				// 던전 ID (유적/미궁은 유적/미궁 ID)
		/// <summary>
		/// Read by both click handlers; a slot without it can be neither selected nor entered.
		/// </summary>
		public bool			canEnter;
	}

	public const int			MAX_DUNGEON_COUNT = 5;

	// inspector setup
	public UIInvenSlotWarningConfirm	_UIInvenSlotWarningConfirm = null;
	public Animation			_PanelAnim = null;				// 팝업 열기 연출
	public UILabel				_StageNameLabel = null;
	public Transform			_DungeonListNode = null;		// Dungeon1 ~ Dungeon5
	public GameObject			_EnterBtnNode = null;
	public GameObject			_ClearRewardNode = null;		// 최초 클리어 보상 받기
	public UILabel				_ClearRewardLuaLabel = null;
	public GameObject			_StageClearNode = null;
	public Animation			_StageClearAnim = null;			// 스테이지 클리어 연출
	public Animation			_NewStageAnim = null;			// 신규 스테이지 연출

	/// <summary>
	/// Index i maps to child Dungeon{i+1}; filled in Awake, so Awake must have run before Show or
	/// any animation touches a slot.
	/// </summary>
	DungeonHolder[]				_dungeonHolderList = new DungeonHolder[MAX_DUNGEON_COUNT];

	eStageGrade					_stageGrade = eStageGrade.Normal;
	int							_stageID = 0;
	/// <summary>
	/// -1 means nothing is selected, which hides the enter button.
	/// </summary>
	int							_selectedIndex = -1;
	/// <summary>
	/// Set after an enter request puts the game into the stage state; cleared again by Show and
	/// setAnimStage.
	/// </summary>
	bool						_isEntering = false;

	/// <summary>
	/// Invoked at the end of Show, PlayClearDungeonAnim and PlayNewStageAnim, but not after
	/// PlayClearStageAnim.
	/// </summary>
	System.Action				_showAction = null;
	System.Action				_hideAction = null;

	void Awake()
	{
		for(int i=0; i<MAX_DUNGEON_COUNT; ++i)
		{
			// Each slot expects children named Name_txt, Stamina_txt, Clear, Lock and Selected; a
			// missing child makes these lookups throw.
			_dungeonHolderList[i].holder = _DungeonListNode.FindChild(string.Format("Dungeon{0}", i + 1)).gameObject;
			Transform holderTrans = _dungeonHolderList[i].holder.transform;
			_dungeonHolderList[i].nameLabel = holderTrans.FindChild("Name_txt").GetComponent<UILabel>();
			_dungeonHolderList[i].staminaLabel = holderTrans.FindChild("Stamina_txt").GetComponent<UILabel>();
			_dungeonHolderList[i].clearNode = holderTrans.FindChild("Clear").gameObject;
			_dungeonHolderList[i].lockNode = holderTrans.FindChild("Lock").gameObject;
			_dungeonHolderList[i].selectedNode = holderTrans.FindChild("Selected").gameObject;
			_dungeonHolderList[i].anim = holderTrans.GetComponent<Animation>();
			_dungeonHolderList[i].id = 0;
			_dungeonHolderList[i].canEnter = false;
		}
	}

	#region public method

	public void Show(eStageGrade grade, int stageId)
	{
		_stageGrade = grade;
		_stageID = stageId;
		_isEntering = false;

		SetActivePanel(true);
		// Closes any inventory warning left over from a previous opening.
		_UIInvenSlotWarningConfirm.Hide();
		_StageClearNode.SetActive(false);

		// Rebuilds all slots and the default selection before the open animation plays.
		updateStageInfo();

		if(null != _PanelAnim)
		{
			_PanelAnim.Play();
		}
		SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_Panel");

		if(null != _showAction)
		{
			_showAction();
		}

		// 튜토리얼 : 입장 버튼
		if(SBehaviourSingleton<TutorialManager>.Inst.CheckShowTutorial(eTutorialType.StageSelect3))
		{
			// The tutorial callback enters through the same checks as a real click on the button.
			SBehaviourSingleton<TutorialManager>.Inst.ShowTutorial(eTutorialType.StageSelect3, _EnterBtnNode, () =>
			{
				OnClickEnter();
			});
		}
	}

	public void SetActivePanel(bool active)
	{
		gameObject.SetActive(active);
	}

	public void SetShowAction(System.Action showAction)
	{
		_showAction = showAction;
	}

	public void SetHideAction(System.Action hideAction)
	{
		_hideAction = hideAction;
	}

	/// <summary> 던전 클리어 연출 : 클리어한 던전 표시 후 다음 던전 열림 </summary>
	public IEnumerator PlayClearDungeonAnim(eStageGrade grade, int stageId, int dungeonIndex)
	{
		// The stage is first redrawn in its new state, then the cleared slot and the next slot's
		// lock are rewound so the change can be played out.
		setAnimStage(grade, stageId);

		if(0 <= dungeonIndex && dungeonIndex < MAX_DUNGEON_COUNT)
		{
			// 연출 전 상태
			_dungeonHolderList[dungeonIndex].clearNode.SetActive(false);
			// Skipped for the last slot, which has no next slot to unlock.
			if(dungeonIndex + 1 < MAX_DUNGEON_COUNT)
			{
				_dungeonHolderList[dungeonIndex + 1].lockNode.SetActive(true);
			}

			yield return new WaitForSeconds(0.3f);

			_dungeonHolderList[dungeonIndex].clearNode.SetActive(true);
			yield return StartCoroutine(playAnim(_dungeonHolderList[dungeonIndex].anim));

			if(dungeonIndex + 1 < MAX_DUNGEON_COUNT)
			{
				// The lock is restored from the freshly computed canEnter rather than simply
				// hidden, so a next slot that still can't be entered stays locked.
				_dungeonHolderList[dungeonIndex + 1].lockNode.SetActive(false == _dungeonHolderList[dungeonIndex + 1].canEnter);
			}
		}

		if(null != _showAction)
		{
			_showAction();
		}
	}

	/// <summary> 스테이지 클리어 연출 : 마지막 던전 클리어 후 스테이지 클리어 표시 </summary>
	public IEnumerator PlayClearStageAnim(eStageGrade grade, int stageId, int dungeonIndex)
	{
		// Unlike the dungeon version, no next slot is unlocked here; the stage clear node stays
		// visible until the next Show or animation hides it.
		setAnimStage(grade, stageId);

		if(0 <= dungeonIndex && dungeonIndex < MAX_DUNGEON_COUNT)
		{
			_dungeonHolderList[dungeonIndex].clearNode.SetActive(false);

			yield return new WaitForSeconds(0.3f);

			_dungeonHolderList[dungeonIndex].clearNode.SetActive(true);
			yield return StartCoroutine(playAnim(_dungeonHolderList[dungeonIndex].anim));
		}

		_StageClearNode.SetActive(true);
		yield return StartCoroutine(playAnim(_StageClearAnim));

		// Extra hold after the clear animation before the caller's sequence continues.
		yield return new WaitForSeconds(0.5f);
	}

	/// <summary> 새 스테이지 등장 연출 </summary>
	public IEnumerator PlayNewStageAnim(eStageGrade grade, int stageId)
	{
		setAnimStage(grade, stageId);

		yield return StartCoroutine(playAnim(_NewStageAnim));

		if(null != _showAction)
		{
			_showAction();
		}
	}

	#endregion

	#region private method

	// 연출할 스테이지 정보 표시 (스테이지 클리어 표시는 끈다)
	void setAnimStage(eStageGrade grade, int stageId)
	{
		_stageGrade = grade;
		_stageID = stageId;
		_isEntering = false;
		_StageClearNode.SetActive(false);

		updateStageInfo();
	}

	/// <summary>
	/// Plays the default clip and waits its length; with no clip it returns at once, and a null
	/// animation is skipped.
	/// </summary>
	IEnumerator playAnim(Animation anim)
	{
		if(null == anim)
			yield break;

		anim.Play();
		if(null != anim.clip)
		{
			yield return new WaitForSeconds(anim.clip.length);
		}
	}

	void updateStageInfo()
	{
		User user = World.Inst.GetUser();

		// Reset first, so an unknown stage leaves no selection behind.
		_selectedIndex = -1;

		DTStage dtStage = DataManager.GetDTStage(_stageID);
		// An unknown stage hides every slot and the reward node; the stage name label keeps its
		// previous text.
		if(null == dtStage)
		{
			Log.Error(LogModule.Stage, "UIWorldMapStagePanel::updateStageInfo Error : Invalid Stage : {0}", _stageID);
			for(int i=0; i<MAX_DUNGEON_COUNT; ++i)
			{
				_dungeonHolderList[i].holder.SetActive(false);
				_dungeonHolderList[i].id = 0;
				_dungeonHolderList[i].canEnter = false;
			}
			_ClearRewardNode.SetActive(false);
			return;
		}

		_StageNameLabel.text = dtStage.Name;

		int[] idList = getEntryIDList(dtStage);
		int firstEnterIndex = -1;
		int lastEnterIndex = -1;

		for(int i=0; i<MAX_DUNGEON_COUNT; ++i)
		{
			// Slots beyond the list or with an id of 0 or below are hidden and zeroed, so clicks
			// on them are ignored.
			if(null == idList || idList.Length <= i || idList[i] <= 0)
			{
				_dungeonHolderList[i].holder.SetActive(false);
				_dungeonHolderList[i].id = 0;
				_dungeonHolderList[i].canEnter = false;
				continue;
			}

			int id = idList[i];
			bool isClear = false;
			bool canEnter = false;
			string name = string.Empty;
			int stamina = 0;

			// Story and sub-story ids are dungeon ids checked per grade; ruin and maze ids use
			// their own tables, and only those carry a stamina cost. A stage type outside these
			// four leaves the slot shown, with an empty name and locked.
			switch(dtStage.StageType)
			{
			case eStageType.Story:
			case eStageType.SubStory:
				{
					DTDungeon dtDungeon = DataManager.GetDTDungeon(id);
					if(null != dtDungeon)
						name = dtDungeon.Name;
					isClear = user.IsClearStageDungeon(_stageID, id, _stageGrade);
					canEnter = user.CanEnterStageDungeon(_stageID, id, _stageGrade);
				}
				break;
			case eStageType.Ruin:
				{
					DTRuin dtRuin = DataManager.GetDTRuin(id);
					if(null != dtRuin)
					{
						name = dtRuin.Name;
						stamina = dtRuin.Stamina;
					}
					isClear = user.IsClearStageRuin(id);
					// A ruin also needs the stage to be open for this grade and TryEnterStageRuin
					// to agree; a missing table row keeps it locked.
					canEnter = null != dtRuin && user.CanEnterStage(_stageID, _stageGrade) && user.TryEnterStageRuin(_stageID, id);
				}
				break;
			case eStageType.Maze:
				{
					DTMaze dtMaze = DataManager.GetDTMaze(id);
					if(null != dtMaze)
					{
						name = dtMaze.Name;
						stamina = dtMaze.Stamina;
					}
					isClear = user.IsClearStageMaze(id);
					canEnter = null != dtMaze && user.CanEnterStage(_stageID, _stageGrade);
				}
				break;
			}

			_dungeonHolderList[i].holder.SetActive(true);
			_dungeonHolderList[i].id = id;
			_dungeonHolderList[i].canEnter = canEnter;
			_dungeonHolderList[i].nameLabel.text = name;
			// The stamina label is hidden when the cost is 0, as it is for every dungeon slot.
			_dungeonHolderList[i].staminaLabel.gameObject.SetActive(0 < stamina);
			_dungeonHolderList[i].staminaLabel.text = stamina.ToString();
			_dungeonHolderList[i].clearNode.SetActive(isClear);
			_dungeonHolderList[i].lockNode.SetActive(false == canEnter);

			// firstEnterIndex takes the first enterable uncleared slot, and lastEnterIndex takes
			// the last enterable one. Example: slots 0 to 2 are enterable and 0 and 1 are cleared,
			// which gives first = 2. If all three are cleared, first = -1 and last = 2, so slot 2
			// is selected.
			if(canEnter)
			{
				lastEnterIndex = i;
				if(-1 == firstEnterIndex && false == isClear)
					firstEnterIndex = i;
			}
		}

		// 기본 선택 : 클리어하지 않은 첫 던전, 없으면 입장 가능한 마지막 던전
		_selectedIndex = (-1 != firstEnterIndex) ? firstEnterIndex : lastEnterIndex;
		updateSelected();

		// 최초 클리어 보상
		_ClearRewardNode.SetActive(user.CanReceiveClearStageReward(_stageID, _stageGrade));
		_ClearRewardLuaLabel.text = ContentsHelper.CLEAR_STAGE_REWARD_LUA.ToString();
	}

	/// <summary>
	/// Story picks the normal or hard list by grade, and sub-story uses the hard list; any other
	/// type returns null, which hides all slots.
	/// </summary>
	int[] getEntryIDList(DTStage dtStage)
	{
		switch(dtStage.StageType)
		{
		case eStageType.Story:
			if(eStageGrade.Hard == _stageGrade)
				return dtStage.HardDungeonIDList;
			return dtStage.DungeonIDList;
		case eStageType.SubStory:
			return dtStage.HardDungeonIDList;
		case eStageType.Ruin:
			return dtStage.RuinIDList;
		case eStageType.Maze:
			return dtStage.MazeIDList;
		}
		return null;
	}

	void updateSelected()
	{
		for(int i=0; i<MAX_DUNGEON_COUNT; ++i)
		{
			_dungeonHolderList[i].selectedNode.SetActive(i == _selectedIndex);
		}
		// The enter button shows only while a slot is selected.
		_EnterBtnNode.SetActive(0 <= _selectedIndex);
	}

	void enterStage()
	{
		// Also called from the inventory warning's confirm, so the guards are checked again at
		// that moment.
		if(_isEntering || _selectedIndex < 0)
			return;

		User user = World.Inst.GetUser();
		DTStage dtStage = DataManager.GetDTStage(_stageID);
		if(null == dtStage)
			return;

		int id = _dungeonHolderList[_selectedIndex].id;

		switch(dtStage.StageType)
		{
		case eStageType.Story:
		case eStageType.SubStory:
			// Dungeons are rechecked here; ruin and maze requests rely on the slot's canEnter
			// flag, which OnClickEnter has already checked.
			if(false == user.CanEnterStageDungeon(_stageID, id, _stageGrade))
				return;
			user.RequestEnterStageDungeon(_stageID, id, _stageGrade);
			break;
		case eStageType.Ruin:
			user.RequestEnterStageRuin(_stageID, id);
			break;
		case eStageType.Maze:
			user.RequestEnterStageMaze(_stageID, id);
			break;
		}

		// 입장이 시작됐다 (유적/미궁은 스태미너가 모자라면 User 가 거절한다)
		_isEntering = GameManager.GameState.Stage == SBehaviourSingleton<GameManager>.Inst.GameStage;
	}

	#endregion

	#region Event

	public void OnClickDungeon(UIAction uiAction)
	{
		if(null == uiAction)
			return;

		for(int i=0; i<MAX_DUNGEON_COUNT; ++i)
		{
			// The clicked object is matched against the cached slot roots; a locked slot ignores
			// the click and keeps the current selection.
			if(_dungeonHolderList[i].holder == uiAction.gameObject)
			{
				if(false == _dungeonHolderList[i].canEnter)
					return;

				_selectedIndex = i;
				updateSelected();
				break;
			}
		}
	}

	public void OnClickEnter()
	{
		// Checks the slot's cached flag first, then the user's live stage-entry rule for this
		// grade.
		if(_isEntering || _selectedIndex < 0 || false == _dungeonHolderList[_selectedIndex].canEnter)
			return;

		User user = World.Inst.GetUser();
		if(false == user.CanEnterStage(_stageID, _stageGrade))
			return;

		DTStage dtStage = DataManager.GetDTStage(_stageID);
		if(null == dtStage)
			return;

		// 장비 인벤이 가득 찼으면 경고 (획득 장비를 잃는다)
		if(user.GetSpareGearInventorySlotCount() <= 0)
		{
			// With no spare gear slot, entry waits for the warning dialog, which calls enterStage
			// on confirm.
			_UIInvenSlotWarningConfirm.Show(enterStage);
			return;
		}

		enterStage();
	}

	public void OnClickClearReward()
	{
		User user = World.Inst.GetUser();
		// Rechecked against the user before requesting; afterwards the node is hidden and the main
		// panel's user info is refreshed.
		if(false == user.CanReceiveClearStageReward(_stageID, _stageGrade))
			return;

		user.RequestReceiveClearStageReward(_stageID, _stageGrade);
		SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_Get_Lua");

		_ClearRewardNode.SetActive(false);
		SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();
	}

	public void OnClickCloseBtn()
	{
		// Hides the warning as well, then runs the hide callback once the panel is inactive.
		_UIInvenSlotWarningConfirm.Hide();
		SetActivePanel(false);

		if(null != _hideAction)
		{
			_hideAction();
		}
	}

	#endregion
}
