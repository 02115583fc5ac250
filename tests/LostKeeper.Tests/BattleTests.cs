/*
 * Drives the battle screens through xUnit facts, tapping the handlers the way a player would. Each
 * test first reaches the lobby with ToLobbySkippingTutorial, sets progress and resources directly
 * on Game.User, then opens the world map and enters a story, ruin or maze dungeon. The helpers
 * form one path: OpenMap, then EnterStory or EnterRuin pick a stage and enter, and ToBattle waits
 * for the explore node. Play then loops over quarter-second Game.Run ticks, handling a treasure
 * box, a test's own onTap hook, a group start, the skill cards or a NextMove step. Every test ends
 * by asserting Engine.ExceptionCount is zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// the battle half of the world map and the battle menu: a user past the tutorial (the prolog's hidden
// skip), progress set through User's own Request* methods, then the world map's and the battle panel's handlers
public class BattleTests
{
	// the normal stories cleared up to the stage, as the clears would record them
	static void ClearStories(int lastStageId)
	{
		// starts one past ClearLastStageID, so stages already cleared are skipped, and a
		// lastStageId at or below it clears nothing. Each dungeon is cleared in list order at
		// normal grade, and any refused clear fails the test.
		for (int stage = Game.User.ClearLastStageID + 1; stage <= lastStageId; ++stage)
			foreach (int dungeon in DataManager.GetDTStage(stage).DungeonIDList)
				Assert.True(Game.User.RequestClearStageDungeon(stage, dungeon, eStageGrade.Normal));
	}

	static UIMainWorldMapPanel OpenMap()
	{
		// the map appears only after one second of game time is run, so the Find has something to
		// return.
		Game.Lobby.OnClickBattle();
		Game.Run(1f);
		return Game.Find<UIMainWorldMapPanel>();
	}

	/// <summary>
	/// a name missing under holder gives a null Transform, and the GetComponent call on it throws.
	/// </summary>
	static UIAction Button(Transform holder, string name) { return holder.FindChild(name).GetComponent<UIAction>(); }

	static UIBattlePanel ToBattle()
	{
		// all three must hold within 20 seconds of game time: the battle scene loaded, the panel
		// present, and its explore node shown, which is when it takes moves.
		Assert.True(Game.RunUntil(() => Engine.ActiveSceneName == "sc_battle" && Game.Find<UIBattlePanel>() != null
			&& Game.Find<UIBattlePanel>()._ExploreNode.activeSelf, 20f), "the battle did not start");
		return Game.Find<UIBattlePanel>();
	}

	static UIBattlePanel EnterStory(int stageId)
	{
		UIMainWorldMapPanel map = OpenMap();
		// the button is named by the stage id, so stage 2 is "Stage2".
		map.OnClickStage(Button(map._StageHolderNode, "Stage" + stageId));
		map._UIWorldMapStagePanel.OnClickEnter();
		return ToBattle();
	}

	static UIBattlePanel EnterRuin(int index, bool maze = false)
	{
		UIMainWorldMapPanel map = OpenMap();
		// the holder child is fixed (Maze301 or Ruin201); only the dungeon inside the popup
		// varies.
		if (maze)
			map.OnClickMaze(Button(map._MazeStageHolderNode, "Maze301"));
		else
			map.OnClickRuin(Button(map._RuinStageHolderNode, "Ruin201"));
		UIWorldMapStagePanel popup = map._UIWorldMapStagePanel;
		// index counts from 0 while the list's children count from 1, so index 0 taps "Dungeon1".
		popup.OnClickDungeon(popup._DungeonListNode.FindChild("Dungeon" + (index + 1)).GetComponent<UIAction>());
		popup.OnClickEnter();
		return ToBattle();
	}

	// the next move towards the nearest room not entered yet, the boss room last
	static eMoveStage NextMove(Dungeon dungeon)
	{
		// a breadth-first search from the current room; target is the nearest room not yet
		// entered, and boss is the first boss room reached.
		int from = dungeon.GetCurRoomIndex(), target = -1, boss = -1;
		// prev holds each reached room's predecessor, so the path can be walked back; the start's
		// -1 marks the root.
		Dictionary<int, int> prev = new Dictionary<int, int> { { from, -1 } };
		Queue<int> queue = new Queue<int>();
		queue.Enqueue(from);
		// the search stops at the first target, so by breadth-first order it is one of the fewest
		// steps away.
		while (queue.Count > 0 && target < 0)
		{
			int r = queue.Dequeue();
			Dungeon.Room room = dungeon.GetRoom(r);
			// an uncleared room is a candidate but is not expanded (continue), so paths only cross
			// rooms already cleared.
			if (r != from && !room.isOpenCleared)
			{
				if (room.openEventType != eDungeonEventType.BossMonster)
					target = r;
				else if (boss < 0)
					boss = r;
				continue;
			}
			// rooms sit in rows of 5: r-5 and r+5 are the rows before and after, r-1 and r+1 the
			// sides, with -1 for no left at column 0 and no right at column 4. Room 10 gives 5,
			// 15, -1 and 11.
			foreach (int n in new[] { r - 5, r + 5, r % 5 == 0 ? -1 : r - 1, r % 5 == 4 ? -1 : r + 1 })
			{
				// drops the -1 and any index past MAX_ROOM_COUNT, grid cells with no room, and
				// rooms already reached.
				if (n >= 0 && n < Dungeon.MAX_ROOM_COUNT && dungeon.GetRoom(n) != null && !prev.ContainsKey(n))
				{
					prev[n] = r;
					queue.Enqueue(n);
				}
			}
		}
		// the boss room is chosen only when no other uncleared room is reachable.
		if (target < 0)
			target = boss;
		// walks back until the room whose predecessor is the start, which is the first step. With
		// path 12, 7, 2: prev[2] is 7, so target becomes 7; prev[7] is 12, so the step is room 7.
		while (prev[target] != from)
			target = prev[target];
		// the step's offset picks the move: -5 Forward, +5 Back, -1 Left, any other Right. For 12
		// to 7 that is Forward.
		return target == from - 5 ? eMoveStage.Forward : target == from + 5 ? eMoveStage.Back : target == from - 1 ? eMoveStage.Left : eMoveStage.Right;
	}

	// a player's taps until done: walks every room then the boss room, casts and chains every skill card shown,
	// fights group battles, and opens (or leaves) treasure boxes
	static void Play(Func<bool> done, Action<UITreasureBoxPanel> onBox = null, Func<UIBattlePanel, bool> onTap = null)
	{
		// step bounds the loop: 1200 ticks of 0.25 seconds, or 300 seconds of game time, before
		// the assert fails with the stage state, the event type and whether a box is up.
		for (int step = 0; !done(); ++step)
		{
			Assert.True(step < 1200, "the dungeon did not end: " + StageManager.Inst.GetStageState() + " " + StageManager.Inst.GetCurDungeonEventType() + " " + Time.time + " box " + (Game.Find<UITreasureBoxPanel>() != null));
			Game.Run(0.25f);
			// done is checked again after the tick, so no tap goes to the screen that ended the
			// play.
			if (done())
				break;
			UIBattlePanel panel = Game.Find<UIBattlePanel>();
			UITreasureBoxPanel box = Game.Find<UITreasureBoxPanel>();
			// the order sets priority: a box with its cancel node shown goes first, to onBox or by
			// default OpenOrLeave. Next, no panel or an onTap that returns true spends the tick,
			// and a false falls through. Then a group choice is started, a battle gets its cards
			// tapped, and an unblocked explore view moves one room.
			if (box != null && box._CancelNode.activeSelf)
				(onBox ?? OpenOrLeave)(box);
			else if (panel == null || (onTap != null && onTap(panel)))
				continue;
			else if (panel._GroupEventSelectNode.activeSelf)
				panel.OnClickGroupBattleStart();
			else if (StageManager.Inst.GetStageState() == eStageState.Battle)
				TapCards(panel);
			else if (panel._ExploreNode.activeSelf && !panel._BlockNode.activeSelf)
				Move(panel, NextMove(StageManager.Inst.GetDungeon()));
		}
	}

	static void Move(UIBattlePanel panel, eMoveStage move)
	{
		switch (move)
		{
			case eMoveStage.Forward: panel.OnClickMoveForward(); break;
			case eMoveStage.Back: panel.OnClickMoveBack(); break;
			case eMoveStage.Left: panel.OnClickMoveLeft(); break;
			case eMoveStage.Right: panel.OnClickMoveRight(); break;
		}
	}

	static void OpenOrLeave(UITreasureBoxPanel box)
	{
		// if the stamina help message shows after the open tap, as it does at zero stamina in the
		// treasure box test, the box is left instead.
		box.OnClickCallBack();
		if (box._StaminaHelpMsgAlphaTween.gameObject.activeSelf)
			box.OnClickCancel();
	}

	// taps every skill card the panel shows: the first one casts, the next ones chain
	static void TapCards(UIBattlePanel panel)
	{
		// slots are the children Skillslot1 and Skillslot2 of each unit holder; only cards active
		// in the hierarchy are tapped.
		foreach (GameObject unit in panel._UnitHolderNodeList)
		{
			for (int j = 1; j <= 2; ++j)
			{
				GameObject card = unit.transform.FindChild("Skillslot" + j).gameObject;
				if (card.activeInHierarchy)
					panel.OnClickSkillCard(card.GetComponent<UIAction>());
			}
		}
	}

	// four heroes at the top level in the formation, in legend gear (enchanted to the top for the hard stages)
	static void Strengthen(bool enchant = false)
	{
		User user = Game.User;
		// units 2 and 4 are acquired and registered at formation slots 0 and 3.
		user.RequestAcquireUnit(2);
		user.RequestAcquireUnit(4);
		user.GetFormation().RequestRegisterFormationUnit(2, 0);
		user.GetFormation().RequestRegisterFormationUnit(4, 3);
		// these balances are set to 1000000 before the exp and gear requests below.
		user.Lua = user.EssenceFire = user.EssenceWater = user.EssenceWood = user.EssenceMetal = user.EssenceEarth = 1000000;
		// every unit in the user's list is raised, not only those in the formation.
		foreach (Unit unit in user.GetUnitList())
		{
			unit.RequestAcquireExp(1000000);
			// ids 81, 86, 91 and 96, so four gears for each unit.
			for (int id = 81; id <= 100; id += 5)
			{
				user.RequestAcquireGear(id);
				// the gear just acquired is taken as the last of the list.
				Gear gear = user.GetGearList()[user.GetGearList().Count - 1];
				unit.RequestEquipGear(gear.GetID());
				// with enchant, each accepted enchant is confirmed and tried again until
				// RequestEnchant returns false.
				while (enchant && gear.RequestEnchant(true))
					gear.RequestEnchantConfirm();
			}
		}
	}

	[Fact]
	public void ChooseAndEnterAStage_FromTheWorldMap()
	{
		Game.ToLobbySkippingTutorial();
		ClearStories(1);
		UIMainWorldMapPanel map = OpenMap();

		// with stage 1 cleared, stage 2 is shown and stage 3 stays hidden.
		Assert.True(map._StageHolderNode.FindChild("Stage2").gameObject.activeSelf);
		Assert.False(map._StageHolderNode.FindChild("Stage3").gameObject.activeSelf);
		map.OnClickChangeStageGrade();		// hard needs stage 60
		// the grade toggle is refused, so the normal image stays and the last played grade stays
		// Normal.
		Assert.True(map._StageNormallmg.gameObject.activeSelf);
		Assert.Equal(eStageGrade.Normal, SBehaviourSingleton<GameManager>.Inst.LastPlayStageGrade);

		map.OnClickStage(Button(map._StageHolderNode, "Stage2"));
		UIWorldMapStagePanel popup = map._UIWorldMapStagePanel;
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(DataManager.GetDTStage(2).Name, popup._StageNameLabel.text);
		// only the first dungeon of stage 2 is unlocked.
		Assert.False(popup._DungeonListNode.FindChild("Dungeon1/Lock").gameObject.activeSelf);
		Assert.True(popup._DungeonListNode.FindChild("Dungeon2/Lock").gameObject.activeSelf);
		popup.OnClickEnter();

		ToBattle();
		// the enter tap with no dungeon chosen starts stage 2's first dungeon, data id 21.
		Assert.Equal(2, StageManager.Inst.StageDataID);
		Assert.Equal(21, StageManager.Inst.DungeonDataID);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void RuinAndMazeEntry_FollowThePrerequisiteStage_AndCostStamina()
	{
		Game.ToLobbySkippingTutorial();
		User user = Game.User;
		ClearStories(10);
		Assert.False(user.CanEnterStage(101, eStageGrade.Normal));		// sub-stories only in hard
		Assert.False(user.CanEnterStage(12, eStageGrade.Normal));
		UIMainWorldMapPanel map = OpenMap();
		Assert.True(map._RuinStageHolderNode.FindChild("Ruin201").gameObject.activeSelf);
		Assert.False(map._RuinStageHolderNode.FindChild("Ruin202").gameObject.activeSelf);	// after stage 30
		Assert.False(map._MazeStageHolderNode.FindChild("Maze301").gameObject.activeSelf);	// after stage 20

		map.OnClickRuin(Button(map._RuinStageHolderNode, "Ruin201"));
		UIWorldMapStagePanel popup = map._UIWorldMapStagePanel;
		// the ruin's first dungeon shows a cost of 5.
		Assert.Equal("5", popup._DungeonListNode.FindChild("Dungeon1/Stamina_txt").GetComponent<UILabel>().text);
		Assert.True(popup._DungeonListNode.FindChild("Dungeon2/Lock").gameObject.activeSelf);	// ruin 2 after ruin 1
		// one short of the cost: the enter is refused, the scene stays sc_game and no stamina is
		// taken.
		user.Stamina = 4;
		popup.OnClickEnter();
		Game.Run(1f);
		Assert.Equal("sc_game", Engine.ActiveSceneName);
		Assert.Equal(4, user.Stamina);

		// with 20 the cost is taken once: 20 - 5 = 15.
		user.Stamina = 20;
		popup.OnClickEnter();
		ToBattle();
		Assert.Equal(15, user.Stamina);
		Assert.Equal(1, StageManager.Inst.RuinDataID);
		Assert.Equal(2011, StageManager.Inst.DungeonDataID);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void PlayADungeon_ClearIt_TheRewardsAndTheWorldMapReveal()
	{
		Game.ToLobbySkippingTutorial();
		User user = Game.User;
		ClearStories(1);
		Strengthen();
		user.RequestClearReward(1, new RewardInfo { exp = user.GetNeedExp(1) - 1 });	// one exp short of level 2
		// exactly the 5 that entering the stage is given here.
		user.Stamina = 5;
		int gold = user.Gold;
		UIBattlePanel panel = EnterStory(2);

		// the pref is reset to 0 first, so the tap toggles it to 1 and the time scale to 2.
		PlayerPrefs.SetInt("SpeedX2", 0);
		panel.OnClickSpeedX2();
		Assert.Equal(1, PlayerPrefs.GetInt("SpeedX2"));
		Assert.Equal(2f, Time.timeScale);
		// the open menu holds the time scale at 0; its close restores the 2 set above.
		panel.OnClickMenu();
		UIBattleMenuPanel menu = Game.Find<UIBattleMenuPanel>();
		Assert.Equal(0f, Time.timeScale);
		menu.OnClickTabCombo();
		Assert.True(menu._UIBattleMenuComboTab.gameObject.activeSelf);
		menu.OnClickTabTip();
		Assert.True(menu._UIBattleMenuTipTab.gameObject.activeSelf);
		Assert.False(menu._UIBattleMenuComboTab.gameObject.activeSelf);
		// one tap goes to page 2, which shows tip 1 and hides tip 0.
		menu._UIBattleMenuTipTab.OnClickTipNext();
		Assert.Equal("2", menu._UIBattleMenuTipTab._CurPageLabel.text);
		Assert.True(menu._UIBattleMenuTipTab._TipList[1].activeSelf);
		Assert.False(menu._UIBattleMenuTipTab._TipList[0].activeSelf);
		menu.OnClickClose();
		Assert.Equal(2f, Time.timeScale);

		// both are set once by the onTap hook below and checked after the play.
		string tooltip = null;
		string combo = null;
		Play(() => Game.Find<UIRewardPanel>() != null, null, p =>
		{
			// the first tick that finds combo 1 in the use list reads its name from the menu's
			// combo tab; returning true keeps that tick's default taps off the menu.
			if (combo == null && user.GetUseComboList().Contains(1))
			{
				p.OnClickMenu();		// the combo found is listed in the menu's combo tab
				menu = Game.Find<UIBattleMenuPanel>();
				menu.OnClickTabCombo();
				UIComboItem item = menu._UIBattleMenuComboTab._Grid.transform.FindChild("01").GetComponent<UIComboItem>();
				combo = item._NameLabel.text;
				Assert.True(item._ComboHolderList[1].holder.activeSelf);		// of two skills
				Assert.False(item._ComboHolderList[2].holder.activeSelf);
				menu.OnClickClose();
				return true;
			}
			// the first unit whose first slot shows a card; -1 when none does.
			int unit = Array.FindIndex(p._UnitHolderNodeList, u => u.transform.FindChild("Skillslot1").gameObject.activeInHierarchy);
			// the tooltip is checked once, only during a battle with a card shown; otherwise the
			// default taps run.
			if (tooltip != null || StageManager.Inst.GetStageState() != eStageState.Battle || unit < 0)
				return false;
			GameObject card = p._UnitHolderNodeList[unit].transform.FindChild("Skillslot1").gameObject;
			p.OnHoldSkillCard(card.GetComponent<UIAction>());		// the hold tooltip: the card's skill explained
			// the tooltip text is compared with the explanation of this unit's usable card 0 at
			// its level.
			SkillCard skillCard = StageManager.Inst.GetBattleUnit(unit).GetUsableSkillCard(0);
			tooltip = Game.Find<UITextTooltip>()._TextLabel.text;
			Assert.Equal(skillCard.GetDTSkill().GetSkillExplain(skillCard.GetLevel()), tooltip);
			p.OnHoldOutSkillCard(card.GetComponent<UIAction>());
			Assert.Null(Game.Find<UITextTooltip>());
			return true;
		});
		Assert.NotNull(tooltip);
		Assert.Equal(DataManager.GetDTCombo(1).Name, combo);		// the chained cards made the combo of two (DTCombo 1), kept as found
		UIRewardPanel reward = Game.Find<UIRewardPanel>();
		// the count is 1 after the first dungeon of stage 2.
		Assert.Equal(1, user.ClearLastStageDungeonCount);
		RewardResultInfo result = StageManager.Inst.GetRewardResultInfo();
		// the gold label is read only once the close collider shows, within 30 seconds.
		Assert.True(Game.RunUntil(() => reward._CloseCollider.activeSelf, 30f));
		Assert.Equal(result.gold.ToString(), reward._RewardGoldLabel.text);
		Assert.True(user.Gold >= gold + result.gold);
		// the exp set one short of level 2 makes any exp reward reach it.
		Assert.True(user.Level >= 2);
		Assert.Equal(user.MaxStamina, user.Stamina);		// a level-up refills the stamina
		Assert.True(reward._UIAccountLevelupPopup.gameObject.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);

		reward.OnClickClose();
		Assert.True(Game.RunUntil(() => Engine.ActiveSceneName == "sc_game" && Game.Find<UIMainWorldMapPanel>() != null, 20f));
		UIWorldMapStagePanel popup = Game.Find<UIMainWorldMapPanel>()._UIWorldMapStagePanel;
		// five seconds run before the popup is checked.
		Game.Run(5f);
		Assert.True(popup.gameObject.activeSelf);		// the reveal: dungeon 1 cleared, dungeon 2 open
		Assert.True(popup._DungeonListNode.FindChild("Dungeon1/Clear").gameObject.activeSelf);
		Assert.False(popup._DungeonListNode.FindChild("Dungeon2/Lock").gameObject.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void QuitByTheMenu_OrLoseTheBattle_BackToTheLobbyWithNothingKept()
	{
		Game.ToLobbySkippingTutorial();
		User user = Game.User;
		ClearStories(19);
		int gold = user.Gold;
		// stage 20 is entered and at once quit through the menu's exit and its confirm.
		EnterStory(20).OnClickMenu();
		Game.Find<UIBattleMenuPanel>().OnClickExit();
		UIConfirm confirm = Game.Find<UIConfirm>();
		Assert.Equal(DataManager.GetGameText("txt_stagequit"), confirm._DescLabel.text);
		confirm.OnClickOk();
		Assert.True(Game.RunUntil(() => Engine.ActiveSceneName == "sc_game" && Game.Lobby != null, 20f));
		// the menu had held the time scale at 0; after the quit it is back to 1.
		Assert.Equal(1f, Time.timeScale);

		UIBattlePanel panel = EnterStory(20);		// level 1 heroes against level 40 monsters
		// the default taps run until the stage state is StageFail.
		Play(() => StageManager.Inst.GetStageState() == eStageState.StageFail);
		// the reserve event button is tapped once it shows, within 10 seconds, which returns to
		// the lobby.
		Assert.True(Game.RunUntil(() => panel._StageReserveEventBtnNode.activeSelf, 10f));
		panel.OnClickReserveEvent();
		Assert.True(Game.RunUntil(() => Engine.ActiveSceneName == "sc_game" && Game.Lobby != null, 20f));
		// the fail leaves the progress at stage 19, no dungeon counted, and the gold as it was.
		Assert.Equal(19, user.ClearLastStageID);
		Assert.Equal(0, user.ClearLastStageDungeonCount);
		Assert.Equal(gold, user.Gold);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void TreasureBox_OpensForStamina_OrShowsTheNoStaminaTweenAndThePotion_ThenEscape()
	{
		Game.ToLobbySkippingTutorial();
		User user = Game.User;
		ClearStories(10);
		Strengthen();
		user.RequestAcquireItem(4, 2);		// stamina potions (+10), one usable in a ruin
		UIBattlePanel panel = EnterRuin(0);
		bool opened = false;
		Play(() => opened, box =>
		{
			// boxes met before the dungeon succeeds are cancelled.
			if (StageManager.Inst.GetStageState() != eStageState.DungeonSuccess)
			{
				box.OnClickCancel();		// a room's box: left
				return;
			}
			user.Stamina = 0;		// the box of the first clear (bronze)
			box.OnClickCallBack();
			Assert.True(box._StaminaHelpMsgAlphaTween.gameObject.activeSelf);
			Assert.True(box._CancelNode.activeSelf);
			// the label shows 1 though 2 are owned.
			Assert.Equal("1", box._PotionNode.FindChild("PotionCount_4").GetComponent<UILabel>().text);
			box.OnClickStaminaPotion();
			// the potion gives 10 to the zeroed stamina: 0 + 10; one of the two is used.
			Assert.Equal(10, user.Stamina);
			Assert.Equal(1, user.GetItemCount(4));
			Assert.Equal("0", box._PotionNode.FindChild("PotionCount_4").GetComponent<UILabel>().text);
			box.OnClickCallBack();
			Assert.False(box._CancelNode.activeSelf);
			// opening takes the bronze cost from the 10 and hides the cancel node.
			Assert.Equal(10 - Config.BRONZE_TREASUREBOX_CONSUME_STAMINA, user.Stamina);
			opened = true;
		});
		// once opened, the clear menu shows within 10 seconds and the box panel is gone.
		Assert.True(Game.RunUntil(() => panel._DungeonClearMenuNode.activeSelf, 10f));
		Assert.Null(Game.Find<UITreasureBoxPanel>());
		RewardInfo loot = StageManager.Inst.GetRewardInfo();
		// the box gives exactly one item.
		Assert.Single(loot.rewardItemInfoList);
		int gold = user.Gold;

		panel.OnClickEscapeDungeon();		// banks the loot; the ruin is not cleared
		Assert.True(Game.RunUntil(() => Game.Find<UIRewardPanel>() != null, 10f));
		Assert.False(user.IsClearStageRuin(1));
		Assert.True(user.Gold >= gold + loot.gold);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void Ruin_NextDungeons_BoxesAtTheClearCounts_ClearRecordedAtTheEnd()
	{
		Game.ToLobbySkippingTutorial();
		User user = Game.User;
		ClearStories(10);
		Strengthen();
		UIBattlePanel panel = EnterRuin(0);
		List<eTreasureType> boxes = new List<eTreasureType>();
		string trap = null;
		int hp = 0;
		Func<UIBattlePanel, bool> watch = p =>		// the first trap other than trap_fire: its hit lands on the heroes
		{
			TrapShow show = Game.Find<TrapShow>();
			BattleUnit hero = StageManager.Inst.GetBattleUnit(0);
			// while no trap shows, hp tracks the hero's HP each tick, so it holds the HP from
			// before the trap.
			if (show == null)
				hp = hero.HP;
			else if (trap == null && !show.name.Contains("trap_fire") && show._HitApplyInfo.IsApplyed)
			{
				trap = show.name;		// met in the open: half the share of the HPs that its data (DungeonEvent 5) gives
				// for example, HPMAX 1000 and an EffectValue of 0.2 give 1000 * 0.2 * 0.5 = 100
				// less HP.
				Assert.Equal(hp - (int)(hero.HPMAX * DataManager.GetDTDungeonEvent(5).EffectValue * 0.5f), hero.HP);
			}
			// the hook only watches; false leaves every tick to the default taps.
			return false;
		};
		// the ruin's three dungeons, 2011 to 2013, played in order.
		for (int dungeon = 2011; dungeon <= 2013; ++dungeon)
		{
			Assert.Equal(dungeon, StageManager.Inst.DungeonDataID);
			Play(() => panel._DungeonClearMenuNode.activeSelf || Game.Find<UIRewardPanel>() != null, box =>
			{
				// each success box is recorded; 2011's is cancelled, and the rest are opened or
				// left.
				if (StageManager.Inst.GetStageState() == eStageState.DungeonSuccess)
				{
					boxes.Add(Game.Find<TreasureShow>().GetTreasureType());
					if (dungeon == 2011)
					{
						box.OnClickCancel();
						return;
					}
				}
				OpenOrLeave(box);
			}, watch);
			// the next dungeon is entered except after the last, which ends in the reward panel.
			if (dungeon < 2013)
				panel.OnClickNextDungeon();
		}
		// the boxes at the first, second and third clear are bronze, silver and gold.
		Assert.Equal(new[] { eTreasureType.Bronze, eTreasureType.Silver, eTreasureType.Gold }, boxes);
		Assert.Equal("trap_ice(Clone)", trap);
		Assert.True(user.IsClearStageRuin(1));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void Potions_ComeFromTheInventory_ThreeAStoryRun_UsedOnlyWhenTheyHelp_ConsumedForGood()
	{
		Game.ToLobbySkippingTutorial();
		User user = Game.User;
		ClearStories(1);
		Strengthen();
		// items 1 to 4, 4 of each.
		for (int item = 1; item <= 4; ++item)
			user.RequestAcquireItem(item, 4);
		user.Stamina = 5;
		UIBattlePanel panel = EnterStory(2);
		// count reads and tap presses the label and icon of potion i.
		Func<int, string> count = i => panel._PotionNode.FindChild("PotionCount_" + i).GetComponent<UILabel>().text;
		Action<int> tap = i => panel.OnClickPotion(panel._PotionNode.FindChild("PotionIcon_" + i).GetComponent<UIAction>());
		Assert.True(panel._PotionNode.gameObject.activeSelf);
		for (int i = 1; i <= 3; ++i)
		{
			Assert.Equal("3", count(i));		// 4 owned, 3 a story run
			tap(i);		// nobody hurt, burned or down: refused
			Assert.Equal("3", count(i));
			Assert.Equal(4, user.GetItemCount(i));
		}

		// the potions are aimed at unit 1, damaged and burned by hand below.
		BattleUnit hero = StageManager.Inst.GetBattleUnit(1);
		DamageInfo hit = new DamageInfo { damage = hero.HPMAX / 2, skillType = eSkillType.NormalAttack };
		hero.OnDamage(hit);
		tap(1);
		// HP is whole numbers: HPMAX 1000 and a TypeValue of 30 give 1000 - 500 + 300 = 800.
		Assert.Equal(hero.HPMAX - hero.HPMAX / 2 + hero.HPMAX * DataManager.GetDTItem(1).TypeValue / 100, hero.HP);
		Modifier burn = Modifier.CreateModifierByTrap(hero, eModifierType.Burn, 30f, 1);		// as a trap burns
		burn.InitializeModifier();
		hero.ApplyModifier(burn);
		tap(2);
		Assert.False(hero.IsModifierState(eModifierType.Burn));
		hit.damage = hero.HPMAX * 2;
		hero.OnDamage(hit);
		Assert.True(hero.IsDead());
		// potion 3 brings a dead hero back at TypeValue percent of HPMAX.
		tap(3);
		Assert.False(hero.IsDead());
		Assert.Equal(hero.HPMAX * DataManager.GetDTItem(3).TypeValue / 100, hero.HP);
		tap(4);
		// potion 4 adds its TypeValue to the 5 stamina.
		Assert.Equal(5 + DataManager.GetDTItem(4).TypeValue, user.Stamina);
		// each of the four accepted taps counts one use.
		Assert.Equal(4, user.GetAchievement().GetProgressInfo(eAchievementType.Potion_Use).curValue);
		// each potion has 2 left for the run and 3 owned.
		for (int i = 1; i <= 4; ++i)
		{
			Assert.Equal("2", count(i));
			Assert.Equal(3, user.GetItemCount(i));
		}
		// each loop takes 10 HP and taps potion 1: the label goes from 2 to 1 to 0, so the third
		// tap is refused.
		for (int n = 0; n < 3; ++n)		// the third heal of the run is refused
		{
			hit.damage = 10;
			hero.OnDamage(hit);
			tap(1);
		}
		Assert.Equal("0", count(1));
		Assert.Equal(1, user.GetItemCount(1));
		Assert.True(hero.HP < hero.HPMAX);

		// quitting keeps nothing, and the potions stay used: one of potion 1 and three of potion 4
		// remain.
		panel.OnClickMenu();		// quitting keeps nothing, the potions stay used
		Game.Find<UIBattleMenuPanel>().OnClickExit();
		Game.Find<UIConfirm>().OnClickOk();
		Assert.True(Game.RunUntil(() => Engine.ActiveSceneName == "sc_game" && Game.Lobby != null, 20f));
		Assert.Equal(1, user.GetItemCount(1));
		Assert.Equal(3, user.GetItemCount(4));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// a skill's modifier, as its cast applies it when the roll comes up: a cure heals by the caster's attack each second,
	// a freeze lowers attack (not defence) while it lasts, and a buff that outlasts the opposite debuff ends it
	[Fact]
	public void SkillModifiers_CureHealsByTheCastersAttack_FreezeLowersAttack_ABuffOutlastingTheDebuffEndsIt()
	{
		Game.ToLobbySkippingTutorial();
		ClearStories(1);
		Strengthen();
		EnterStory(2);
		BattleUnit caster = StageManager.Inst.GetBattleUnit(0);
		BattleUnit hero = StageManager.Inst.GetBattleUnit(1);
		// the modifier is made from the skill's first modifier type and lifetime at level 1 and
		// applied at once, with no roll.
		Action<int> cast = skillId =>
		{
			DTSkill dtSkill = DataManager.GetDTSkill(skillId);
			Modifier modifier = Modifier.CreateModifierBySkill(caster, hero, dtSkill.ModifierType1, dtSkill.ModifierLifeTime, dtSkill, 1);
			modifier.InitializeModifier();
			hero.ApplyModifier(modifier);
		};

		hero.OnDamage(new DamageInfo { damage = hero.HPMAX / 2, skillType = eSkillType.NormalAttack });
		int hp = hero.HP;
		cast(111);		// Elixir
		Game.Run(1.1f);
		// one tick of 1.1 seconds gives at least one heal: with ATT 200 and SkillPower 0.5, at
		// least 100 HP.
		Assert.True(hero.HP - hp >= (int)(caster.ATT * DataManager.GetDTSkill(111).SkillPower));

		int att = hero.ATT, def = hero.DEF;
		cast(101);		// Freeze
		Assert.True(hero.ATT < att);
		Assert.Equal(def, hero.DEF);
		// one second past the lifetime, the attack is back to its value before the freeze.
		Game.Run(DataManager.GetDTSkill(101).ModifierLifeTime + 1f);
		Assert.Equal(att, hero.ATT);

		cast(110);		// ATDOWN for 6 seconds
		Game.Run(2f);
		cast(118);		// ATUP for 6 seconds: it outlasts the debuff's 4 left
		Assert.False(hero.IsModifierState(eModifierType.ATDOWN));
		Assert.True(hero.IsModifierState(eModifierType.ATUP));
		Assert.True(hero.ATT > att);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// the maze's five floors, every room searched (a seed that reveals every kind of hidden event, three hidden groups
	// and a locked room): a group is skipped or fought for a gold box, the boxes at the clear counts, the clear at the end
	[Fact]
	public void Maze_SearchEveryRoom_GroupsSkippedOrFought_LockedRoom_BoxesAtTheClearCounts_ClearedAtTheEnd()
	{
		Game.ToLobbySkippingTutorial("keeper");
		User user = Game.User;
		ClearStories(20);
		// the seed is set before Strengthen and the maze entry.
		UnityEngine.Random.InitState(41);
		Strengthen();
		user.RequestAcquireItem(1, 6);
		user.Stamina = 200;
		UIBattlePanel panel = EnterRuin(0, true);
		// entering the maze takes 200 - 190 = 10 stamina.
		Assert.Equal(190, user.Stamina);
		Assert.Equal("5", panel._PotionNode.FindChild("PotionCount_1").GetComponent<UILabel>().text);		// 5 a maze run
		HashSet<eDungeonEventType> found = new HashSet<eDungeonEventType>();
		List<eTreasureType> boxes = new List<eTreasureType>(), groupBoxes = new List<eTreasureType>();
		// groups counts the group choices; skipped holds the room of the escaped group, or -1;
		// lockCost stays -1 until the first locked room.
		int groups = 0, skipped = -1, lockCost = -1;
		Func<UIBattlePanel, bool> onTap = p =>
		{
			Dungeon dungeon = StageManager.Inst.GetDungeon();
			int room = dungeon.GetCurRoomIndex();
			// the tick after the escape checks that the room counts as cleared with no battle,
			// then clears skipped.
			if (skipped >= 0)
			{
				Assert.True(dungeon.IsClearHiddenEventType(skipped));		// skipped: no battle, the room is done
				Assert.NotEqual(eStageState.Battle, StageManager.Inst.GetStageState());
				skipped = -1;
			}
			if (p._GroupEventSelectNode.activeSelf)
			{
				// the first group is escaped and the rest are fought.
				if (groups++ == 0)
				{
					p.OnClickGroupBattleEscape();
					skipped = room;
				}
				else
					p.OnClickGroupBattleStart();
				return true;
			}
			if (!p._ExploreNode.activeSelf || p._BlockNode.activeSelf)
				return false;
			// the room's hidden event type is recorded before the search tap reveals it.
			if (p._ExploreSearchOn.activeSelf)
			{
				found.Add(dungeon.GetHiddenEventType(room));
				p.OnClickSearch();
				return true;
			}
			eMoveStage move = NextMove(dungeon);
			// only the first locked room is tried: at 1 stamina the move is refused with
			// txt_lackmana and the room stays locked. With the stamina back, the second move opens
			// it, and the drop is its cost.
			if (lockCost < 0 && dungeon.GetMoveRoom(move).isLock)
			{
				int stamina = user.Stamina;
				user.Stamina = 1;
				Move(p, move);
				UIConfirm confirm = Game.Find<UIConfirm>();
				Assert.Equal(DataManager.GetGameText("txt_lackmana"), confirm._DescLabel.text);
				confirm.OnClickOk();
				Assert.True(dungeon.GetMoveRoom(move).isLock);
				user.Stamina = stamina;
				Move(p, move);
				lockCost = stamina - user.Stamina;
				return true;
			}
			return false;
		};
		// floors 3011 to 3015, with round labels "1" to "5" as dungeon - 3010.
		for (int dungeon = 3011; dungeon <= 3015; ++dungeon)
		{
			Assert.Equal(dungeon, StageManager.Inst.DungeonDataID);
			Assert.Equal((dungeon - 3010).ToString(), panel._StageCurRoundLabel.text);
			Play(() => panel._DungeonClearMenuNode.activeSelf || Game.Find<UIRewardPanel>() != null, box =>
			{
				// floor-clear boxes and group boxes are kept apart.
				if (StageManager.Inst.GetStageState() == eStageState.DungeonSuccess)
					boxes.Add(Game.Find<TreasureShow>().GetTreasureType());
				else if (StageManager.Inst.GetCurDungeonEventType() == eDungeonEventType.Group)
					groupBoxes.Add(Game.Find<TreasureShow>().GetTreasureType());
				OpenOrLeave(box);
			}, onTap);
			if (dungeon < 3015)
				panel.OnClickNextDungeon();
		}
		Assert.True(found.SetEquals(new[] { eDungeonEventType.None, eDungeonEventType.Monster, eDungeonEventType.Group, eDungeonEventType.Trap,
			eDungeonEventType.Potion, eDungeonEventType.Gold, eDungeonEventType.Buff, eDungeonEventType.Card, eDungeonEventType.Treasure }));
		// three groups: the first escaped, so only the two fought give gold boxes.
		Assert.Equal(3, groups);
		Assert.Equal(new[] { eTreasureType.Gold, eTreasureType.Gold }, groupBoxes);
		Assert.Equal(Config.LOCK_ROOM_CONSUME_STAMINA, lockCost);
		Assert.Equal(new[] { eTreasureType.Bronze, eTreasureType.Bronze, eTreasureType.Silver, eTreasureType.Bronze, eTreasureType.Gold }, boxes);
		Assert.True(user.IsClearStageMaze(1));
		// the maze's total clear damage is expected in the leaderboard file under the save
		// folder's "googleplay" and "keeper" folders.
		string scores = System.IO.File.ReadAllText(System.IO.Path.Combine(Game.SaveFolder, "googleplay", "keeper", "leaderboards.json"));
		Assert.Contains("\"leaderboard_maze_clear_damage_301\":" + StageManager.Inst.GetClearTotalDamage(), scores);
		Assert.Equal(0, user.GetAchievement().GetProgressInfo(eAchievementType.Maze_Clear, 2).curValue);		// the achievement is maze 2's
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// maze 2 (the one of the achievement "Maze_Clear"): a floor cleared, then the escape banks it
	[Fact]
	public void Maze_EscapeAfterAFloor_NotCleared_TheFloorsCountForTheAchievement()
	{
		Game.ToLobbySkippingTutorial();
		User user = Game.User;
		ClearStories(20);
		UnityEngine.Random.InitState(1);
		Strengthen();
		// index 1 taps the second dungeon of Maze301.
		UIBattlePanel panel = EnterRuin(1, true);
		// plays the first floor only, each box opened or left.
		Play(() => panel._DungeonClearMenuNode.activeSelf, OpenOrLeave);
		panel.OnClickEscapeDungeon();
		Assert.True(Game.RunUntil(() => Game.Find<UIRewardPanel>() != null, 10f));
		Assert.False(user.IsClearStageMaze(2));
		// the floor cleared before the escape counts 1.
		Assert.Equal(1, user.GetAchievement().GetProgressInfo(eAchievementType.Maze_Clear, 2).curValue);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void SubStoryAndHard_OnTheHardMap_AfterTheirPrerequisites_ClearsRecordedAsHard()
	{
		Game.ToLobbySkippingTutorial();
		User user = Game.User;
		ClearStories(60);
		// new units are dequeued until the call returns 0 or less.
		while (0 < user.DequeueAcquireNewUnit())
		{
		}
		// hard stages 1 to 10 are cleared; 101 stays closed until the tenth is done.
		for (int stage = 1; stage <= 10; ++stage)
		{
			Assert.False(user.CanEnterStage(101, eStageGrade.Hard));		// after hard stage 10
			foreach (int dungeon in DataManager.GetDTStage(stage).HardDungeonIDList)
				Assert.True(user.RequestClearStageDungeon(stage, dungeon, eStageGrade.Hard));
		}
		Assert.True(user.CanEnterStage(101, eStageGrade.Hard));
		Assert.False(user.CanEnterStage(102, eStageGrade.Hard));		// after 101
		Assert.False(user.CanEnterStage(103, eStageGrade.Hard));		// its group after hard stage 30
		UnityEngine.Random.InitState(1);
		Strengthen(true);
		UIMainWorldMapPanel map = OpenMap();
		// sub-story 101 is hidden on the normal map and shown after the toggle to hard.
		Assert.False(map._SubStageHolderNode.FindChild("SubStage101").gameObject.activeSelf);
		map.OnClickChangeStageGrade();
		Assert.True(map._SubStageHolderNode.FindChild("SubStage101").gameObject.activeSelf);
		Assert.False(map._SubStageHolderNode.FindChild("SubStage102").gameObject.activeSelf);
		map.OnClickSubStage(Button(map._SubStageHolderNode, "SubStage101"));
		UIWorldMapStagePanel popup = map._UIWorldMapStagePanel;
		Assert.True(popup._DungeonListNode.FindChild("Dungeon2/Lock").gameObject.activeSelf);
		popup.OnClickEnter();
		Assert.True(Game.RunUntil(() => Game.Find<UIStoryPanel>() != null, 20f));		// its open story
		Game.Find<UIStoryPanel>().OnClickSkip();
		ToBattle();
		// 101's first dungeon is 1011; its clear opens 1012.
		Assert.Equal(1011, StageManager.Inst.DungeonDataID);
		Play(() => Game.Find<UIRewardPanel>() != null);
		Assert.True(user.IsClearStageDungeon(101, 1011, eStageGrade.Hard));
		Assert.True(user.CanEnterStageDungeon(101, 1012, eStageGrade.Hard));

		Game.Find<UIRewardPanel>().OnClickClose();
		Assert.True(Game.RunUntil(() => Game.Find<UIMainWorldMapPanel>() != null, 20f));
		Game.Run(5f);
		map = Game.Find<UIMainWorldMapPanel>();
		// the map is on hard here: the clear counts as hard stage 11 while the normal progress
		// stays at 60.
		map.OnClickStage(Button(map._StageHolderNode, "Stage11"));
		map._UIWorldMapStagePanel.OnClickEnter();
		ToBattle();
		Assert.Equal(115, StageManager.Inst.DungeonDataID);
		Play(() => Game.Find<UIRewardPanel>() != null);
		Assert.Equal(11, user.ClearLastHardStageID);
		Assert.Equal(60, user.ClearLastStageID);
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
