/*
 * Runs the home screen: it shows up to four formation units as animated models, badges for new
 * units, achievements and card book entries, and a game tip that changes every three seconds. Open
 * registers ProcessUIEventHandler with the event manager and Close removes it; while it is
 * registered, UI events refresh the badges and, after a cloud load, the models. resetUnitPrefab
 * rebuilds the models on Open, on OnEnable and after a cloud load. The click and hold handlers
 * find a model by comparing the sender with the UIAction stored for it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMainHomePanel : UIBasePanel 
{
	public GameObject _NewUnitIconNode;
	public GameObject _HasNewAchievementNode;
	public GameObject _HasNewCardBookNode;
	
	/// <summary>
	/// Entry i holds the model spawned under _unitNodeList[i] for formation position i; both arrays
	/// have four entries.
	/// </summary>
	public UnitPrefabInfo[] _unitPrefabInfoList = new UnitPrefabInfo[4];
	public Transform[] _unitNodeList = new Transform[4];

	public GameObject _TipNode;
	public UILabel _TipTextLabel;

	public GameObject _GoolePlayIcon;
	public GameObject _GameCenterIcon;
	
	/// <summary>
	/// Seconds left before the next tip change, counted down in Update.
	/// </summary>
	float _leftTipChangeTime = 0.0f;
	
	public struct UnitPrefabInfo
	{
		public GameObject unitPrefab;
		public UIAction unitUIAction;
		public Spine.Unity.SkeletonAnimation skeletonAnim;
		
		public DTUnit dtUnit;
	}
	
	
	public override void Open()
	{
		SSingleton<EventManager>.Inst.AddUIEventHandler(ProcessUIEventHandler);
		
		// 전투력 갱신 체크
		World.Inst.GetUser().CheckAndReqLeaderBoardPower();
		
		// Google Play 표시
		_GoolePlayIcon.SetActive(true);
		// Game Center 표시 (필요할 경우 호출해서 켜세요, 자동으로 OFF됩니다.
		_GameCenterIcon.SetActive(false);
		
		resetUnitPrefab();
		updateNewIcon();
		
		updateTip();
		_leftTipChangeTime = 3.0f;	
	}	
	
	void Update()
	{
		// Unscaled time keeps the tips rotating even when the game's time scale is changed or set
		// to zero.
		_leftTipChangeTime -= Time.unscaledDeltaTime;
		if( _leftTipChangeTime < 0 )
		{
			updateTip();
			_leftTipChangeTime = 3.0f;
		}
	}
	
	/// <summary>
	/// Destroys the models from the last build, then spawns one model for each formation position
	/// that has a unit; empty positions stay empty.
	/// </summary>
	private void resetUnitPrefab()
	{
		User user = World.Inst.GetUser();
		Formation formation = user.GetFormation();
		
		for( int i = 0 ; i < _unitPrefabInfoList.Length ; ++i )
		{
			if( null != _unitPrefabInfoList[i].unitPrefab )
			{
				Destroy(_unitPrefabInfoList[i].unitPrefab);
				_unitPrefabInfoList[i].unitPrefab = null;
				_unitPrefabInfoList[i].unitUIAction = null;
				_unitPrefabInfoList[i].dtUnit = null;
			}
		}
		
		for( int i = 0 ; i < _unitNodeList.Length ; ++i )
		{
			Unit unit = formation.GetFormationUnit(i);
			if( null == unit )
			{
				continue;	
			}
			
			GameObject unitPrefab = Resources.Load<GameObject>("character/"+unit.GetDTUnit().Prefab);
			_unitPrefabInfoList[i].unitPrefab = GameObjectHelper.AddChild(_unitNodeList[i],unitPrefab);
			
			// Renderer Value 조정
			Renderer[] unitRenders = _unitPrefabInfoList[i].unitPrefab.GetComponentsInChildren<Renderer>();
			// Positions 0 and 1 draw at sorting order 20 and are moved to z -1, while positions 2
			// and 3 stay at order 10.
			int renderValue = 10;
			if( i < 2 )
			{
				renderValue = 20;
				_unitPrefabInfoList[i].unitPrefab.transform.localPosition = new Vector3(0.0f,0.0f,-1.0f);
			}
		
			ContainerHelper.EachList(unitRenders, (Renderer render)=> { render.sortingOrder = renderValue; } );

			// Even positions are turned 180 degrees about the y axis, mirroring them against the
			// odd positions.
			if( i % 2 == 0 )
			{
				_unitPrefabInfoList[i].unitPrefab.transform.localRotation = Quaternion.Euler(0.0f,180.0f,0.0f);
			}
			 
			
			// Both the animation and the click target are looked up on the model's child named
			// root.
			_unitPrefabInfoList[i].skeletonAnim = _unitPrefabInfoList[i].unitPrefab.transform.FindChild("root").GetComponent<Spine.Unity.SkeletonAnimation>();
			
			_unitPrefabInfoList[i].unitUIAction = _unitPrefabInfoList[i].unitPrefab.transform.FindChild("root").GetComponent<UIAction>();
			
			// A model without a UIAction is still shown but cannot be matched by OnClickUnit or
			// OnHoldUnit.
			if( null != _unitPrefabInfoList[i].unitUIAction )
			{
				_unitPrefabInfoList[i].unitUIAction.SetParentBase(this);
			}
			
			_unitPrefabInfoList[i].dtUnit = unit.GetDTUnit();
		}	
	}
	
	void OnEnable()
	{
		resetUnitPrefab();
	}
	
	public override void Close()
	{
		SSingleton<EventManager>.Inst.RemoveUIEventHandler(ProcessUIEventHandler);
	}
	
	
	/// <summary>
	/// Clears the new-unit flag and its badge before switching to the formation panel.
	/// </summary>
	public void OnClickFormation()
	{
		Log.Debug(LogModule.UIMain,"UIMainHomePanel::OnClickFormation");
		User user = World.Inst.GetUser();
		user.ResetAcquireNewUnit();
		updateNewIcon();
		SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.ShowFormationPanel();
	}
	
	public void OnClickAchievement()
	{
		Log.Debug(LogModule.UIMain,"UIMainHomePanel::OnClickAchievement");	
		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UIAchievementPanel>();
	}
	
	public void OnClickCardBook()
	{
		Log.Debug(LogModule.UIMain,"UIMainHomePanel::OnClickCardBook");	
		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UICardBookPanel>();
	}
	
	public void OnClickGoogleMenu()
	{
		Log.Debug(LogModule.UIMain,"UIMainHomePanel::OnClickGoogleMenu");	
		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UIGoogleMenuPanel>();
	}
	
	public void OnClickGameOption()
	{
		Log.Debug(LogModule.UIMain,"UIMainHomePanel::OnClickGameOption");	
		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UIGameOptionPanel>();
	}
	
	private void updateNewIcon()
	{
		User user = World.Inst.GetUser();
		
		Achievement achievement = user.GetAchievement();
		CardBook cardBook = user.GetCardBook();
		
		_NewUnitIconNode.SetActive(user.IsAcquireNewUnit());
		_HasNewAchievementNode.SetActive(achievement.IsHasNewAchievement());
		_HasNewCardBookNode.SetActive(cardBook.IsHasNewCardBook());
	}
	
	/// <summary>
	/// A cloud load may change the formation, so it rebuilds the models; acquire and achievement
	/// events only refresh the badges.
	/// </summary>
	public void ProcessUIEventHandler(UIEvent uiEvent)
	{
		switch( uiEvent.cmd )
		{
		case UIEventCmd.LoadFileFromCloudOk:
			resetUnitPrefab();
			updateNewIcon();
			break;
		case UIEventCmd.AcquireUnit:
		case UIEventCmd.AcquireCard:
		case UIEventCmd.ChangeAchievement:
		case UIEventCmd.CompleteAchievement:
		case UIEventCmd.CompleteCardBook:
			updateNewIcon();
			break;
		default:
			break;			
		}
	}
	
	// Unit Prefab 클릭
	public void OnClickUnit(UIAction uiAction)
	{
		if( null == uiAction )
		{
			return;	
		}
		
		for( int i = 0 ; i < _unitPrefabInfoList.Length ; ++i )
		{
			if( uiAction == _unitPrefabInfoList[i].unitUIAction )
			{
				// Plays the react animation once, without looping, on track 1 of the clicked
				// model.
				_unitPrefabInfoList[i].skeletonAnim.state.SetAnimation(1,"react",false);
				break;	
			}
		}	
	}
	
	public void OnHoldUnit(UIAction uiAction)
	{
		if( null == uiAction )
		{
			return;	
		}
		
		for( int i = 0 ; i < _unitPrefabInfoList.Length ; ++i )
		{
			if( uiAction == _unitPrefabInfoList[i].unitUIAction )
			{
				//// Unit InfoPanel
				SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIUnitInfoPopUpPanel>( _unitPrefabInfoList[i].dtUnit.ID );
				break;	
			}
		}			
	}
	
	
	/// <summary>
	/// Shows a random tip from the tip table, or hides the tip node when the game option turns tips
	/// off.
	/// </summary>
	public void updateTip()
	{
		GameOption.OptionData optionData = GameOption.Inst.GetOptionData();
		
		if( optionData.gameTipDisplayOn == false )
		{
			_TipNode.SetActive(false);
			return;	
		}
		
		_TipNode.SetActive(true);
		Dictionary<int,DTTip> tipList = DataManager.GetDTTipList();

		int range = tipList.Count;
		// The int overload of Range excludes its max, giving a position from 0 to Count-1; the
		// loop then walks the dictionary to that position, so with 5 tips and randomIndex 2 the
		// third tip in enumeration order is shown. With no tips the label keeps its old text.
		int randomIndex = UnityEngine.Random.Range(0,range);
		
		int index = -1;
		
		foreach(KeyValuePair<int,DTTip> valuePair in tipList)
		{
			++index;
			
			if( index != randomIndex )
				continue;
			_TipTextLabel.text = valuePair.Value.Text;
			break;
		}
	}

	public void OnHoldTip()
	{
		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UIAllTipPanel>();
	}
}
