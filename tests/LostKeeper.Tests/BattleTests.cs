using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// the battle half of the world map (jobs 17-21, the battle menu of 35): a user past the tutorial (the prolog's hidden
// skip), progress set through User's own Request* methods, then the world map's and the battle panel's handlers
public class BattleTests
{
	// a new device through the prolog's four hidden hot-spots (skips the tutorial), to the lobby
	static UIMainPanel ToLobbySkipped()
	{
		Game.NewDevice();
		Engine.LoadSceneNow(Scenes.First);
		Assert.True(Game.RunUntil(() => Game.Find<UIIntroPanel>() != null, 60f));
		Game.Run(1f);
		UIIntroPanel intro = Game.Find<UIIntroPanel>();
		intro.OnClickSkip1();
		intro.OnClickSkip2();
		intro.OnClickSkip3();
		intro.OnClickSkip4();
		Assert.True(Game.RunUntil(() => Game.Lobby != null && Game.Lobby.gameObject.activeInHierarchy, 120f), "the lobby did not open");
		Assert.Equal(eTutorialStep.None, Game.User.GetTutorialStep());
		return Game.Lobby;
	}

	// the normal stories cleared up to the stage, as the clears would record them
	static void ClearStories(int lastStageId)
	{
		for (int stage = Game.User.ClearLastStageID + 1; stage <= lastStageId; ++stage)
			foreach (int dungeon in DataManager.GetDTStage(stage).DungeonIDList)
				Assert.True(Game.User.RequestClearStageDungeon(stage, dungeon, eStageGrade.Normal));
	}

	static UIMainWorldMapPanel OpenMap()
	{
		Game.Lobby.OnClickBattle();
		Game.Run(1f);
		return Game.Find<UIMainWorldMapPanel>();
	}

	static UIAction Button(Transform holder, string name) { return holder.FindChild(name).GetComponent<UIAction>(); }

	static UIBattlePanel ToBattle()
	{
		Assert.True(Game.RunUntil(() => Engine.ActiveSceneName == "sc_battle" && Game.Find<UIBattlePanel>() != null
			&& Game.Find<UIBattlePanel>()._ExploreNode.activeSelf, 20f), "the battle did not start");
		return Game.Find<UIBattlePanel>();
	}

	static UIBattlePanel EnterStory(int stageId)
	{
		UIMainWorldMapPanel map = OpenMap();
		map.OnClickStage(Button(map._StageHolderNode, "Stage" + stageId));
		map._UIWorldMapStagePanel.OnClickEnter();
		return ToBattle();
	}

	static UIBattlePanel EnterRuin(int index)
	{
		UIMainWorldMapPanel map = OpenMap();
		map.OnClickRuin(Button(map._RuinStageHolderNode, "Ruin201"));
		UIWorldMapStagePanel popup = map._UIWorldMapStagePanel;
		popup.OnClickDungeon(popup._DungeonListNode.FindChild("Dungeon" + (index + 1)).GetComponent<UIAction>());
		popup.OnClickEnter();
		return ToBattle();
	}

	// the next move towards the nearest room not entered yet, the boss room last
	static eMoveStage NextMove(Dungeon dungeon)
	{
		int from = dungeon.GetCurRoomIndex(), target = -1, boss = -1;
		Dictionary<int, int> prev = new Dictionary<int, int> { { from, -1 } };
		Queue<int> queue = new Queue<int>();
		queue.Enqueue(from);
		while (queue.Count > 0 && target < 0)
		{
			int r = queue.Dequeue();
			Dungeon.Room room = dungeon.GetRoom(r);
			if (r != from && !room.isOpenCleared)
			{
				if (room.openEventType != eDungeonEventType.BossMonster)
					target = r;
				else if (boss < 0)
					boss = r;
				continue;
			}
			foreach (int n in new[] { r - 5, r + 5, r % 5 == 0 ? -1 : r - 1, r % 5 == 4 ? -1 : r + 1 })
			{
				if (n >= 0 && n < Dungeon.MAX_ROOM_COUNT && dungeon.GetRoom(n) != null && !prev.ContainsKey(n))
				{
					prev[n] = r;
					queue.Enqueue(n);
				}
			}
		}
		if (target < 0)
			target = boss;
		while (prev[target] != from)
			target = prev[target];
		return target == from - 5 ? eMoveStage.Forward : target == from + 5 ? eMoveStage.Back : target == from - 1 ? eMoveStage.Left : eMoveStage.Right;
	}

	// a player's taps until done: walks every room then the boss room, casts and chains every skill card shown,
	// fights group battles, and opens (or leaves) treasure boxes
	static void Play(Func<bool> done, Action<UITreasureBoxPanel> onBox = null)
	{
		for (int step = 0; !done(); ++step)
		{
			Assert.True(step < 1200, "the dungeon did not end: " + StageManager.Inst.GetStageState() + " " + StageManager.Inst.GetCurDungeonEventType() + " " + Time.time + " box " + (Game.Find<UITreasureBoxPanel>() != null));
			Game.Run(0.25f);
			if (done())
				break;
			UIBattlePanel panel = Game.Find<UIBattlePanel>();
			UITreasureBoxPanel box = Game.Find<UITreasureBoxPanel>();
			if (box != null && box._CancelNode.activeSelf)
				(onBox ?? OpenOrLeave)(box);
			else if (panel == null)
				continue;
			else if (panel._GroupEventSelectNode.activeSelf)
				panel.OnClickGroupBattleStart();
			else if (StageManager.Inst.GetStageState() == eStageState.Battle)
				TapCards(panel);
			else if (panel._ExploreNode.activeSelf && !panel._BlockNode.activeSelf)
			{
				switch (NextMove(StageManager.Inst.GetDungeon()))
				{
					case eMoveStage.Forward: panel.OnClickMoveForward(); break;
					case eMoveStage.Back: panel.OnClickMoveBack(); break;
					case eMoveStage.Left: panel.OnClickMoveLeft(); break;
					case eMoveStage.Right: panel.OnClickMoveRight(); break;
				}
			}
		}
	}

	static void OpenOrLeave(UITreasureBoxPanel box)
	{
		box.OnClickCallBack();
		if (box._StaminaHelpMsgAlphaTween.gameObject.activeSelf)
			box.OnClickCancel();
	}

	// taps every skill card the panel shows: the first one casts, the next ones chain
	static void TapCards(UIBattlePanel panel)
	{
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

	// four heroes at the top level in the formation
	static void Strengthen()
	{
		Game.User.RequestAcquireUnit(2);
		Game.User.RequestAcquireUnit(4);
		Game.User.GetFormation().RequestRegisterFormationUnit(2, 0);
		Game.User.GetFormation().RequestRegisterFormationUnit(4, 3);
		foreach (Unit unit in Game.User.GetUnitList())
			unit.RequestAcquireExp(1000000);
	}

	[Fact]
	public void ChooseAndEnterAStage_FromTheWorldMap()
	{
		ToLobbySkipped();
		ClearStories(1);
		UIMainWorldMapPanel map = OpenMap();

		Assert.True(map._StageHolderNode.FindChild("Stage2").gameObject.activeSelf);
		Assert.False(map._StageHolderNode.FindChild("Stage3").gameObject.activeSelf);
		map.OnClickChangeStageGrade();		// hard needs stage 60
		Assert.True(map._StageNormallmg.gameObject.activeSelf);
		Assert.Equal(eStageGrade.Normal, SBehaviourSingleton<GameManager>.Inst.LastPlayStageGrade);

		map.OnClickStage(Button(map._StageHolderNode, "Stage2"));
		UIWorldMapStagePanel popup = map._UIWorldMapStagePanel;
		Assert.True(popup.gameObject.activeSelf);
		Assert.Equal(DataManager.GetDTStage(2).Name, popup._StageNameLabel.text);
		Assert.False(popup._DungeonListNode.FindChild("Dungeon1/Lock").gameObject.activeSelf);
		Assert.True(popup._DungeonListNode.FindChild("Dungeon2/Lock").gameObject.activeSelf);
		popup.OnClickEnter();

		ToBattle();
		Assert.Equal(2, StageManager.Inst.StageDataID);
		Assert.Equal(21, StageManager.Inst.DungeonDataID);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void RuinAndMazeEntry_FollowThePrerequisiteStage_AndCostStamina()
	{
		ToLobbySkipped();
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
		Assert.Equal("5", popup._DungeonListNode.FindChild("Dungeon1/Stamina_txt").GetComponent<UILabel>().text);
		Assert.True(popup._DungeonListNode.FindChild("Dungeon2/Lock").gameObject.activeSelf);	// ruin 2 after ruin 1
		user.Stamina = 4;
		popup.OnClickEnter();
		Game.Run(1f);
		Assert.Equal("sc_game", Engine.ActiveSceneName);
		Assert.Equal(4, user.Stamina);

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
		ToLobbySkipped();
		User user = Game.User;
		ClearStories(1);
		Strengthen();
		user.RequestClearReward(1, new RewardInfo { exp = user.GetNeedExp(1) - 1 });	// one exp short of level 2
		user.Stamina = 5;
		int gold = user.Gold;
		UIBattlePanel panel = EnterStory(2);

		PlayerPrefs.SetInt("SpeedX2", 0);
		panel.OnClickSpeedX2();
		Assert.Equal(1, PlayerPrefs.GetInt("SpeedX2"));
		Assert.Equal(2f, Time.timeScale);
		panel.OnClickMenu();
		UIBattleMenuPanel menu = Game.Find<UIBattleMenuPanel>();
		Assert.Equal(0f, Time.timeScale);
		menu.OnClickTabCombo();
		Assert.True(menu._UIBattleMenuComboTab.gameObject.activeSelf);
		menu.OnClickClose();
		Assert.Equal(2f, Time.timeScale);

		Play(() => Game.Find<UIRewardPanel>() != null);
		Assert.Contains(1, user.GetUseComboList());		// the chained cards made the combo of two (DTCombo 1), kept as found
		UIRewardPanel reward = Game.Find<UIRewardPanel>();
		Assert.Equal(1, user.ClearLastStageDungeonCount);
		RewardResultInfo result = StageManager.Inst.GetRewardResultInfo();
		Assert.True(Game.RunUntil(() => reward._CloseCollider.activeSelf, 30f));
		Assert.Equal(result.gold.ToString(), reward._RewardGoldLabel.text);
		Assert.True(user.Gold >= gold + result.gold);
		Assert.True(user.Level >= 2);
		Assert.Equal(user.MaxStamina, user.Stamina);		// a level-up refills the stamina
		Assert.True(reward._UIAccountLevelupPopup.gameObject.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);

		reward.OnClickClose();
		Assert.True(Game.RunUntil(() => Engine.ActiveSceneName == "sc_game" && Game.Find<UIMainWorldMapPanel>() != null, 20f));
		UIWorldMapStagePanel popup = Game.Find<UIMainWorldMapPanel>()._UIWorldMapStagePanel;
		Game.Run(5f);
		Assert.True(popup.gameObject.activeSelf);		// the reveal: dungeon 1 cleared, dungeon 2 open
		Assert.True(popup._DungeonListNode.FindChild("Dungeon1/Clear").gameObject.activeSelf);
		Assert.False(popup._DungeonListNode.FindChild("Dungeon2/Lock").gameObject.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void QuitByTheMenu_OrLoseTheBattle_BackToTheLobbyWithNothingKept()
	{
		ToLobbySkipped();
		User user = Game.User;
		ClearStories(19);
		int gold = user.Gold;
		EnterStory(20).OnClickMenu();
		Game.Find<UIBattleMenuPanel>().OnClickExit();
		UIConfirm confirm = Game.Find<UIConfirm>();
		Assert.Equal(DataManager.GetGameText("txt_stagequit"), confirm._DescLabel.text);
		confirm.OnClickOk();
		Assert.True(Game.RunUntil(() => Engine.ActiveSceneName == "sc_game" && Game.Lobby != null, 20f));
		Assert.Equal(1f, Time.timeScale);

		UIBattlePanel panel = EnterStory(20);		// level 1 heroes against level 40 monsters
		Play(() => StageManager.Inst.GetStageState() == eStageState.StageFail);
		Assert.True(Game.RunUntil(() => panel._StageReserveEventBtnNode.activeSelf, 10f));
		panel.OnClickReserveEvent();
		Assert.True(Game.RunUntil(() => Engine.ActiveSceneName == "sc_game" && Game.Lobby != null, 20f));
		Assert.Equal(19, user.ClearLastStageID);
		Assert.Equal(0, user.ClearLastStageDungeonCount);
		Assert.Equal(gold, user.Gold);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void TreasureBox_OpensForStamina_OrShowsTheNoStaminaTweenAndThePotion_ThenEscape()
	{
		ToLobbySkipped();
		User user = Game.User;
		ClearStories(10);
		Strengthen();
		user.RequestAcquireItem(4, 2);		// stamina potions (+10), one usable in a ruin
		UIBattlePanel panel = EnterRuin(0);
		bool opened = false;
		Play(() => opened, box =>
		{
			if (StageManager.Inst.GetStageState() != eStageState.DungeonSuccess)
			{
				box.OnClickCancel();		// a room's box: left
				return;
			}
			user.Stamina = 0;		// the box of the first clear (bronze)
			box.OnClickCallBack();
			Assert.True(box._StaminaHelpMsgAlphaTween.gameObject.activeSelf);
			Assert.True(box._CancelNode.activeSelf);
			Assert.Equal("1", box._PotionNode.FindChild("PotionCount_4").GetComponent<UILabel>().text);
			box.OnClickStaminaPotion();
			Assert.Equal(10, user.Stamina);
			Assert.Equal(1, user.GetItemCount(4));
			Assert.Equal("0", box._PotionNode.FindChild("PotionCount_4").GetComponent<UILabel>().text);
			box.OnClickCallBack();
			Assert.False(box._CancelNode.activeSelf);
			Assert.Equal(10 - Config.BRONZE_TREASUREBOX_CONSUME_STAMINA, user.Stamina);
			opened = true;
		});
		Assert.True(Game.RunUntil(() => panel._DungeonClearMenuNode.activeSelf, 10f));
		Assert.Null(Game.Find<UITreasureBoxPanel>());
		RewardInfo loot = StageManager.Inst.GetRewardInfo();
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
		ToLobbySkipped();
		User user = Game.User;
		ClearStories(10);
		Strengthen();
		UIBattlePanel panel = EnterRuin(0);
		List<eTreasureType> boxes = new List<eTreasureType>();
		for (int dungeon = 2011; dungeon <= 2013; ++dungeon)
		{
			Assert.Equal(dungeon, StageManager.Inst.DungeonDataID);
			Play(() => panel._DungeonClearMenuNode.activeSelf || Game.Find<UIRewardPanel>() != null, box =>
			{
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
			});
			if (dungeon < 2013)
				panel.OnClickNextDungeon();
		}
		Assert.Equal(new[] { eTreasureType.Bronze, eTreasureType.Silver, eTreasureType.Gold }, boxes);
		Assert.True(user.IsClearStageRuin(1));
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
