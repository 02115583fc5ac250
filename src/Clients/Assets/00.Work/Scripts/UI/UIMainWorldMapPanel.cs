/*
 * Runs the world-map screen. It builds button records for a fixed run of 60 main stages and for
 * the sub-story, ruin and maze buttons found under scene nodes. It then shows, hides and links
 * those buttons by drawing path sprites, based on what the current user can enter and has cleared
 * in the current grade. Awake caches the scene objects once, and Open refreshes every list before
 * it either centres the camera or runs the reserved post-clear animation coroutine, which blocks
 * input while it zooms, grows paths and reveals new buttons. Stage clicks store the selection in
 * four index fields and open the stage popup, whose show and hide callbacks toggle the explore
 * button. Grade toggling rebuilds the lists, and the Hard special-reward popup offers a choice
 * between a unit reward and a Lua reward.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIMainWorldMapPanel : UIBasePanel
{
	/// <summary>
	/// Cached references for one main or sub-story button. pathSprite is the line drawn into this
	/// button from its predecessor. pathSprite2 is used only by the last sub-story of a group, for
	/// the line back to the main stage it continues into.
	/// </summary>
	public struct StageBtnHolder
	{
		public GameObject holder;
		public GameObject openedIcon;
		public GameObject hardOpenedIcon;
		public GameObject newIcon;
		public GameObject numLabel;
		public UISprite pathSprite;
		public UISprite pathSprite2;
		
		public int stageID;
		public Animation anim;
		
	}

	/// <summary>
	/// Cached references for a ruin or maze button, which has a name label but no icons, animation
	/// or path.
	/// </summary>
	public struct SpecialStageBtnHolder
	{
		public GameObject holder;
		public UILabel nameLabel;
		
		public int stageID;
		
	}

	/// <summary>
	/// Number of main stage buttons. Awake expects children Stage1..Stage60, and array index i
	/// holds stage ID i+1, so code converts an ID to an index with ID - 1.
	/// </summary>
	public const int			MAX_STAGE_COUNT = 60;

	// inspector setup
	public CameraSystem			_CameraSystem = null;
	/// <summary>
	/// Parent of the Stage1..Stage60 buttons. The other holder nodes are read by child count and
	/// child order.
	/// </summary>
	public Transform			_StageHolderNode = null;
	public Transform			_SubStageHolderNode = null;
	public Transform			_RuinStageHolderNode = null;
	public Transform			_MazeStageHolderNode = null;
	/// <summary>
	/// Parent for every path sprite created from _UIMapPathItemRes.
	/// </summary>
	public Transform			_PathNode = null;
	public GameObject			_UIMapPathItemRes = null;

	/// <summary>
	/// Entries are structs and are changed in place through the array index; changing a copied
	/// local would not update the array.
	/// </summary>
	StageBtnHolder[]			_stageBtnHolderList = new StageBtnHolder[MAX_STAGE_COUNT];
	/// <summary>
	/// Sized in Awake from the child count of _SubStageHolderNode, in hierarchy order.
	/// </summary>
	StageBtnHolder[]			_subStageBtnHolderList = null;
	SpecialStageBtnHolder[]		_mazeStageBtnHolderList = null;
	SpecialStageBtnHolder[]		_ruinStageBtnHolderList = null;	
	
	public UIWorldMapStagePanel _UIWorldMapStagePanel = null;
	public UISprite				_StageNormallmg = null;
	public UISprite				_StageHardImg = null;
	public UISprite				_StageGradeChangeImg = null;

	/// <summary>
	/// Grade whose progress decides visibility. Open loads it from GameManager.LastPlayStageGrade,
	/// and the grade toggle writes it back there.
	/// </summary>
	eStageGrade					_curStageGrade = eStageGrade.Normal;

	/// <summary>
	/// Selection indices into the four holder arrays, with -1 meaning none. Each click handler sets
	/// one of them and resets the other three to -1.
	/// </summary>
	int _selectedStageIndex;
	int _selectedSubStageIndex;
	int _selectedRuinIndex;
	int _selectedMazeIndex;

	public GameObject			_HardStageSpeicalRewardNode = null;
	public UISprite				_HardStageSpeicalRewardUnitOnImg = null;
	public UISprite				_HardStageSpeicalRewardUnitOffImg = null;
	public UISprite				_HardStageSpeicalRewardLuaOnImg = null;
	public UISprite				_HardStageSpeicalRewardLuaOffImg = null;
	public UILabel				_HardStageSpecialRewardLuaLabel = null;
	public GameObject			_LuaAcquireEffect = null;
	/// <summary>
	/// 1-based number of the special reward chosen by checkHardStageSpecialReward; both receive
	/// handlers send it.
	/// </summary>
	int							_selectedHardStageSpecialRewardNum = 0;

	/// <summary>
	/// Pooled effect instances. At most one of each is held, and it is returned to the pool before
	/// it is replaced.
	/// </summary>
	PoolObject					_uiSelectingObject = null;
	PoolObject					_uiOpenEffectObject = null;

	public GameObject			_ExploreBtnNode = null;
	public GameObject			_ExploreBtnNewNode = null;
	public UIWorldMapExplorePanel	_UIWorldMapExplorePanel = null;

	/// <summary>
	/// True while the stage popup is shown. updateExploreBtn then keeps the explore button hidden.
	/// </summary>
	bool						_isShowStagePopupPanel = false;

	/// <summary>
	/// Runs once. FindChild and GetComponent results are dereferenced with no null check, so every
	/// expected child and component must exist in the scene.
	/// </summary>
	private void Awake()
	{
		// NormalStageList
		for(int i=0; i<MAX_STAGE_COUNT; ++i)
		{
			// Main stage buttons are looked up by name, so each Stage{n} child must exist for n =
			// 1..60.
			_stageBtnHolderList[i].holder = _StageHolderNode.FindChild(string.Format("Stage{0}", i + 1)).gameObject;
			Transform stageHolderTrans = _stageBtnHolderList[i].holder.transform;
			_stageBtnHolderList[i].openedIcon = stageHolderTrans.FindChild("Opened").gameObject;
			_stageBtnHolderList[i].hardOpenedIcon = stageHolderTrans.FindChild("Hard").gameObject;
			_stageBtnHolderList[i].newIcon = stageHolderTrans.FindChild("New").gameObject;
			// ID equals index + 1. Open, PlayWorldMapAnim and the PreStory/ContinueStory
			// conversions all rely on this.
			_stageBtnHolderList[i].stageID = i + 1;
			_stageBtnHolderList[i].anim = stageHolderTrans.GetComponent<Animation>();
		}

		// SubStoryStageList
		_subStageBtnHolderList = new StageBtnHolder[_SubStageHolderNode.childCount];
		for(int i=0; i<_subStageBtnHolderList.Length; ++i)
		{
			// Sub-story buttons are taken in hierarchy order. updateSubStageList links element i-1
			// to element i, so consecutive children of one group must follow the group's story
			// order.
			_subStageBtnHolderList[i].holder = _SubStageHolderNode.GetChild(i).gameObject;
			Transform subStoryHolderTrans = _subStageBtnHolderList[i].holder.transform;
			_subStageBtnHolderList[i].openedIcon = subStoryHolderTrans.FindChild("Opened").gameObject;
			// Sub-story buttons store the same Opened child in both icon fields.
			_subStageBtnHolderList[i].hardOpenedIcon = subStoryHolderTrans.FindChild("Opened").gameObject;
			_subStageBtnHolderList[i].newIcon = subStoryHolderTrans.FindChild("New").gameObject;
			// The stage ID comes from the IDBox component, not from the position, so
			// getSubStageIndex searches for it.
			_subStageBtnHolderList[i].stageID = subStoryHolderTrans.GetComponent<IDBox>().ID;
			_subStageBtnHolderList[i].anim = subStoryHolderTrans.GetComponent<Animation>();
		}

		// RuinStageList
		_ruinStageBtnHolderList = new SpecialStageBtnHolder[_RuinStageHolderNode.childCount];
		for(int i=0; i<_RuinStageHolderNode.childCount; ++i)
		{
			// Ruin buttons take their label from the txt_Ruin child and their stage ID from IDBox.
			_ruinStageBtnHolderList[i].holder = _RuinStageHolderNode.GetChild(i).gameObject;
			Transform ruinHolderTrans = _ruinStageBtnHolderList[i].holder.transform;
			_ruinStageBtnHolderList[i].nameLabel = ruinHolderTrans.FindChild("txt_Ruin").GetComponent<UILabel>();
			_ruinStageBtnHolderList[i].stageID = ruinHolderTrans.GetComponent<IDBox>().ID;
		}

		// MazeStageList
		_mazeStageBtnHolderList = new SpecialStageBtnHolder[_MazeStageHolderNode.childCount];
		for(int i=0; i<_MazeStageHolderNode.childCount; ++i)
		{
			// Maze buttons follow the same layout as ruins, with a txt_Maze label.
			_mazeStageBtnHolderList[i].holder = _MazeStageHolderNode.GetChild(i).gameObject;
			Transform mazeHolderTrans = _mazeStageBtnHolderList[i].holder.transform;
			_mazeStageBtnHolderList[i].nameLabel = mazeHolderTrans.FindChild("txt_Maze").GetComponent<UILabel>();
			_mazeStageBtnHolderList[i].stageID = mazeHolderTrans.GetComponent<IDBox>().ID;
		}
	}

	/// <summary>
	/// The selecting effect is destroyed outright here rather than being returned to the pool.
	/// </summary>
	void OnDestroy()
	{
		if (null != _uiSelectingObject)
		{
			Destroy(_uiSelectingObject.gameObject);
			_uiSelectingObject = null;
		}
	}
	
	/// <summary>
	/// Everything after the handler and camera registration depends on _curStageGrade, so the grade
	/// is read before the three list refreshes.
	/// </summary>
	public override void Open()
	{
		SSingleton<EventManager>.Inst.AddUIEventHandler(ProcessUIEventHandler);

		SBehaviourSingleton<SoundManager>.Inst.PlayBGM("BGM_Map");

		// A negative viewport x is reset to a full-width rect at x 0, keeping y and height. For
		// example, (-0.2, 0, 1.4, 1) becomes (0, 0, 1, 1).
		if(_CameraSystem._TargetCamera.rect.x < 0f)
		{
			_CameraSystem._TargetCamera.rect = new Rect(0f, _CameraSystem._TargetCamera.rect.y, 1f, _CameraSystem._TargetCamera.rect.height);
		}
		SBehaviourSingleton<InputManager>.Inst.RegisterControlCamera(_CameraSystem);

		_curStageGrade = SBehaviourSingleton<GameManager>.Inst.LastPlayStageGrade;
		// Clears any selection left from a previous opening of the panel.
		_selectedStageIndex = -1;
		_selectedSubStageIndex = -1;
		_selectedRuinIndex = -1;
		_selectedMazeIndex = -1;
		_selectedHardStageSpecialRewardNum = 0;

		// The main list must be built first, because sub-story paths read positions from
		// _stageBtnHolderList.
		updateStageList();
		updateSubStageList();
		updateStageGradeHolder();
		updateExploreBtn();

		// The last cleared stage ID is used directly as an array index, so the camera lands on the
		// button after the last cleared one. For example, ClearLastStageID 5 gives index 5, which
		// is Stage6; with nothing cleared (0) it lands on Stage1.
		int defaultStageIndex = 0;
		switch(_curStageGrade)
		{
		case eStageGrade.Normal:
			defaultStageIndex = World.Inst.GetUser().ClearLastStageID;
			break;
		case eStageGrade.Hard:
			defaultStageIndex = World.Inst.GetUser().ClearLastHardStageID;
			break;
		}
		
		if(MAX_STAGE_COUNT <= defaultStageIndex)	// Ruin/Maze 생성조건으로 추려진 stageId라 MAX_STAGE_COUNT를 넘을 수 있다.
		{
			// An ID of 60 or more would run past the array, so it is clamped to 59, which is
			// Stage60.
			defaultStageIndex = MAX_STAGE_COUNT - 1;
		}
		// For any grade other than Normal or Hard, the index stays 0.
		_CameraSystem.MoveCameraWorld(_stageBtnHolderList[defaultStageIndex].openedIcon.transform.position);
		
		_HardStageSpeicalRewardNode.SetActive(false);
		
		_isShowStagePopupPanel = false;
		
		// The popup starts hidden and its callbacks are wired before the reserved animation can
		// show it.
		_UIWorldMapStagePanel.SetActivePanel(false);
		_UIWorldMapStagePanel._UIInvenSlotWarningConfirm.gameObject.SetActive(false);
		_UIWorldMapStagePanel.SetShowAction(OnShowStagePopPanel);
		_UIWorldMapStagePanel.SetHideAction(OnHideStagePopPanel);

		_UIWorldMapExplorePanel.gameObject.SetActive(false);
		
		// With no reserved animation, the map only runs the tutorial and reward checks. Otherwise
		// the reservation is cleared before the coroutine starts, so it plays once.
		ReserveWorldMapAnimInfo reserveWorldMapAnimInfo = SBehaviourSingleton<GameManager>.Inst.GetReserveWorldMapAnimInfo();
		
		if(!reserveWorldMapAnimInfo.isReserveAnim)
		{
			if(SBehaviourSingleton<TutorialManager>.Inst.CheckShowTutorial(eTutorialType.StageSelect2))
			{
				// The tutorial takes over input, so user control of the map camera is dropped
				// first.
				SBehaviourSingleton<InputManager>.Inst.ClearControlCamera();

				// Stage1's map position is projected to the screen through the map camera, then
				// back through the UI camera. The button sits at that UI-space position only for
				// the duration of the ShowTutorial call.
				Vector3 stageHolderPos0 = _stageBtnHolderList[0].holder.transform.position;
				Vector3 screenPos = SBehaviourSingleton<UIManager>.Inst._ui_Camera.ScreenToWorldPoint(_CameraSystem._TargetCamera.WorldToScreenPoint(stageHolderPos0));
				_stageBtnHolderList[0].holder.transform.position = screenPos;

				// Finishing the tutorial acts as a click on Stage1.
				SBehaviourSingleton<TutorialManager>.Inst.ShowTutorial(eTutorialType.StageSelect2, _stageBtnHolderList[0].holder, () => 
				{
					this.OnClickStage(_stageBtnHolderList[0].holder.GetComponent<UIAction>());
				});

				// The button's map position is restored right after the call.
				_stageBtnHolderList[0].holder.transform.position = stageHolderPos0;
			}

			checkHardStageSpecialReward();
		}
		else
		{
			SBehaviourSingleton<GameManager>.Inst.ClearReserveWorldMapAnimInfo();
			StartCoroutine(PlayWorldMapAnim(reserveWorldMapAnimInfo));
		}
	}
	
	/// <summary>
	/// Reverses Open's BGM change, camera registration and UI event handler registration.
	/// </summary>
	public override void Close()
	{
		SBehaviourSingleton<SoundManager>.Inst.PlayBGM("BGM_Lobby");
		
		SBehaviourSingleton<InputManager>.Inst.ClearControlCamera();

        SSingleton<EventManager>.Inst.RemoveUIEventHandler(ProcessUIEventHandler);
	}

	/// <summary>
	/// Rebuilds main, ruin and maze button states for _curStageGrade. Old path sprites are
	/// destroyed first, so repeated calls do not stack lines.
	/// </summary>
	private void updateStageList()
	{
		User user = World.Inst.GetUser();

		for(int i=0; i<MAX_STAGE_COUNT; ++i)
		{
			if(null != _stageBtnHolderList[i].pathSprite)
			{
				Destroy(_stageBtnHolderList[i].pathSprite.gameObject);
				_stageBtnHolderList[i].pathSprite = null;
			}
		}

		for(int i=0; i<MAX_STAGE_COUNT; ++i)
		{
			// A stage is shown only if the user can enter it in the current grade. Hidden entries
			// keep a null pathSprite.
			if(false == user.CanEnterStage(_stageBtnHolderList[i].stageID, _curStageGrade) )
			{
				_stageBtnHolderList[i].holder.SetActive(false);
				continue;
			}

			_stageBtnHolderList[i].holder.SetActive(true);
			_stageBtnHolderList[i].newIcon.SetActive(false);
			_stageBtnHolderList[i].openedIcon.SetActive(false);
			_stageBtnHolderList[i].hardOpenedIcon.SetActive(false);

			// Only one of the two opened icons is shown, chosen by the grade.
			if(_curStageGrade == eStageGrade.Hard)
			{
				_stageBtnHolderList[i].hardOpenedIcon.SetActive(true);
			}
			else
			{
				_stageBtnHolderList[i].openedIcon.SetActive(true);
			}

			// Any selection effect is returned to the pool once a button is shown.
			hideSelecting();

			// Entered but not yet cleared stages show the New marker.
			if(false == user.IsClearStage(_stageBtnHolderList[i].stageID, _curStageGrade) )
			{
				// 미출현
				_stageBtnHolderList[i].newIcon.SetActive(true);
			}
			
			_stageBtnHolderList[i].pathSprite = null;
			
			// Every shown stage after Stage1 gets a path from the previous entry's icon.
			if(0 < i)
			{
				UISprite pathSprite = (NGUITools.AddChild(_PathNode.gameObject, _UIMapPathItemRes) as GameObject).GetComponent<UISprite>();
				// World distance is divided by the UI root scale to turn it into sprite width
				// units. For example, icons at (0,0) and (3,4) with scale 0.01 give a distance of
				// 5 and a width of 500.
				pathSprite.width = (int)(Vector2.Distance(_stageBtnHolderList[i-1].openedIcon.transform.position, _stageBtnHolderList[i].openedIcon.transform.position) / SBehaviourSingleton<UIManager>.Inst.UI_Root.localScale.x);
				
				// The sprite starts at the previous icon and is rotated toward the current one.
				// For the same example, atan2(4,3) gives about 53.13 degrees.
				pathSprite.transform.position = _stageBtnHolderList[i-1].openedIcon.transform.position;
				
				Vector3 diff = _stageBtnHolderList[i].openedIcon.transform.position - _stageBtnHolderList[i-1].openedIcon.transform.position;
				float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
				pathSprite.transform.Rotate(Vector3.forward, angle);
				
				_stageBtnHolderList[i].pathSprite = pathSprite;
			}
		}

		for(int i=0; i<_ruinStageBtnHolderList.Length; ++i)
		{
			// Ruin entries with no stage data are skipped, and their active state is left as it
			// was.
			DTStage dtStage = DataManager.GetDTStage(_ruinStageBtnHolderList[i].stageID);
			if(null == dtStage)
				continue;
			
			// Ruins are gated by the same CanEnterStage check as main stages; shown ones get their
			// name from stage data.
			if(false == user.CanEnterStage(_ruinStageBtnHolderList[i].stageID, _curStageGrade) )
			{
				_ruinStageBtnHolderList[i].holder.SetActive(false);
				continue;
			}

			_ruinStageBtnHolderList[i].holder.SetActive(true);
			_ruinStageBtnHolderList[i].nameLabel.text = dtStage.Name;

			// Both pooled effects are dropped for every shown ruin or maze.
			hideSelecting();
			hideOpenEffect();
		}

		for(int i=0; i<_mazeStageBtnHolderList.Length; ++i)
		{
			// Mazes follow the same rules as ruins.
			DTStage dtStage = DataManager.GetDTStage(_mazeStageBtnHolderList[i].stageID);
			if(null == dtStage)
				continue;
			
			if(false == user.CanEnterStage(_mazeStageBtnHolderList[i].stageID, _curStageGrade) )
			{
				_mazeStageBtnHolderList[i].holder.SetActive(false);
				continue;
			}
			
			_mazeStageBtnHolderList[i].holder.SetActive(true);
			_mazeStageBtnHolderList[i].nameLabel.text = dtStage.Name;

			hideSelecting();
			hideOpenEffect();
		}
	}
	
	/// <summary>
	/// Rebuilds sub-story buttons. Both path sprites are destroyed first, so each call redraws from
	/// scratch.
	/// </summary>
	private void updateSubStageList()
	{
		User user = World.Inst.GetUser();
		
		for(int i=0; i<_subStageBtnHolderList.Length; ++i)
		{
			if(null != _subStageBtnHolderList[i].pathSprite)
			{
				Destroy(_subStageBtnHolderList[i].pathSprite.gameObject);
				_subStageBtnHolderList[i].pathSprite = null;
			}
			if(null != _subStageBtnHolderList[i].pathSprite2)
			{
				Destroy(_subStageBtnHolderList[i].pathSprite2.gameObject);
				_subStageBtnHolderList[i].pathSprite2 = null;
			}
		}

		for(int i=0; i<_subStageBtnHolderList.Length; ++i)
		{
			// Sub-stories are hidden in Normal grade and otherwise shown only if enterable, so
			// they appear only in Hard.
			if(_curStageGrade == eStageGrade.Normal || false == user.CanEnterStage(_subStageBtnHolderList[i].stageID, _curStageGrade))
			{
				_subStageBtnHolderList[i].holder.SetActive(false);
				continue;
			}

			_subStageBtnHolderList[i].holder.SetActive(true);
			_subStageBtnHolderList[i].newIcon.SetActive(false);

			hideSelecting();

			// Entered but uncleared sub-stories show the New marker.
			if(false == user.IsClearStage(_subStageBtnHolderList[i].stageID, _curStageGrade) )
			{
				// 미출현
				_subStageBtnHolderList[i].newIcon.SetActive(true);
			}
			
			DTSubStoryGroup dtSubStoryGroup = DataManager.GetDTSubStoryGroup(_subStageBtnHolderList[i].stageID);
			// On a data error the button stays visible but gets no path.
			if(null == dtSubStoryGroup)
			{
				Log.Error(LogModule.Stage, "UIMainWorldMapPanel::updateSubStageList Error : Invalid SubStory : {0}", _subStageBtnHolderList[i].stageID);
				continue;
			}
			
			// The position inside the group decides where the incoming path starts. A negative
			// index is an error, 0 starts from a main stage, and anything else starts from the
			// previous sub-story.
			int subStoryGroupIndex = dtSubStoryGroup.GetSubStoryGroupIndex(_subStageBtnHolderList[i].stageID);
			if(0 > subStoryGroupIndex)
			{
				Log.Error(LogModule.Stage, "UIMainWorldMapPanel::updateSubStageList Error : Invalid SubStoryGroupIndex : {0}", _subStageBtnHolderList[i].stageID);
				continue;
			}
			else if(0 == subStoryGroupIndex)
			{
				// A first sub-story with PreStory 0 has no incoming line.
				if(0 == dtSubStoryGroup.PreStory)
					continue;
				
				// PreStory is a main stage ID, so subtracting 1 gives its array index.
				int preSoryStageIndex = dtSubStoryGroup.PreStory - 1;
				
				UISprite pathSprite = (NGUITools.AddChild(_PathNode.gameObject, _UIMapPathItemRes) as GameObject).GetComponent<UISprite>();
				pathSprite.width = (int)(Vector2.Distance(_stageBtnHolderList[preSoryStageIndex].openedIcon.transform.position, _subStageBtnHolderList[i].openedIcon.transform.position) / SBehaviourSingleton<UIManager>.Inst.UI_Root.localScale.x);
				
				pathSprite.transform.position = _stageBtnHolderList[preSoryStageIndex].openedIcon.transform.position;
				
				Vector3 diff = _subStageBtnHolderList[i].openedIcon.transform.position - _stageBtnHolderList[preSoryStageIndex].openedIcon.transform.position;
				float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
				pathSprite.transform.Rotate(Vector3.forward, angle);
				
				_subStageBtnHolderList[i].pathSprite = pathSprite;
			}
			else
			{
				// Links from array element i-1, relying on the hierarchy order described in Awake.
				UISprite pathSprite = (NGUITools.AddChild(_PathNode.gameObject, _UIMapPathItemRes) as GameObject).GetComponent<UISprite>();
				pathSprite.width = (int)(Vector2.Distance(_subStageBtnHolderList[i-1].openedIcon.transform.position, _subStageBtnHolderList[i].openedIcon.transform.position) / SBehaviourSingleton<UIManager>.Inst.UI_Root.localScale.x);
				
				pathSprite.transform.position = _subStageBtnHolderList[i-1].openedIcon.transform.position;
				
				Vector3 diff = _subStageBtnHolderList[i].openedIcon.transform.position - _subStageBtnHolderList[i-1].openedIcon.transform.position;
				float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
				pathSprite.transform.Rotate(Vector3.forward, angle);
				
				_subStageBtnHolderList[i].pathSprite = pathSprite;

				// Only a cleared last sub-story of its group draws the return line to its
				// ContinueStory main stage. It is stored in pathSprite2, so it stays null while
				// that sub-story is uncleared.
				if( (subStoryGroupIndex == dtSubStoryGroup.SubStoryList.Length - 1) &&
				   (true == user.IsClearStage(_subStageBtnHolderList[i].stageID, _curStageGrade) ) 
				  )
				{
					if(0 == dtSubStoryGroup.ContinueStory)
						continue;
					
					// ContinueStory is a main stage ID, and 0 means no return line.
					int continueStoryStageIndex = dtSubStoryGroup.ContinueStory - 1;
					
					UISprite continuePathSprite = (NGUITools.AddChild(_PathNode.gameObject, _UIMapPathItemRes) as GameObject).GetComponent<UISprite>();
					continuePathSprite.width = (int)(Vector2.Distance(_subStageBtnHolderList[i].openedIcon.transform.position, _stageBtnHolderList[continueStoryStageIndex].openedIcon.transform.position) / SBehaviourSingleton<UIManager>.Inst.UI_Root.localScale.x);
					
					continuePathSprite.transform.position = _subStageBtnHolderList[i].openedIcon.transform.position;
					
					Vector3 continueDiff = _stageBtnHolderList[continueStoryStageIndex].openedIcon.transform.position - _subStageBtnHolderList[i].openedIcon.transform.position;
					float continueAngle = Mathf.Atan2(continueDiff.y, continueDiff.x) * Mathf.Rad2Deg;
					continuePathSprite.transform.Rotate(Vector3.forward, continueAngle);
					
					_subStageBtnHolderList[i].pathSprite2 = continuePathSprite;
				}
			}
		}
	}
	
	/// <summary>
	/// The Normal/Hard badge follows GameManager.LastPlayStageGrade, which the toggle keeps equal
	/// to _curStageGrade.
	/// </summary>
	private void updateStageGradeHolder()
	{
		User user = World.Inst.GetUser();
		switch(SBehaviourSingleton<GameManager>.Inst.LastPlayStageGrade)
		{
		case eStageGrade.Normal:
			_StageNormallmg.gameObject.SetActive(true);
			_StageHardImg.gameObject.SetActive(false);
			break;
		case eStageGrade.Hard:
			_StageNormallmg.gameObject.SetActive(false);
			_StageHardImg.gameObject.SetActive(true);
			break;
		}

		// The toggle image is white when Hard stage 1 is enterable and gray otherwise, matching
		// the gate in OnClickChangeStageGrade.
		if(user.CanEnterStage(1, eStageGrade.Hard))
		{
			_StageGradeChangeImg.color = UnityEngine.Color.white;
		}
		else
		{
			_StageGradeChangeImg.color = UnityEngine.Color.gray;
		}
	}

	/// <summary>
	/// Flips between Normal and Hard and redraws the map. It does nothing until Hard stage 1 can be
	/// entered.
	/// </summary>
	public void OnClickChangeStageGrade()
	{
		User user = World.Inst.GetUser();
		
		if(false == user.CanEnterStage(1, eStageGrade.Hard))
		{
			return;
		}

		switch(_curStageGrade)
		{
		case eStageGrade.Normal:
			_curStageGrade = eStageGrade.Hard;
			break;
		case eStageGrade.Hard:
			_curStageGrade = eStageGrade.Normal;
			break;
		}

		SBehaviourSingleton<GameManager>.Inst.LastPlayStageGrade = _curStageGrade;

		// An open popup belongs to the old grade, so it is closed before the lists are rebuilt.
		if(_UIWorldMapStagePanel.gameObject.activeSelf)
		{
			_UIWorldMapStagePanel.OnClickCloseBtn();
		}

		updateStageList();
		updateSubStageList();
		updateStageGradeHolder();
	}

	/// <summary>
	/// Finds the clicked button by comparing holders with the clicked object; objects that are not
	/// main stage buttons are ignored.
	/// </summary>
	public void OnClickStage(UIAction uiAction)
	{
		int selectedStageIndex = -1;
		
		for(int i=0; i<MAX_STAGE_COUNT; ++i)
		{
			if(_stageBtnHolderList[i].holder == uiAction.gameObject)
			{
				selectedStageIndex = i;
				break;
			}
		}

		if(-1 == selectedStageIndex)
			return;

		_selectedStageIndex = selectedStageIndex;
		_selectedSubStageIndex = -1;
		_selectedRuinIndex = -1;
		_selectedMazeIndex = -1;

		// Plays the touch animation and marks the button. Show then opens the popup, and the
		// popup's show callback hides the explore button.
		_stageBtnHolderList[selectedStageIndex].anim.Play("stageapear_touch");

		showStageSelecting(_stageBtnHolderList[selectedStageIndex].holder.transform);

		_UIWorldMapStagePanel.Show(_curStageGrade, _stageBtnHolderList[_selectedStageIndex].stageID);
	}

	/// <summary>
	/// Works like OnClickStage, but for sub-story buttons, and sends the sub-story's IDBox ID.
	/// </summary>
	public void OnClickSubStage(UIAction uiAction)
	{
		int selectedStageIndex = -1;
		
		for(int i=0; i<_subStageBtnHolderList.Length; ++i)
		{
			if(_subStageBtnHolderList[i].holder == uiAction.gameObject)
			{
				selectedStageIndex = i;
				break;
			}
		}

		if(-1 == selectedStageIndex)
			return;

		_selectedStageIndex = -1;
		_selectedSubStageIndex = selectedStageIndex;
		_selectedRuinIndex = -1;
		_selectedMazeIndex = -1;

		_subStageBtnHolderList[selectedStageIndex].anim.Play("stageapear_touch");
		
		showStageSelecting(_subStageBtnHolderList[selectedStageIndex].holder.transform);
		
		_UIWorldMapStagePanel.Show(_curStageGrade, _subStageBtnHolderList[selectedStageIndex].stageID);
	}

	/// <summary>
	/// Ruin and maze holders have no Animation, so these handlers play no touch animation and use
	/// their own selecting effect prefab.
	/// </summary>
	public void OnClickMaze(UIAction uiAction)
	{
		int mazeIndex = -1;

		for(int i=0; i<_mazeStageBtnHolderList.Length; ++i)
		{
			if(_mazeStageBtnHolderList[i].holder == uiAction.gameObject)
			{
				mazeIndex = i;
				break;
			}
		}
		
		if(-1 == mazeIndex)
			return;

		_selectedStageIndex = -1;
		_selectedSubStageIndex = -1;
		_selectedRuinIndex = -1;
		_selectedMazeIndex = mazeIndex;

		// The popup is shown before the selecting effect here, the reverse of the stage handlers.
		_UIWorldMapStagePanel.Show(_curStageGrade, _mazeStageBtnHolderList[_selectedMazeIndex].stageID);

		showMazeSelecting(_mazeStageBtnHolderList[_selectedMazeIndex].holder.transform);
	}

	/// <summary>
	/// Works like OnClickMaze, but for ruin buttons.
	/// </summary>
	public void OnClickRuin(UIAction uiAction)
	{
		int ruinIndex = -1;
		
		for(int i=0; i<_ruinStageBtnHolderList.Length; ++i)
		{
			if(_ruinStageBtnHolderList[i].holder == uiAction.gameObject)
			{
				ruinIndex = i;
				break;
			}
		}
		
		if(-1 == ruinIndex)
			return;

		_selectedStageIndex = -1;
		_selectedSubStageIndex = -1;
		_selectedRuinIndex = ruinIndex;
		_selectedMazeIndex = -1;

		_UIWorldMapStagePanel.Show(_curStageGrade, _ruinStageBtnHolderList[_selectedRuinIndex].stageID);

		showRuinSelecting(_ruinStageBtnHolderList[_selectedRuinIndex].holder.transform);
	}

	/// <summary>
	/// Registered in Open as the popup's show callback.
	/// </summary>
	public void OnShowStagePopPanel()
	{
		_isShowStagePopupPanel = true;	

		updateExploreBtn();
	}

	/// <summary>
	/// Registered as the popup's hide callback. It clears the selection and effect, then refreshes
	/// the grade badge and the explore button.
	/// </summary>
	public void OnHideStagePopPanel()
	{
		_isShowStagePopupPanel = false;

		hideSelecting();
		_selectedStageIndex = -1;
		_selectedSubStageIndex = -1;
		_selectedRuinIndex = -1;
		_selectedMazeIndex = -1;

		updateStageGradeHolder();

		updateExploreBtn();
	}

	/// <summary>
	/// Only Hard clears spawn sub-stories. Returns the first sub-story ID of the first group, in
	/// dictionary enumeration order, whose PrerequisiteStory equals the cleared ID, or 0 if there
	/// is none.
	/// </summary>
	int getSpawnSubStageByStage(int clearStageID, eStageGrade stageGrade)
	{
		if(stageGrade == eStageGrade.Hard)
		{
			foreach (KeyValuePair<int, DTSubStoryGroup> subStoryGroup in DataManager.GetDTSubStoryGroupList())
			{
				if(clearStageID == subStoryGroup.Value.PrerequisiteStory)
				{
					return subStoryGroup.Value.SubStoryList[0];
				}
			}
		}

		return 0;
	}

	/// <summary>
	/// Maps a sub-story ID to its array position. Non-positive IDs and IDs not found return -1, so
	/// 0 from getSpawnSubStageByStage means no sub-story.
	/// </summary>
	int getSubStageIndex(int subStageID)
	{
		if(0 >= subStageID)
			return -1;
		
		for(int i=0; i<_subStageBtnHolderList.Length; ++i)
		{
			if(subStageID == _subStageBtnHolderList[i].stageID)
			{
				return i;
			}
		}
		
		return -1;
	}

	/// <summary>
	/// Hard clears never reveal ruins or mazes. Otherwise this returns true when any ruin or maze
	/// with data lists the cleared ID as its prerequisite.
	/// </summary>
	bool isSpawnRuinMaze(eStageGrade stageGrade, int clearStageID)
	{
		if(stageGrade == eStageGrade.Hard)
			return false;

		for(int i=0; i<_ruinStageBtnHolderList.Length; ++i)
		{
			DTStage dtStage = DataManager.GetDTStage(_ruinStageBtnHolderList[i].stageID);
			if(null == dtStage)
				continue;
			
			if(dtStage.PrerequisiteStageID == clearStageID)
			{
				return true;
			}
		}

		for(int i=0; i<_mazeStageBtnHolderList.Length; ++i)
		{
			DTStage dtStage = DataManager.GetDTStage(_mazeStageBtnHolderList[i].stageID);
			if(null == dtStage)
				continue;
			
			if(dtStage.PrerequisiteStageID == clearStageID)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Reveals each ruin unlocked by the cleared stage in turn. The camera pans, waits 0.8 s, the
	/// button appears with the open effect, then it waits 1 s, so two matches take about 3.6 s.
	/// </summary>
	public IEnumerator PlaySpawnRuinAnim(int clearStageID)
	{
		for(int i=0; i<_ruinStageBtnHolderList.Length; ++i)
		{
			DTStage dtStage = DataManager.GetDTStage(_ruinStageBtnHolderList[i].stageID);
			if(null == dtStage)
				continue;
			
			if(dtStage.PrerequisiteStageID == clearStageID)
			{
				_CameraSystem.MoveCameraWorld(_ruinStageBtnHolderList[i].holder.transform.position);
				
				yield return new WaitForSeconds(0.8f);
				
				_ruinStageBtnHolderList[i].holder.SetActive(true);
				showOpenEffect(_ruinStageBtnHolderList[i].holder.transform);
				hideSelecting();
				yield return new WaitForSeconds(1f);
			}
		}
	}
	
	/// <summary>
	/// Does the same for mazes. PlayWorldMapAnim runs it after the ruin pass.
	/// </summary>
	public IEnumerator PlaySpawnMazeAnim(int clearStageID)
	{
		for(int i=0; i<_mazeStageBtnHolderList.Length; ++i)
		{
			DTStage dtStage = DataManager.GetDTStage(_mazeStageBtnHolderList[i].stageID);
			if(null == dtStage)
				continue;
			
			if(dtStage.PrerequisiteStageID == clearStageID)
			{
				_CameraSystem.MoveCameraWorld(_mazeStageBtnHolderList[i].holder.transform.position);
				
				yield return new WaitForSeconds(0.8f);
				
				_mazeStageBtnHolderList[i].holder.SetActive(true);
				showOpenEffect(_mazeStageBtnHolderList[i].holder.transform);
				hideSelecting();
				yield return new WaitForSeconds(1f);
			}
		}
	}


	/// <summary>
	/// Plays the reserved sequence after a dungeon or stage clear. It hides the explore button and
	/// blocks input, and each exit path that finishes normally unblocks it again.
	/// </summary>
	public IEnumerator PlayWorldMapAnim(ReserveWorldMapAnimInfo animInfo)
	{
		DTStage dtStage = DataManager.GetDTStage(animInfo.clearStageID);
		if(null == dtStage)
		{
			// Missing stage data exits before input is blocked.
			yield break;
		}

		_ExploreBtnNode.SetActive(false);

		SBehaviourSingleton<InputManager>.Inst.SetBlockInput(true);

		switch(dtStage.StageType)
		{
		case eStageType.Story:
			// The dungeon count comes from the list for the cleared grade.
			int curStageDungeonCount = 0;
			switch(animInfo.clearStageGrade)
			{
			case eStageGrade.Normal:
				curStageDungeonCount = dtStage.DungeonIDList.Length;
				break;
			case eStageGrade.Hard:
				curStageDungeonCount = dtStage.HardDungeonIDList.Length;
				break;
			}
			
			// A cleared dungeon that is not the last one only plays the dungeon-clear animation.
			// For example, with 3 dungeons, index 1 is below 2 and plays it, while index 2 falls
			// through to the stage clear.
			if(animInfo.clearStageDungeonIndex < curStageDungeonCount - 1)
			{
				_selectedStageIndex = animInfo.clearStageID - 1;
				showStageSelecting(_stageBtnHolderList[_selectedStageIndex].holder.transform);
				_UIWorldMapStagePanel.SetActivePanel(true);
				_UIWorldMapStagePanel._UIInvenSlotWarningConfirm.gameObject.SetActive(false);
				yield return _UIWorldMapStagePanel.StartCoroutine(_UIWorldMapStagePanel.PlayClearDungeonAnim(animInfo.clearStageGrade, animInfo.clearStageID, animInfo.clearStageDungeonIndex));
				
				SBehaviourSingleton<InputManager>.Inst.SetBlockInput(false);
			}
			else
			{
				// Since index = ID - 1, the cleared ID is also the index of the next stage.
				int newStageIndex = animInfo.clearStageID;

				// The next button and its path are hidden before the clear animation so they can
				// be revealed afterwards. Stage 60 has no next button.
				if(animInfo.clearStageID < MAX_STAGE_COUNT)
				{
					_stageBtnHolderList[newStageIndex].holder.SetActive(false);
					_stageBtnHolderList[newStageIndex].pathSprite.enabled = false;
				}

				// In Hard, the sub-story unlocked by this clear is hidden now and revealed later.
				int newSubStageID = getSpawnSubStageByStage(animInfo.clearStageID, animInfo.clearStageGrade);
				int newSubStageIndex = getSubStageIndex(newSubStageID);
				if(0 <= newSubStageIndex)
				{
					_subStageBtnHolderList[newSubStageIndex].holder.SetActive(false);
					if(null != _subStageBtnHolderList[newSubStageIndex].pathSprite)
					{
						_subStageBtnHolderList[newSubStageIndex].pathSprite.enabled = false;
					}
				}

				_selectedStageIndex = animInfo.clearStageID - 1;
				showStageSelecting(_stageBtnHolderList[_selectedStageIndex].holder.transform);
				_UIWorldMapStagePanel.SetActivePanel(true);
				_UIWorldMapStagePanel._UIInvenSlotWarningConfirm.gameObject.SetActive(false);
				yield return _UIWorldMapStagePanel.StartCoroutine(_UIWorldMapStagePanel.PlayClearStageAnim(animInfo.clearStageGrade, animInfo.clearStageID, animInfo.clearStageDungeonIndex));
				
				_UIWorldMapStagePanel.SetActivePanel(false);

				// Clearing the last main stage skips the path reveal and only shows unlocked ruins
				// and mazes.
				if(MAX_STAGE_COUNT <= animInfo.clearStageID)
				{
					if(isSpawnRuinMaze(animInfo.clearStageGrade, animInfo.clearStageID))
					{
						yield return new WaitForSeconds(0.2f);
						yield return StartCoroutine(PlaySpawnRuinAnim(animInfo.clearStageID));
						yield return StartCoroutine(PlaySpawnMazeAnim(animInfo.clearStageID));
						
					}

					SBehaviourSingleton<InputManager>.Inst.SetBlockInput(false);

					checkHardStageSpecialReward();

					updateExploreBtn();

					yield break;
				}

				// Zoom-in shrinks orthographicSize linearly to the minimum in about 0.3 s. For
				// example, size 10 and minimum 6 give diffSize 4, so each 0.016 s frame subtracts
				// about 0.21, roughly 19 frames.
				float defaultOrthographicSize = _CameraSystem._TargetCamera.orthographicSize;
				float diffSize = defaultOrthographicSize - _CameraSystem._CameraSetting.orthographicSizeMin;

				while(_CameraSystem._CameraSetting.orthographicSizeMin < _CameraSystem._TargetCamera.orthographicSize)
				{
					_CameraSystem._TargetCamera.orthographicSize -= diffSize * Time.deltaTime / 0.3f;
					if(_CameraSystem._TargetCamera.orthographicSize < _CameraSystem._CameraSetting.orthographicSizeMin)
					{
						_CameraSystem._TargetCamera.orthographicSize = _CameraSystem._CameraSetting.orthographicSizeMin;
					}
					
					// The camera tracks the midpoint between the cleared and next stage icons.
					Vector3 targetPos = (_stageBtnHolderList[animInfo.clearStageID-1].openedIcon.transform.position + _stageBtnHolderList[animInfo.clearStageID].openedIcon.transform.position) / 2f;
					_CameraSystem.MoveCameraWorld(targetPos);
					
					yield return null;
				}

				// The path grows from width 17 in 17-unit steps every 0.1 s while it is below full
				// width minus 17, and it is clamped so it never exceeds the stored width.
				_stageBtnHolderList[newStageIndex].pathSprite.enabled = true;

				int pathSpriteWidth = _stageBtnHolderList[newStageIndex].pathSprite.width;
				_stageBtnHolderList[newStageIndex].pathSprite.width = 17;
				while(_stageBtnHolderList[newStageIndex].pathSprite.width < pathSpriteWidth - 17)
				{
					_stageBtnHolderList[newStageIndex].pathSprite.width += 17;
					if(pathSpriteWidth < _stageBtnHolderList[newStageIndex].pathSprite.width)
					{
						_stageBtnHolderList[newStageIndex].pathSprite.width = pathSpriteWidth;
					}
					yield return new WaitForSeconds(0.1f);
				}

				_stageBtnHolderList[newStageIndex].holder.SetActive(true);
				_stageBtnHolderList[newStageIndex].anim.Play("stageapear_scale");

				// Waits for the full length of the stageapear_scale clip before zooming back out.
				yield return new WaitForSeconds(_stageBtnHolderList[newStageIndex].anim["stageapear_scale"].length);
				
				// Zoom-out mirrors the zoom-in, back to the saved size, while re-centring on the
				// cleared stage.
				while(_CameraSystem._TargetCamera.orthographicSize < defaultOrthographicSize)
				{
					_CameraSystem._TargetCamera.orthographicSize += diffSize * Time.deltaTime / 0.3f;
					if(defaultOrthographicSize < _CameraSystem._TargetCamera.orthographicSize)
					{
						_CameraSystem._TargetCamera.orthographicSize = defaultOrthographicSize;
					}
					
					_CameraSystem.MoveCameraWorld(_stageBtnHolderList[animInfo.clearStageID - 1].openedIcon.transform.position);
					
					yield return null;
				}

				// Spawn SubStage 
				if(0 <= newSubStageIndex)
				{
					DTSubStoryGroup dtSubStoryGroup = DataManager.GetDTSubStoryGroup(newSubStageID);
					if(null == dtSubStoryGroup)
					{
						Log.Error(LogModule.Stage, "UIMainWorldMapPanel::PlayWorldMapAnim Error : Invalid SubStory : {0}", newSubStageID);
						yield break;
					}
					
					// A sub-story with no PreStory has no path, so it just appears with the open
					// effect.
					if(0 == dtSubStoryGroup.PreStory)
					{
						_CameraSystem.MoveCameraWorld(_subStageBtnHolderList[newSubStageIndex].holder.transform.position);
						
						yield return new WaitForSeconds(0.8f);
						
						_subStageBtnHolderList[newSubStageIndex].holder.SetActive(true);
						showOpenEffect(_subStageBtnHolderList[newSubStageIndex].holder.transform);
						hideSelecting();
						yield return new WaitForSeconds(1f);
						SBehaviourSingleton<InputManager>.Inst.SetBlockInput(false);

						checkHardStageSpecialReward();
						updateExploreBtn();

						yield break;
					}
					
					// Otherwise it repeats the zoom, path-growth and pop-in sequence between main
					// stage PreStory and the new sub-story.
					int preStoryMainStageIndex = dtSubStoryGroup.PreStory - 1;

					// The zoom baseline is read again, since the earlier zoom-out restored it.
					defaultOrthographicSize = _CameraSystem._TargetCamera.orthographicSize;
					diffSize = defaultOrthographicSize - _CameraSystem._CameraSetting.orthographicSizeMin;
					
					while(_CameraSystem._CameraSetting.orthographicSizeMin < _CameraSystem._TargetCamera.orthographicSize)
					{
						_CameraSystem._TargetCamera.orthographicSize -= diffSize * Time.deltaTime / 0.3f;
						if(_CameraSystem._TargetCamera.orthographicSize < _CameraSystem._CameraSetting.orthographicSizeMin)
						{
							_CameraSystem._TargetCamera.orthographicSize = _CameraSystem._CameraSetting.orthographicSizeMin;
						}
						
						Vector3 targetPos = (_stageBtnHolderList[preStoryMainStageIndex].openedIcon.transform.position + _subStageBtnHolderList[newSubStageIndex].openedIcon.transform.position) / 2f;
						_CameraSystem.MoveCameraWorld(targetPos);
						
						yield return null;
					}

					_subStageBtnHolderList[newSubStageIndex].pathSprite.enabled = true;

					pathSpriteWidth = _subStageBtnHolderList[newSubStageIndex].pathSprite.width;
					_subStageBtnHolderList[newSubStageIndex].pathSprite.width = 17;
					while(_subStageBtnHolderList[newSubStageIndex].pathSprite.width < pathSpriteWidth - 17)
					{
						_subStageBtnHolderList[newSubStageIndex].pathSprite.width += 17;
						if(pathSpriteWidth < _subStageBtnHolderList[newSubStageIndex].pathSprite.width)
						{
							_subStageBtnHolderList[newSubStageIndex].pathSprite.width = pathSpriteWidth;
						}
						yield return new WaitForSeconds(0.1f);
					}
					
					_subStageBtnHolderList[newSubStageIndex].holder.SetActive(true);
					_subStageBtnHolderList[newSubStageIndex].anim.Play("stageapear_scale");
					
					yield return new WaitForSeconds(_subStageBtnHolderList[newSubStageIndex].anim["stageapear_scale"].length);

					while(_CameraSystem._TargetCamera.orthographicSize < defaultOrthographicSize)
					{
						_CameraSystem._TargetCamera.orthographicSize += diffSize * Time.deltaTime / 0.3f;
						if(defaultOrthographicSize < _CameraSystem._TargetCamera.orthographicSize)
						{
							_CameraSystem._TargetCamera.orthographicSize = defaultOrthographicSize;
						}
						
						_CameraSystem.MoveCameraWorld(_subStageBtnHolderList[newSubStageIndex].openedIcon.transform.position);
						
						yield return null;
					}
					
					SBehaviourSingleton<InputManager>.Inst.SetBlockInput(false);

					checkHardStageSpecialReward();
					updateExploreBtn();

					yield break;
				}

				// ruin & maze

				if(isSpawnRuinMaze(animInfo.clearStageGrade, animInfo.clearStageID))
				{
					yield return new WaitForSeconds(0.2f);
					yield return StartCoroutine(PlaySpawnRuinAnim(animInfo.clearStageID));
					yield return StartCoroutine(PlaySpawnMazeAnim(animInfo.clearStageID));

					SBehaviourSingleton<InputManager>.Inst.SetBlockInput(false);

					checkHardStageSpecialReward();
					updateExploreBtn();
					
					yield break;
				}

				// new stage 가 아니라 step stage 일 수 도 있다.
				_selectedStageIndex = animInfo.clearStageID;
				showStageSelecting(_stageBtnHolderList[_selectedStageIndex].holder.transform);
				_UIWorldMapStagePanel.SetActivePanel(true);
				_UIWorldMapStagePanel._UIInvenSlotWarningConfirm.gameObject.SetActive(false);
				yield return _UIWorldMapStagePanel.StartCoroutine(_UIWorldMapStagePanel.PlayNewStageAnim(animInfo.clearStageGrade, animInfo.clearStageID+1));

				SBehaviourSingleton<InputManager>.Inst.SetBlockInput(false);

				// 튜토리얼을보여준다.
				if(SBehaviourSingleton<TutorialManager>.Inst.CheckShowTutorial(eTutorialType.GearHelp))
					SBehaviourSingleton<TutorialManager>.Inst.ShowTutorial(eTutorialType.GearHelp, null, null);

				// The reward check runs after the GearHelp tutorial has been offered.
				checkHardStageSpecialReward();
			}
			break;
		case eStageType.SubStory:
			// Sub-stories exist only in Hard, so the Hard dungeon list gives the count.
			int dungeonCount = dtStage.HardDungeonIDList.Length;

			if(animInfo.clearStageDungeonIndex < dungeonCount - 1)
			{
				// Not the last dungeon: this plays only the dungeon-clear animation on the
				// sub-story's popup.
				_selectedSubStageIndex = getSubStageIndex(animInfo.clearStageID);
				showStageSelecting(_subStageBtnHolderList[_selectedSubStageIndex].holder.transform);

				_UIWorldMapStagePanel.SetActivePanel(true);
				_UIWorldMapStagePanel._UIInvenSlotWarningConfirm.gameObject.SetActive(false);
				yield return _UIWorldMapStagePanel.StartCoroutine(_UIWorldMapStagePanel.PlayClearDungeonAnim(animInfo.clearStageGrade, animInfo.clearStageID, animInfo.clearStageDungeonIndex));

				SBehaviourSingleton<InputManager>.Inst.SetBlockInput(false);
			}
			else
			{
				DTSubStoryGroup dtSubStoryGroup = DataManager.GetDTSubStoryGroup(animInfo.clearStageID);
				if(null == dtSubStoryGroup)
				{
					Log.Error(LogModule.Stage, "UIMainWorldMapPanel::PlayWorldMapAnim Error : Invalid SubStory : {0}", animInfo.clearStageID);
					yield break;
				}
				
				// The group position decides between returning to the main line and moving to the
				// next sub-story.
				int subStoryGroupIndex = dtSubStoryGroup.GetSubStoryGroupIndex(animInfo.clearStageID);
				if(0 > subStoryGroupIndex)
				{
					Log.Error(LogModule.Stage, "UIMainWorldMapPanel::PlayWorldMapAnim Error : Invalid SubStory GroupIndex: {0}", animInfo.clearStageID);
					yield break;
				}

				// MainStage 복귀
				if(subStoryGroupIndex == dtSubStoryGroup.SubStoryList.Length - 1)
				{
					// A last sub-story with no ContinueStory just unblocks input and ends.
					if(0 == dtSubStoryGroup.ContinueStory)
					{
						SBehaviourSingleton<InputManager>.Inst.SetBlockInput(false);
						yield break;
					}

					int clearSubStoryStageIndex = getSubStageIndex(animInfo.clearStageID);
					int newStageIndex = dtSubStoryGroup.ContinueStory - 1;


					// pathSprite2 exists only if the sub-story already counted as cleared when
					// updateSubStageList last ran, so each use is null-checked.
					if(null != _subStageBtnHolderList[clearSubStoryStageIndex].pathSprite2)
					{
						_subStageBtnHolderList[clearSubStoryStageIndex].pathSprite2.enabled = false;
					}
					
					_selectedSubStageIndex = clearSubStoryStageIndex;
					showStageSelecting(_subStageBtnHolderList[_selectedSubStageIndex].holder.transform);
					_UIWorldMapStagePanel.SetActivePanel(true);
					_UIWorldMapStagePanel._UIInvenSlotWarningConfirm.gameObject.SetActive(false);
					yield return _UIWorldMapStagePanel.StartCoroutine(_UIWorldMapStagePanel.PlayClearStageAnim(animInfo.clearStageGrade, animInfo.clearStageID, animInfo.clearStageDungeonIndex));
					
					_UIWorldMapStagePanel.SetActivePanel(false);

					float defaultOrthographicSize = _CameraSystem._TargetCamera.orthographicSize;
					float diffSize = defaultOrthographicSize - _CameraSystem._CameraSetting.orthographicSizeMin;
					
					while(_CameraSystem._CameraSetting.orthographicSizeMin < _CameraSystem._TargetCamera.orthographicSize)
					{
						_CameraSystem._TargetCamera.orthographicSize -= diffSize * Time.deltaTime / 0.3f;
						if(_CameraSystem._TargetCamera.orthographicSize < _CameraSystem._CameraSetting.orthographicSizeMin)
						{
							_CameraSystem._TargetCamera.orthographicSize = _CameraSystem._CameraSetting.orthographicSizeMin;
						}
						
						// The camera tracks the midpoint between the cleared sub-story and the
						// main stage it returns to.
						Vector3 targetPos = (_subStageBtnHolderList[clearSubStoryStageIndex].openedIcon.transform.position + _stageBtnHolderList[newStageIndex].openedIcon.transform.position) / 2f;
						_CameraSystem.MoveCameraWorld(targetPos);
						
						yield return null;
					}

					// The return line grows with the same 17-unit stepping as main paths.
					if(null != _subStageBtnHolderList[clearSubStoryStageIndex].pathSprite2)
					{
						_subStageBtnHolderList[clearSubStoryStageIndex].pathSprite2.enabled = true;
					
						int pathSpriteWidth = _subStageBtnHolderList[clearSubStoryStageIndex].pathSprite2.width;
						_subStageBtnHolderList[clearSubStoryStageIndex].pathSprite2.width = 17;
						while(_subStageBtnHolderList[clearSubStoryStageIndex].pathSprite2.width < pathSpriteWidth - 17)
						{
							_subStageBtnHolderList[clearSubStoryStageIndex].pathSprite2.width += 17;
							if(pathSpriteWidth < _subStageBtnHolderList[clearSubStoryStageIndex].pathSprite2.width)
							{
								_subStageBtnHolderList[clearSubStoryStageIndex].pathSprite2.width = pathSpriteWidth;
							}
							yield return new WaitForSeconds(0.1f);
						}
					}
					
					while(_CameraSystem._TargetCamera.orthographicSize < defaultOrthographicSize)
					{
						_CameraSystem._TargetCamera.orthographicSize += diffSize * Time.deltaTime / 0.3f;
						if(defaultOrthographicSize < _CameraSystem._TargetCamera.orthographicSize)
						{
							_CameraSystem._TargetCamera.orthographicSize = defaultOrthographicSize;
						}
						
						_CameraSystem.MoveCameraWorld(_stageBtnHolderList[newStageIndex].openedIcon.transform.position);
						
						yield return null;
					}

					// Ends on the main stage with no selection.
					hideSelecting();
				}
				// Next SubStoy
				else
				{
					int clearSubStoryStageIndex = getSubStageIndex(animInfo.clearStageID);
					// The next sub-story is the following entry in the group's list. Its button
					// and path are hidden so they can be revealed after the clear animation.
					int newSubStoryID = dtSubStoryGroup.SubStoryList[subStoryGroupIndex + 1];
					int newSubStoryStageIndex = getSubStageIndex(newSubStoryID);
					_subStageBtnHolderList[newSubStoryStageIndex].holder.SetActive(false);
					_subStageBtnHolderList[newSubStoryStageIndex].pathSprite.enabled = false;
					
					_selectedSubStageIndex = clearSubStoryStageIndex;
					showStageSelecting(_subStageBtnHolderList[_selectedSubStageIndex].holder.transform);
					_UIWorldMapStagePanel.SetActivePanel(true);
					_UIWorldMapStagePanel._UIInvenSlotWarningConfirm.gameObject.SetActive(false);
					yield return _UIWorldMapStagePanel.StartCoroutine(_UIWorldMapStagePanel.PlayClearStageAnim(animInfo.clearStageGrade, animInfo.clearStageID, animInfo.clearStageDungeonIndex));
					
					_UIWorldMapStagePanel.SetActivePanel(false);
					
					float defaultOrthographicSize = _CameraSystem._TargetCamera.orthographicSize;
					float diffSize = defaultOrthographicSize - _CameraSystem._CameraSetting.orthographicSizeMin;
					
					while(_CameraSystem._CameraSetting.orthographicSizeMin < _CameraSystem._TargetCamera.orthographicSize)
					{
						_CameraSystem._TargetCamera.orthographicSize -= diffSize * Time.deltaTime / 0.3f;
						if(_CameraSystem._TargetCamera.orthographicSize < _CameraSystem._CameraSetting.orthographicSizeMin)
						{
							_CameraSystem._TargetCamera.orthographicSize = _CameraSystem._CameraSetting.orthographicSizeMin;
						}
						
						Vector3 targetPos = (_subStageBtnHolderList[clearSubStoryStageIndex].openedIcon.transform.position + _subStageBtnHolderList[newSubStoryStageIndex].openedIcon.transform.position) / 2f;
						_CameraSystem.MoveCameraWorld(targetPos);
						
						yield return null;
					}
					
					_subStageBtnHolderList[newSubStoryStageIndex].pathSprite.enabled = true;

					int pathSpriteWidth = _subStageBtnHolderList[newSubStoryStageIndex].pathSprite.width;
					_subStageBtnHolderList[newSubStoryStageIndex].pathSprite.width = 17;
					while(_subStageBtnHolderList[newSubStoryStageIndex].pathSprite.width < pathSpriteWidth - 17)
					{
						_subStageBtnHolderList[newSubStoryStageIndex].pathSprite.width += 17;
						if(pathSpriteWidth < _subStageBtnHolderList[newSubStoryStageIndex].pathSprite.width)
						{
							_subStageBtnHolderList[newSubStoryStageIndex].pathSprite.width = pathSpriteWidth;
						}
						yield return new WaitForSeconds(0.1f);
					}
					
					_subStageBtnHolderList[newSubStoryStageIndex].holder.SetActive(true);
					_subStageBtnHolderList[newSubStoryStageIndex].anim.Play("stageapear_scale");
					
					yield return new WaitForSeconds(_subStageBtnHolderList[newSubStoryStageIndex].anim["stageapear_scale"].length);
					
					while(_CameraSystem._TargetCamera.orthographicSize < defaultOrthographicSize)
					{
						_CameraSystem._TargetCamera.orthographicSize += diffSize * Time.deltaTime / 0.3f;
						if(defaultOrthographicSize < _CameraSystem._TargetCamera.orthographicSize)
						{
							_CameraSystem._TargetCamera.orthographicSize = defaultOrthographicSize;
						}
						
						_CameraSystem.MoveCameraWorld(_subStageBtnHolderList[newSubStoryStageIndex].openedIcon.transform.position);
						
						yield return null;
					}

					// After the reveal, the new sub-story is selected and the new-stage popup
					// plays for its ID.
					_selectedSubStageIndex = newSubStoryStageIndex;
					showStageSelecting(_subStageBtnHolderList[_selectedSubStageIndex].holder.transform);
					_UIWorldMapStagePanel.SetActivePanel(true);
					_UIWorldMapStagePanel._UIInvenSlotWarningConfirm.gameObject.SetActive(false);
					yield return _UIWorldMapStagePanel.StartCoroutine(_UIWorldMapStagePanel.PlayNewStageAnim(animInfo.clearStageGrade, newSubStoryID));
				}

				SBehaviourSingleton<InputManager>.Inst.SetBlockInput(false);
			}
			break;
		}
	}

	/// <summary>
	/// Returns the selecting effect to the pool; calling it with nothing held does nothing.
	/// </summary>
	void hideSelecting()
	{
		if(null != _uiSelectingObject)
		{
			_uiSelectingObject.Return();
			_uiSelectingObject = null;
		}
	}

	void showStageSelecting(Transform parent)
	{
		hideSelecting();
		// The effect is parented to the button, so it follows it.
		_uiSelectingObject = SBehaviourSingleton<PoolManager>.Inst.Pop("prefabs/ui/effect/worldmap_stage_selecting", parent);
	}

	void showRuinSelecting(Transform parent)
	{
		hideSelecting();
		_uiSelectingObject = SBehaviourSingleton<PoolManager>.Inst.Pop("prefabs/ui/effect/worldmap_ruin_selecting", parent);
	}

	void showMazeSelecting(Transform parent)
	{
		hideSelecting();
		_uiSelectingObject = SBehaviourSingleton<PoolManager>.Inst.Pop("prefabs/ui/effect/worldmap_maze_selecting", parent);
	}

	void hideOpenEffect()
	{
		if(null != _uiOpenEffectObject)
		{
			_uiOpenEffectObject.Return();
			_uiOpenEffectObject = null;
		}
	}
	
	/// <summary>
	/// Keeps at most one open effect; the previous one is returned first.
	/// </summary>
	void showOpenEffect(Transform parent)
	{
		hideOpenEffect();
		_uiOpenEffectObject = SBehaviourSingleton<PoolManager>.Inst.Pop("prefabs/ui/effect/worldmap_open_effect", parent);
	}

	/// <summary>
	/// Hidden while the stage popup is open. Otherwise it is shown when any of the user's ruin
	/// stages is enterable with grade None.
	/// </summary>
	void updateExploreBtn()
	{
		if(_isShowStagePopupPanel)
		{
			_ExploreBtnNode.SetActive(false);
			return;
		}

		User user = World.Inst.GetUser();

		List<int> curGradeRuinStageIDList = user.GetRuinStageList();
		List<ExploreRuinStageInfo> exploreRuinStageInfoList = user.GetExploreRuinStageInfoList();
		bool isCanExploreRuin = false;

		for(int i=0; i<curGradeRuinStageIDList.Count; ++i)
		{
			if(true == user.CanEnterStage(curGradeRuinStageIDList[i], eStageGrade.None))
			{
				isCanExploreRuin = true;
				break;
			}
		}
		if(false == isCanExploreRuin)
		{
			_ExploreBtnNode.SetActive(false);
			return;
		}

		_ExploreBtnNode.SetActive(true);

		// The New marker lights when at least one explore entry reports complete.
		bool isExploreCompleteAll = false;
		for(int i=0; i<exploreRuinStageInfoList.Count; ++i)
		{
			if(true == user.CheckCompleteExploreRuinStage(exploreRuinStageInfoList[i].ruinStageID))
			{
				isExploreCompleteAll = true;
				break;
			}
		}

		_ExploreBtnNewNode.SetActive(isExploreCompleteAll);
	}

	/// <summary>
	/// Shows the popup for the lowest-numbered special reward the user can currently receive, and
	/// only that one. Any others wait for a later call.
	/// </summary>
	void checkHardStageSpecialReward()
	{
		User user = World.Inst.GetUser();

		_HardStageSpeicalRewardNode.SetActive(false);
		for(int i=0; i<User.MAX_HARD_STORY_SPECIAL_REWARD_COUNT; ++i)
		{
			int specialRewardNum = i + 1;

			if(true == user.CanReceiveClearHardStageSpeicalReward(specialRewardNum))
			{
				_selectedHardStageSpecialRewardNum = specialRewardNum;

				// An open stage popup is closed so the reward popup is not hidden behind it.
				if(_UIWorldMapStagePanel.gameObject.activeSelf)
				{
					_UIWorldMapStagePanel.OnClickCloseBtn();
				}

				_HardStageSpeicalRewardNode.SetActive(true);
				bool isCheckSpecialReward = false;
				// Rewards 1 to 4 read the hard-story config pair, and reward 5 reads the maze
				// pair. The label shows that reward's Lua amount.
				switch(specialRewardNum)
				{
				case 1:
					if(true == user.IsBuyRecordedGoods(Config.ACQUIRE_HARD_STROY_REWARD_GOODS_1)) isCheckSpecialReward = true;
					_HardStageSpecialRewardLuaLabel.text = Config.ACQUIRE_HARD_STROY_REWARD_LUA_1.ToString();
					break;
				case 2:
					if(true == user.IsBuyRecordedGoods(Config.ACQUIRE_HARD_STROY_REWARD_GOODS_2)) isCheckSpecialReward = true;
					_HardStageSpecialRewardLuaLabel.text = Config.ACQUIRE_HARD_STROY_REWARD_LUA_2.ToString();
					break;
				case 3:
					if(true == user.IsBuyRecordedGoods(Config.ACQUIRE_HARD_STROY_REWARD_GOODS_3)) isCheckSpecialReward = true;
					_HardStageSpecialRewardLuaLabel.text = Config.ACQUIRE_HARD_STROY_REWARD_LUA_3.ToString();
					break;
				case 4:
					if(true == user.IsBuyRecordedGoods(Config.ACQUIRE_HARD_STROY_REWARD_GOODS_4)) isCheckSpecialReward = true;
					_HardStageSpecialRewardLuaLabel.text = Config.ACQUIRE_HARD_STROY_REWARD_LUA_4.ToString();
					break;
				case 5:
					if(true == user.IsBuyRecordedGoods(Config.ACQUIRE_MAZE_REWARD_GOODS)) isCheckSpecialReward = true;
					_HardStageSpecialRewardLuaLabel.text = Config.ACQUIRE_MAZE_REWARD_LUA.ToString();
					break;
				}

				_HardStageSpeicalRewardUnitOnImg.gameObject.SetActive(false);
				_HardStageSpeicalRewardUnitOffImg.gameObject.SetActive(false);
				_HardStageSpeicalRewardLuaOnImg.gameObject.SetActive(false);
				_HardStageSpeicalRewardLuaOffImg.gameObject.SetActive(false);

				// If the goods were not bought, the unit choice is lit and Lua dimmed; if they
				// were bought, unit is dimmed and Lua lit.
				if(false == isCheckSpecialReward)
				{
					_HardStageSpeicalRewardUnitOnImg.gameObject.SetActive(true);
					_HardStageSpeicalRewardLuaOffImg.gameObject.SetActive(true);
				}
				else
				{
					_HardStageSpeicalRewardUnitOffImg.gameObject.SetActive(true);
					_HardStageSpeicalRewardLuaOnImg.gameObject.SetActive(true);
				}

				break;
			}
		}
	}

	public void OnClickExplore()
	{
		if(_UIWorldMapExplorePanel.gameObject.activeSelf)
			return;

		_UIWorldMapExplorePanel.Show();
	}

	/// <summary>
	/// Requests the reward with true, then opens the acquire popup when DequeueAcquireNewUnit
	/// returns a positive unit ID.
	/// </summary>
	public void OnClickClearHardStageSpecialRewardUnit()
	{
		User user = World.Inst.GetUser();

		_HardStageSpeicalRewardNode.SetActive(false);
		user.RequestReceiveClearHardStageSpeicalReward(_selectedHardStageSpecialRewardNum, true);

		int acquireNewUnit = user.DequeueAcquireNewUnit();
		if(0 < acquireNewUnit)
		{
			SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIGetUnitPanel>(acquireNewUnit);
		}
	}

	/// <summary>
	/// Plays the effect at the amount label, requests the reward with false, then refreshes the
	/// main panel's user info.
	/// </summary>
	public void OnClickClearHardStageSpecialRewardLua()
	{
		User user = World.Inst.GetUser();

		SBehaviourSingleton<EffectManager>.Inst.PlayUIEffect(_LuaAcquireEffect, _HardStageSpecialRewardLuaLabel.transform.position);
		_HardStageSpeicalRewardNode.SetActive(false);
		user.RequestReceiveClearHardStageSpeicalReward(_selectedHardStageSpecialRewardNum, false);

		SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();
	}

	/// <summary>
	/// Escape closes the stage popup first, then the explore panel. Returning false leaves the
	/// event to the caller.
	/// </summary>
	public override bool ProcessEscapeEvent()
	{
		if(_UIWorldMapStagePanel.gameObject.activeSelf)
		{
			_UIWorldMapStagePanel.OnClickCloseBtn();
			return true;
		}

		if(_UIWorldMapExplorePanel.gameObject.activeSelf)
		{
			_UIWorldMapExplorePanel.OnClickCancel();
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Registered in Open and removed in Close. Only ExploreComplete is handled, by refreshing the
	/// explore button.
	/// </summary>
	public void ProcessUIEventHandler(UIEvent uiEvent)
	{
		switch (uiEvent.cmd)
		{
			case UIEventCmd.ExploreComplete:
				updateExploreBtn();
				break;
		}
	}
}
