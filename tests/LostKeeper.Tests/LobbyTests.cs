/*
 * Runs the lobby and its sub-panels through their handlers: the top bar and tabs, the hero and
 * card detail popups, and the formation slots and level-ups. It also covers hero level-up with
 * statues, property points and their reset, and the Back key. Most tests start from
 * Game.ToLobbySkippingTutorial, while the Back key test first goes through the prolog unskipped.
 * Gold and exp are added with RequestClearReward, so each cost is checked as an exact difference.
 */
using System.IO;
using UnityEngine;
using Xunit;

// the lobby, hero and card details, the formation, hero level-up and property, the Back key
public class LobbyTests
{
	// the confirm popup's text, or null when none shows
	static string confirmText()
	{
		// Find returns null when no confirm is open, so null here means no popup showed.
		UIConfirm confirm = Game.Find<UIConfirm>();
		return confirm == null ? null : confirm._DescLabel.text;
	}

	static UIFormationPanel openFormation()
	{
		// The formation panel replaces the home panel, which a later test checks by finding no
		// UIMainHomePanel.
		Game.Find<UIMainHomePanel>().OnClickFormation();
		Game.Run(0.2f);
		return Game.Find<UIFormationPanel>();
	}

	[Fact]
	public void LobbyShowsTheTopBar_TheFormationHeroes_Tips_Badges_AndTheTabs()
	{
		// A fresh save shows 0 gold, 5000 Lua, level 1 needing 160 exp and 24 stamina, with the
		// charge timer hidden.
		UIMainPanel lobby = Game.ToLobbySkippingTutorial();
		User user = Game.User;
		Game.Run(1.5f);
		Assert.Equal("0", lobby._GoldLabel.text);
		Assert.Equal("5000", lobby._LuaLabel.text);
		Assert.Equal("1", lobby._UserLevel.text);
		Assert.Equal("160", lobby._MaxExpLabel.text);
		Assert.Equal("24", lobby._MaxStaminalLabel.text);
		Assert.False(lobby._StaminaChargeLeftTimeLabel.enabled);
		Assert.True(IGAWorksManager.IsIGAWorksStart);

		UIMainHomePanel home = Game.Find<UIMainHomePanel>();
		// Formation positions 1 and 2 hold units 3 and 1.
		Assert.Equal(3, home._unitPrefabInfoList[1].dtUnit.ID);
		Assert.Equal(1, home._unitPrefabInfoList[2].dtUnit.ID);
		Assert.True(home._NewUnitIconNode.activeSelf);
		Assert.True(home._HasNewAchievementNode.activeSelf);
		home.OnClickUnit(home._unitPrefabInfoList[1].unitUIAction);
		Game.Run(0.1f);
		// Blanking the tip and waiting 3.1 seconds checks that the home panel puts up a tip on its
		// own.
		home._TipTextLabel.text = "";
		Game.Run(3.1f);
		Assert.NotEqual("", home._TipTextLabel.text);

		// With stamina at 10 of 24, the timer label shows and reads 05:00.
		user.Stamina = 10;
		Game.Run(1.1f);
		Assert.Equal("10", lobby._StaminalLabel.text);
		Assert.True(lobby._StaminaChargeLeftTimeLabel.enabled);
		Assert.Equal("05:00", lobby._StaminaChargeLeftTimeLabel.text);

		// Each tab click is followed by half a second so the panel can open before Find. The lobby
		// also marks the selected tab's icon.
		lobby.OnClickCard();
		Game.Run(0.5f);
		Assert.NotNull(Game.Find<UIMainCardPanel>());
		Assert.True(lobby._SelectedCardIcon.activeSelf);
		lobby.OnClickBattle();
		Game.Run(0.5f);
		Assert.NotNull(Game.Find<UIMainWorldMapPanel>());
		lobby.OnClickGear();
		Game.Run(0.5f);
		Assert.NotNull(Game.Find<UIMainGearPanel>());
		lobby.OnClickShop();
		Game.Run(0.5f);
		Assert.NotNull(Game.Find<UIMainShopPanel>());
		lobby.OnClickHome();
		Game.Run(0.5f);
		Assert.NotNull(Game.Find<UIMainHomePanel>());
		Assert.True(lobby._SelectedHomeIcon.activeSelf);
		Assert.False(lobby._SelectedShopIcon.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	/// <summary>
	/// Holding hero 3 shows its info, and Equip from there opens the gear tab. Holding hero 1 and
	/// picking Property opens the formation panel on the property tab. Holding the centre card
	/// shows its info with an awaken button and an expanded view.
	/// </summary>
	[Fact]
	public void HoldingAHeroOrACard_ShowsItsDetails_WithEquipPropertyAndExpand()
	{
		UIMainPanel lobby = Game.ToLobbySkippingTutorial();
		UIMainHomePanel home = Game.Find<UIMainHomePanel>();
		home.OnHoldUnit(home._unitPrefabInfoList[1].unitUIAction);
		Game.Run(0.2f);
		UIUnitInfoPopUpPanel info = Game.Find<UIUnitInfoPopUpPanel>();
		Assert.Equal(DataManager.GetDTUnit(3).UnitName, info._UnitCardNameLabel.text);
		Assert.Equal("LV.1", info._UnitCardLevelLabel.text);
		Assert.True(info._UnitEquipBtnNode.activeSelf);
		info.OnClickExpand();
		Assert.True(info._ExpandHolder.activeSelf);
		Assert.False(info._NormalHolder.activeSelf);
		Assert.Equal(DataManager.GetDTUnit(3).UnitName, info._ExpandUnitCardNameLabel.text);
		info.OnClickEquip();
		Game.Run(0.2f);
		Assert.Null(Game.Find<UIUnitInfoPopUpPanel>());
		Assert.NotNull(Game.Find<UIMainGearPanel>());
		Assert.True(lobby._SelectedGearIcon.activeSelf);

		lobby.OnClickHome();
		Game.Run(0.2f);
		home = Game.Find<UIMainHomePanel>();
		home.OnHoldUnit(home._unitPrefabInfoList[2].unitUIAction);
		Game.Run(0.2f);
		Game.Find<UIUnitInfoPopUpPanel>().OnClickProperty();
		Game.Run(0.2f);
		UIFormationPanel formation = Game.Find<UIFormationPanel>();
		Assert.NotNull(formation);
		Assert.True(formation._UIUnitUpgradePopUp._UIUnitPropertyTab.gameObject.activeSelf);
		// The property tab's label shows unit 1's property group name, not its unit name.
		Assert.Equal(DataManager.GetDTUnit(1).PropertyGroupName, formation._UIUnitUpgradePopUp._UIUnitPropertyTab._UnitNameLabel.text);

		lobby.OnClickCard();
		Game.Run(0.2f);
		UIMainCardPanel cards = Game.Find<UIMainCardPanel>();
		UIAction card = cards._CardImageNode.transform.FindChild("BigHeroCard_3").FindChild("HeroFrame").GetComponent<UIAction>();
		cards.OnHoldCard(card);
		Game.Run(0.2f);
		UICardInfoPopUpPanel cardInfo = Game.Find<UICardInfoPopUpPanel>();
		Assert.NotEqual("", cardInfo._CardNameLabel.text);
		Assert.True(cardInfo._AwakeBtn.activeSelf);
		cardInfo.OnClickExpand();
		Assert.True(cardInfo._ExpandHolder.activeSelf);
		Assert.Equal(cardInfo._CardNameLabel.text, cardInfo._ExpandCardNameLabel.text);
		cardInfo.OnClickCloseBtn();
		Game.Run(0.2f);
		Assert.Null(Game.Find<UICardInfoPopUpPanel>());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	/// <summary>
	/// Runs the formation panel on the default save plus hero 2. Hero 2 is placed in a slot, moved,
	/// and removed, and a hero away exploring is refused. The front and back level-ups are then
	/// tried against gold and account level, followed by the help pages and the return to the home
	/// panel.
	/// </summary>
	[Fact]
	public void Formation_RegistersAHero_RefusesOneAway_LevelsFrontAndBackForGold_AndShowsHelp()
	{
		Game.ToLobbySkippingTutorial();
		User user = Game.User;
		user.RequestAcquireUnit(2, true);
		UIFormationPanel panel = openFormation();
		Assert.Null(Game.Find<UIMainHomePanel>());
		Formation formation = user.GetFormation();

		// hero 2 comes to the centre of the card wheel, then is dragged down and let go over the front left slot
		panel._CardScrollBar.value = 0.5f;
		// The value 0.5 centres hero 2, and OnCardScrollChanged is the handler that applies the
		// new value.
		panel.OnCardScrollChanged();
		UIAction centre = panel._CardNode.transform.FindChild("BigHeroCard_3").FindChild("HeroFrame").GetComponent<UIAction>();
		// A 300-pixel downward drag from the centre shows the cursor because hero 2 is not yet
		// placed.
		panel.OnDragCallBack(new UIActionDragInfo { uiAction = centre, dragStartPos = new Vector3(360, 600, 0), dragPos = new Vector3(360, 300, 0) });
		Assert.True(panel._DragCursor.activeSelf);
		panel.OnDragCompleteCallBack(Game.Over(centre, panel._FrontLeftFormationUnitNode.transform));
		panel.UpdateContents();
		Assert.False(panel._DragCursor.activeSelf);
		// Formation index 0 is the front left slot; the back right slot is index 3.
		Assert.Equal(2, formation.GetFormationUnit(0).GetDataID());
		Assert.True(panel._FrontLeftFormationUnitNode.transform.FindChild("SmallHeroCard").GetComponent<UISprite>().enabled);
		Assert.True(panel._CardNode.transform.FindChild("BigHeroCard_3").FindChild("HeroCondition").FindChild("txt_batched").gameObject.activeSelf);

		// from there it is dragged over the back right slot, then off its slot to nowhere, which leaves it
		UIAction slot = panel._FrontLeftFormationUnitNode.GetComponent<UIAction>();
		// A slot dragged over another slot moves its hero there and empties the first.
		panel.OnDragUnitCallBack(Game.Over(slot, panel._BackRightFormationUnitNode.transform));
		panel.OnDragUnitCompleteCallBack(Game.Over(slot, panel._BackRightFormationUnitNode.transform));
		Assert.Null(formation.GetFormationUnit(0));
		Assert.Equal(2, formation.GetFormationUnit(3).GetDataID());
		slot = panel._BackRightFormationUnitNode.GetComponent<UIAction>();
		// The drag and its completion carry the same points, 600 above the start, and the test
		// expects slot 3 to empty and hide its small card.
		panel.OnDragUnitCallBack(new UIActionDragInfo { uiAction = slot, dragStartPos = new Vector3(100, 300, 0), dragPos = new Vector3(100, 900, 0) });
		panel.OnDragUnitCompleteCallBack(new UIActionDragInfo { uiAction = slot, dragStartPos = new Vector3(100, 300, 0), dragPos = new Vector3(100, 900, 0) });
		Assert.Null(formation.GetFormationUnit(3));
		Assert.False(panel._BackRightFormationUnitNode.transform.FindChild("SmallHeroCard").GetComponent<UISprite>().enabled);

		// a hero away on a ruin expedition cannot be picked up for a slot
		user.GetExploreRuinStageInfoList().Add(new ExploreRuinStageInfo { ruinStageID = 1, unitDataID = 2, startTimeTick = System.DateTime.Now.Ticks });
		// Adding an explore entry for unit 2 marks it away. After UpdateContents its card shows
		// txt_Exploration, and a drag neither shows the cursor nor fills slot 0.
		panel.UpdateContents();
		Assert.True(panel._CardNode.transform.FindChild("BigHeroCard_3").FindChild("HeroCondition").FindChild("txt_Exploration").gameObject.activeSelf);
		panel.OnDragCallBack(new UIActionDragInfo { uiAction = centre, dragStartPos = new Vector3(360, 600, 0), dragPos = new Vector3(360, 300, 0) });
		Assert.False(panel._DragCursor.activeSelf);
		panel.OnDragCompleteCallBack(Game.Over(centre, panel._FrontLeftFormationUnitNode.transform));
		Assert.Null(formation.GetFormationUnit(0));

		// front/back level-up: gold first, then the account level caps it
		panel.OnClickFormationFrontLevelup();
		// Front level-up at 0 gold gives txt_lackfund. With 1000 gold, back level-up at user level
		// 1 gives txt_lackAccountLevel. After 160 exp brings level 2, it costs 100, leaving 900,
		// and the next level shows 400.
		Assert.Equal(DataManager.GetGameText("txt_lackfund"), confirmText());
		Game.Find<UIConfirm>().OnClickConfirm();
		user.RequestClearReward(1, new RewardInfo { gold = 1000 });
		panel.OnClickFormationBackLevelup();
		Assert.Equal(DataManager.GetGameText("txt_lackAccountLevel"), confirmText());
		Game.Find<UIConfirm>().OnClickConfirm();
		user.RequestClearReward(1, new RewardInfo { exp = 160 });
		Assert.Equal(2, user.Level);
		panel.OnClickFormationBackLevelup();
		Game.Run(1.1f);
		Assert.Equal(2, formation.GetBackLevel());
		Assert.Equal(900, user.Gold);
		Assert.Equal("LV.2", panel._FormationBackLevelLabel.text);
		Assert.Equal("400", panel._FormationBackLevelupGoldLabel.text);
		Assert.Equal("900", Game.Lobby._GoldLabel.text);
		Assert.Null(confirmText());

		// the help panel pages
		panel.OnClickTip();
		// Next shows page 2 and hides page 1's tip; Prev returns to page 1.
		Game.Run(0.2f);
		UIHelpHeroPanel help = Game.Find<UIHelpHeroPanel>();
		Assert.Equal("1", help._CurPageLabel.text);
		help.OnClickTipNext();
		Assert.Equal("2", help._CurPageLabel.text);
		Assert.True(help._TipList[1].activeSelf);
		Assert.False(help._TipList[0].activeSelf);
		help.OnClickTipPrev();
		Assert.Equal("1", help._CurPageLabel.text);

		// Leaving the formation clears the home panel's new-unit badge, which was shown at start.
		panel.OnClickBack();
		Game.Run(0.2f);
		Assert.False(Game.Find<UIMainHomePanel>()._NewUnitIconNode.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	/// <summary>
	/// Ten statues of item 101 are used on the first unit. A tap costs one and lifts the unit from
	/// level 1 to 2. A one-second hold uses 2 to 8 more and stops on release. At max level a tap
	/// gives txt_maxexp and costs nothing.
	/// </summary>
	[Fact]
	public void HeroLevelUp_UsesStatuesByTapAndHold_AndRefusesAtMaxLevel()
	{
		Game.ToLobbySkippingTutorial();
		User user = Game.User;
		user.RequestAcquireItem(101, 10);
		UIFormationPanel panel = openFormation();
		panel.OnClickUnitUpgrade();
		Game.Run(0.2f);
		UIUnitLevelUpTab tab = panel._UIUnitUpgradePopUp._UIUnitLevelUpTab;
		Assert.True(tab.gameObject.activeSelf);
		Unit unit = user.GetUnitList()[0];
		Assert.Equal(DataManager.GetDTUnit(unit.GetDataID()).UnitName, tab._UnitNameLabel.text);
		Transform small = tab._StatueNode.FindChild("Slot1").FindChild("SmallCard");
		Assert.Equal("10", small.FindChild("PieceCnt_txt").GetComponent<UILabel>().text);
		UIAction statue = small.GetComponent<UIAction>();

		tab.OnClickStatue(statue);
		Game.Run(0.5f);
		Assert.Equal(9, user.GetItemCount(101));
		Assert.Equal(2, unit.GetLevel());
		Assert.Equal("LV.2", tab._UnitLevelLabel.text);
		Assert.Equal("0", tab._UnitGaugeCurExpLabel.text);

		tab.OnHoldStatue(statue);
		Game.Run(1.0f);
		// Half a second after release the count must not change, so consumption stops exactly on
		// the hold-out.
		tab.OnHoldOutStatue(statue);
		int left = user.GetItemCount(101);
		Assert.InRange(left, 1, 7);
		Game.Run(0.5f);
		Assert.Equal(left, user.GetItemCount(101));
		Assert.True(unit.GetLevel() > 1);
		Assert.Equal("LV." + unit.GetLevel(), tab._UnitLevelLabel.text);

		// A million exp brings the unit to its top level, where GetUnitLevelUpNeedExp returns 0.
		unit.RequestAcquireExp(1000000);
		Assert.Equal(0, Unit.GetUnitLevelUpNeedExp(unit.GetLevel()));
		tab.OnClickStatue(statue);
		Assert.Equal(DataManager.GetGameText("txt_maxexp"), confirmText());
		Assert.Equal(left, user.GetItemCount(101));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	/// <summary>
	/// A level-1 unit has one property point. Locked node 2_1 takes nothing, 1_1 takes the point,
	/// and another tap with 0 points changes nothing. The 100-gold reset is refused at 0 gold; with
	/// 150 it leaves 50 and gives the point back.
	/// </summary>
	[Fact]
	public void HeroProperty_ConsumesPoints_AndResetsForGold()
	{
		Game.ToLobbySkippingTutorial();
		User user = Game.User;
		UIFormationPanel panel = openFormation();
		panel.OnClickUnitUpgrade();
		panel._UIUnitUpgradePopUp.OnClickPropertyTab();
		Game.Run(0.2f);
		UIUnitPropertyTab tab = panel._UIUnitUpgradePopUp._UIUnitPropertyTab;
		Unit unit = user.GetUnitList()[0];
		Assert.Equal("1", tab._UnitPropertyLeftPointLabel.text);
		UIUnitPropertyItem first = tab._Grid.transform.FindChild("1_1").GetComponent<UIUnitPropertyItem>();
		UIUnitPropertyItem locked = tab._Grid.transform.FindChild("2_1").GetComponent<UIUnitPropertyItem>();
		Assert.True(first._PropLabelNode.activeSelf);
		Assert.False(locked._PropLabelNode.activeSelf);

		tab.OnClickConsumeProperty(locked._UIAction);
		Assert.Equal(1, unit.GetLeftPropertyPoint());
		tab.OnClickConsumeProperty(first._UIAction);
		Assert.Equal(0, unit.GetLeftPropertyPoint());
		Assert.Equal("LV.1", first._PropLevelLabel.text);
		Assert.Equal("0", tab._UnitPropertyLeftPointLabel.text);
		Assert.Equal("100", tab._UnitResetPropertyCostLabel.text);
		tab.OnClickConsumeProperty(first._UIAction);
		// The level stays 1 after the tap with no points left.
		Assert.Equal(1, unit.GetUnitPropertyLevel(1, 0));

		tab.OnClickResetProperty();
		Assert.Equal(DataManager.GetGameText("txt_lackfund"), confirmText());
		Assert.Equal(1, unit.GetUnitPropertyLevel(1, 0));
		Game.Find<UIConfirm>().OnClickConfirm();
		user.RequestClearReward(1, new RewardInfo { gold = 150 });
		tab.OnClickResetProperty();
		Assert.Equal(50, user.Gold);
		Assert.Equal("50", Game.Lobby._GoldLabel.text);
		Assert.Equal("1", tab._UnitPropertyLeftPointLabel.text);
		Assert.Equal("LV.0", first._PropLevelLabel.text);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	/// <summary>
	/// Back in the unskipped tutorial lobby opens nothing. In the skipped lobby it closes the
	/// option panel, the upgrade popup and the formation panel in turn, then asks to quit. A second
	/// Back closes that question without quitting, and OK after a third Back saves data2.bytes and
	/// requests the quit.
	/// </summary>
	[Fact]
	public void BackKey_ClosesTheTopPopup_AndInTheLobbyAsksToQuit_SavingOnQuit()
	{
		Game.NewDevice();
		Game.ToLobby();
		// Game.ToLobby goes through the prolog, so the tutorial is at StepStart and IGAWorks has
		// not started.
		Assert.Equal(eTutorialStep.StepStart, Game.User.GetTutorialStep());
		Assert.False(IGAWorksManager.IsIGAWorksStart);
		Game.PressBack();
		Assert.Null(confirmText());

		// ToLobbySkippingTutorial starts a new device, so the prolog save above is left behind.
		Game.ToLobbySkippingTutorial();
		Game.Find<UIMainHomePanel>().OnClickGameOption();
		Game.Run(0.2f);
		Assert.NotNull(Game.Find<UIGameOptionPanel>());
		Game.PressBack();
		Game.Run(0.2f);
		Assert.Null(Game.Find<UIGameOptionPanel>());
		Assert.Null(confirmText());

		UIFormationPanel formation = openFormation();
		formation.OnClickUnitUpgrade();
		Game.PressBack();
		Game.Run(0.2f);
		Assert.False(formation._UIUnitUpgradePopUp.gameObject.activeSelf);
		Game.PressBack();
		Game.Run(0.2f);
		Assert.Null(Game.Find<UIFormationPanel>());
		Assert.NotNull(Game.Find<UIMainHomePanel>());

		Game.PressBack();
		Assert.Equal(DataManager.GetGameText("txt_lobbyquit"), confirmText());
		Game.PressBack();
		Assert.Null(confirmText());
		Assert.False(Engine.QuitRequested);

		Game.PressBack();
		Game.Find<UIConfirm>().OnClickOk();
		// One frame after OK lets the quit and save run before the checks.
		Engine.Frame();
		Assert.True(Engine.QuitRequested);
		Assert.True(File.Exists(Path.Combine(Game.SaveFolder, "data2.bytes")));
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
