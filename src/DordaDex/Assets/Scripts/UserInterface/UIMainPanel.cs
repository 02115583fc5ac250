/*
 * Runs the main screen: a top bar showing gold, Lua, level, experience and stamina, plus a
 * five-tab bar that opens one sub-panel at a time through UIManager.OpenBasePanel.
 * _curMainPanelType records the active tab and drives both the highlighted tab icon and the
 * same-tab check in openMainPanel. The bar is refreshed once per second from Update and also on
 * selected UI events. Open subscribes ProcessUIEventHandler and Close unsubscribes it, so the two
 * calls must stay paired.
 */
using UnityEngine;


public class UIMainPanel : UIBasePanel
{
	public enum MainPanelType
	{
		None,
		Home,
		Card,
		Battle,
		Gear,
		Shop
	}

	public UILabel _GoldLabel;
	public UILabel _LuaLabel;
	public UILabel _StaminalLabel;
	public UILabel _MaxStaminalLabel;
	public UISprite _StaminaGauge;
	public UILabel _StaminaChargeLeftTimeLabel;

	public UILabel _UserLevel;
	public UILabel _ExpLabel;
	public UILabel _MaxExpLabel;
	public UISprite _ExpGauge;

	public GameObject _SelectedHomeIcon;
	public GameObject _SelectedCardIcon;
	public GameObject _SelectedBattleIcon;
	public GameObject _SelectedGearIcon;
	public GameObject _SelectedShopIcon;

	public GameObject _NewCardIcon;
	public GameObject _NewGearIcon;

	public GameObject _TutorialBattleBtnObj;
	public GameObject _TutorialGearBtnObj;
	public GameObject _TutorialCardBtnObj;

	UIBasePanel _curMainPanel;
	/// <summary>
	/// Compared against the requested type in openMainPanel; None matches no tab, so the first
	/// switch after Open always goes through.
	/// </summary>
	MainPanelType _curMainPanelType;

	/// <summary>
	/// Seconds until the next periodic refresh; it starts at 0, so the first Update refreshes right
	/// away.
	/// </summary>
	float _updateLeftTime;


	public override void Open()
	{
		SSingleton<EventManager>.Inst.AddUIEventHandler(ProcessUIEventHandler);
		UpdateUserInfo();

		// Reset to None so the openMainPanel call below is never skipped by its same-tab check
		// when the panel is reopened.
		_curMainPanel = null;
		_curMainPanelType = MainPanelType.None;

		// A reserved world map opens the Battle tab once; clearing the flag makes later opens fall
		// back to Home.
		if (SBehaviourSingleton<GameManager>.Inst.IsReserveWorldMap())
		{
			openMainPanel(MainPanelType.Battle);
			SBehaviourSingleton<GameManager>.Inst.ClearReserveWorldMap();
		}
		else
		{
			openMainPanel(MainPanelType.Home);
		}

		// While the stage-select tutorial applies, it points at the battle button and switches to
		// Battle when it finishes; the early return means the popup notice is not shown in that
		// case.
		if (SBehaviourSingleton<TutorialManager>.Inst.CheckShowTutorial(eTutorialType.StageSelect1))
		{
			SBehaviourSingleton<TutorialManager>.Inst.ShowTutorial(eTutorialType.StageSelect1, _TutorialBattleBtnObj, () =>
			{
				OnClickBattle();	
			});
			return;
		}
			
		SBehaviourSingleton<GameManager>.Inst.ShowPopupNotice();
	}

    public override void Close()
    {
        SSingleton<EventManager>.Inst.RemoveUIEventHandler(ProcessUIEventHandler);
    }

	/// <summary>
	/// Clears all five highlights and then turns on only the one for the current type; None leaves
	/// every highlight off.
	/// </summary>
	void updateSelectedIcon()
	{
		_SelectedHomeIcon.SetActive(false);
		_SelectedCardIcon.SetActive(false);
		_SelectedBattleIcon.SetActive(false);
		_SelectedGearIcon.SetActive(false);
		_SelectedShopIcon.SetActive(false);

		switch (_curMainPanelType)
		{
			case MainPanelType.Home:
				_SelectedHomeIcon.SetActive(true);
				break;
			case MainPanelType.Card:
				_SelectedCardIcon.SetActive(true);
				break;
			case MainPanelType.Battle:
				_SelectedBattleIcon.SetActive(true);
				break;
			case MainPanelType.Gear:
				_SelectedGearIcon.SetActive(true);
				break;
			case MainPanelType.Shop:
				_SelectedShopIcon.SetActive(true);
				break;
		}
	}

	/// <summary>
	/// Tapping the tab that is already active does nothing. Otherwise the new type is recorded
	/// before its panel opens, and then the highlight and the new-item badges are refreshed.
	/// </summary>
	void openMainPanel( MainPanelType mainPanelType)
	{
		if (_curMainPanelType == mainPanelType) 
			return;

		_curMainPanelType = mainPanelType;

		switch (mainPanelType)
		{
			case MainPanelType.Home:
				_curMainPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UIMainHomePanel>();
				break;
			case MainPanelType.Card:
				_curMainPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UIMainCardPanel>();
				break;
			case MainPanelType.Battle:
				_curMainPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UIMainWorldMapPanel>();
				break;
			case MainPanelType.Gear:
				_curMainPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UIMainGearPanel>();
				break;
			case MainPanelType.Shop:
				_curMainPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UIMainShopPanel>();
				break;
		}
		updateSelectedIcon();
		updateNewIcon();
	}

	/// <summary>
	/// Events not listed here are ignored; a cloud load refreshes both the stats and the badges,
	/// because either may have changed.
	/// </summary>
	public void ProcessUIEventHandler(UIEvent uiEvent)
	{
		switch (uiEvent.cmd)
		{
			case UIEventCmd.LoadFileFromCloudOk:
				UpdateUserInfo();
				updateNewIcon();
				break;
			case UIEventCmd.FormationLevelup:
				UpdateUserInfo();
				break;
			case UIEventCmd.AcquireCard:
			case UIEventCmd.AcquireGear:
				updateNewIcon();
				break;
			case UIEventCmd.BuyGoods:
				UpdateUserInfo();
				break;
		}
	}

	/// <summary>
	/// Acts only while Home is active and keeps the type as Home, so the highlight stays put; a
	/// later OnClickHome is then a no-op because the type already matches.
	/// </summary>
	public void ShowFormationPanel()
	{
		if (_curMainPanelType != MainPanelType.Home)
			return;

		_curMainPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UIFormationPanel>();
	}

	public void ShowMainHomePanel()
	{
		if (_curMainPanelType != MainPanelType.Home)
			return;

		_curMainPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UIMainHomePanel>();
	}

	/// <summary>
	/// Unlike openMainPanel, this skips the same-tab check and reopens even if Home is already
	/// active; it also leaves the new-item badges untouched.
	/// </summary>
	public void ShowUnitPropertyPanel(int unitDataId)
	{

		SBehaviourSingleton<UIManager>.Inst.CloseEventPanel();
		_curMainPanelType = MainPanelType.Home;
		_curMainPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UIFormationPanel>(unitDataId);
		updateSelectedIcon();
	}

	public void ShowUnitGearPanel(int unitDataId)
	{
		SBehaviourSingleton<UIManager>.Inst.CloseEventPanel();
		_curMainPanelType = MainPanelType.Gear;
		_curMainPanel = SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UIMainGearPanel>(unitDataId);
		updateSelectedIcon();
	}

	/// <summary>
	/// Runs the gear panel's option action on the freshly opened panel before storing it as the
	/// current one.
	/// </summary>
	public void ShowGearOptionPanel()
	{
		SBehaviourSingleton<UIManager>.Inst.CloseEventPanel();
		_curMainPanelType = MainPanelType.Gear;
		UIMainGearPanel mainGearPanel=  SBehaviourSingleton<UIManager>.Inst.OpenBasePanel<UIMainGearPanel>();
		mainGearPanel.OnClickGearOption();
		_curMainPanel = mainGearPanel;
		updateSelectedIcon();
	}


	#region Button

	public void OnClickHome()
	{
		Log.Debug(LogModule.UIMain, "UIMainPanel::OnClickHome");
		openMainPanel(MainPanelType.Home);
	}

	public void OnClickCard()
	{
		Log.Debug(LogModule.UIMain, "UIMainPanel::OnClickCard");
		openMainPanel(MainPanelType.Card);
	}

	public void OnClickBattle()
	{
		Log.Debug(LogModule.UIMain, "UIMainPanel::OnClickBattle");
		openMainPanel(MainPanelType.Battle);
	}

	public void OnClickGear()
	{
		Log.Debug(LogModule.UIMain, "UIMainPanel::OnClickGear");
		openMainPanel(MainPanelType.Gear);
	}

	public void OnClickShop()
	{
		Log.Debug(LogModule.UIMain, "UIMainPanel::OnClickShop");
		openMainPanel(MainPanelType.Shop);
	}

	#endregion
	/// <summary>
	/// The timer is reset to 1.0 instead of adding to the remainder, so each frame's overshoot is
	/// dropped and the interval is slightly over a second.
	/// </summary>
	void Update()
	{
		_updateLeftTime -= Time.deltaTime;
		if (_updateLeftTime < 0)
		{
			_updateLeftTime = 1.0f;
			UpdateUserInfo();
		}
	}

	public void UpdateUserInfo()
	{
		User user = World.Inst.GetUser();

		_GoldLabel.text = user.Gold.ToString();
		_LuaLabel.text = user.Lua.ToString();


		_UserLevel.text = user.Level.ToString();
		_ExpLabel.text = user.Exp.ToString();
		_MaxExpLabel.text = user.GetNeedExp(user.Level).ToString();
		// The float casts prevent integer division; for example, Exp 30 of a needed 120 gives 0.25
		// rather than 0.
		_ExpGauge.fillAmount = (float)user.Exp / (float)user.GetNeedExp(user.Level);

		_StaminalLabel.text = user.Stamina.ToString();

		// A negative value hides the countdown; otherwise it is shown as mm:ss, so 125 seconds
		// becomes "02:05".
		int leftSec = user.GetStaminaChargeLeftSec();
		if (leftSec < 0)
		{
			_StaminaChargeLeftTimeLabel.enabled = false;
		}
		else
		{
			_StaminaChargeLeftTimeLabel.enabled = true;
			_StaminaChargeLeftTimeLabel.text = string.Format("{0:D2}:{1:D2}", leftSec / 60, leftSec % 60);
		}
		
		

		_MaxStaminalLabel.text = user.MaxStamina.ToString();
		// The float casts give a fractional fill; for example, 15 of 60 stamina gives 0.25.
		_StaminaGauge.fillAmount = (float)user.Stamina / (float)user.MaxStamina;
	}

	/// <summary>
	/// The badges only mirror the user's flags; nothing here clears them.
	/// </summary>
	void updateNewIcon()
	{
		User user = World.Inst.GetUser();
		_NewCardIcon.SetActive(user.IsAcquireNewCard());
		_NewGearIcon.SetActive(user.IsAcquireNewGear());
	}
}
