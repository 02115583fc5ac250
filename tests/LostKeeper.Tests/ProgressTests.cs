/*
 * Plays the game's progression from the tutorial to the epilogue with simulated frames, and checks
 * the user's state, the active scene and the UI panels. Tests start from the local NewDevice,
 * which also drops the static World, and reach the lobby with Game.ToLobby. ClearStages records
 * stage wins directly on the User instead of fighting them. The ruin tests open the explore panel
 * from the world map, drag heroes onto ruins with Drop, and age a running expedition with
 * MoveExploreStartBack, which reloads the User from edited save data. Every test ends by checking
 * that the engine counted no exception.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

// progress: the tutorial and the prolog's skip, the ruin expedition, the hard-mode special reward, the stories,
// the epilogue and the credits
public class ProgressTests
{
	[Fact]
	public void Tutorial_NewPlayerGoesFromStepStartThroughTheTutorialDungeonToCardHelp()
	{
		NewDevice();
		Game.ToLobby();
		// The skill values are set before any fight, so the tutorial battles' skills have a play
		// time and a hit.
		SkillPrefab();
		UnityEngine.Random.InitState(1);	// the boss fight of two level 1 heroes goes one way every run
		Assert.Equal(eTutorialStep.StepStart, Game.User.GetTutorialStep());

		List<eTutorialType> shown = new List<eTutorialType>();
		// Each pass runs half a second and answers whichever panel is up, until the tutorial step
		// reaches None; 400 passes bound the walk at 200 s of game time.
		for (int i = 0; i < 400 && Game.User.GetTutorialStep() != eTutorialStep.None; ++i)
		{
			Game.Run(0.5f);
			UITutorialPanel tutorial = Game.Find<UITutorialPanel>();
			UIStoryPanel story = Game.Find<UIStoryPanel>();
			UITreasureBoxPanel box = Game.Find<UITreasureBoxPanel>();
			UIRewardPanel reward = Game.Find<UIRewardPanel>();
			// An active indicator means the tutorial waits for its highlighted button; its type is
			// read from the private field and recorded before the click. The else-if order gives
			// the tutorial panel precedence over a story, a box or a reward.
			if (tutorial != null && tutorial._IndicatorNode.activeSelf)
			{
				shown.Add(Field<eTutorialType>(tutorial, "_curTutorialType"));
				tutorial.OnClickTutorial();
			}
			else if (tutorial != null)
				tutorial.OnClickTalkPass();
			else if (story != null)
				story.OnClickPass();
			else if (box != null)
				box.OnClickCallBack();
			else if (reward != null)
				reward.OnClickClose();
			else if (tutorial == null && Game.Find<UIBattlePanel>() != null && Game.Find<UIBattlePanel>()._ExploreNode.activeSelf && i % 4 == 3)
				Game.Find<UIBattlePanel>().OnClickMoveForward();	// after the ambush the player walks on by himself
		}

		Assert.Equal(eTutorialStep.None, Game.User.GetTutorialStep());
		Assert.Equal("sc_game", Engine.ActiveSceneName);
		List<eTutorialType> expected = new List<eTutorialType>();
		// The shown types must match every enum value from StageSelect1 to CardHelp, each once and
		// in that order.
		for (eTutorialType t = eTutorialType.StageSelect1; t <= eTutorialType.CardHelp; ++t)
			expected.Add(t);
		Assert.Equal(expected, shown);
		Assert.Equal(1, Game.User.ClearLastStageID);	// stage 1 is the one tutorial dungeon
		Assert.NotNull(Game.User.GetGearByDataId(21));	// the tutorial treasure
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void PrologSkip_TakesTheFourHotSpotsInOrder_AndTheSaveKeepsTheSkip()
	{
		NewDevice();
		Game.Start();
		Assert.True(Game.RunUntil(() => Game.Find<UIIntroPanel>() != null, 30f));
		UIIntroPanel intro = Game.Find<UIIntroPanel>();
		// A wrong hotspot starts the sequence over, so after 1, 3 and 4 the scene is still the
		// prolog.
		intro.OnClickSkip1();
		intro.OnClickSkip3();		// out of order: starts over
		intro.OnClickSkip4();
		Game.Run(1f);
		Assert.Equal(LoginScene.PROLOG_SCENE_NAME, Engine.ActiveSceneName);
		intro.OnClickSkip1();
		intro.OnClickSkip2();
		intro.OnClickSkip3();
		intro.OnClickSkip4();
		Assert.True(Game.RunUntil(() => Game.Lobby != null && Game.Lobby.gameObject.activeInHierarchy, 60f));
		Assert.True(Game.User.IsSkipTutorial());
		Assert.Equal(eTutorialStep.None, Game.User.GetTutorialStep());
		Assert.Null(Game.Find<UITutorialPanel>());
		Assert.Equal(1, PlayerPrefs.GetInt("Prolog"));

		// a player with no progress gets the tutorial again on the next start, unless he skipped it
		Application.Quit();
		Engine.Frame();
		Game.Restart();
		Game.Start();
		Assert.True(Game.RunUntil(() => Game.Lobby != null, 60f));
		Assert.True(Game.User.IsSkipTutorial());
		Assert.Equal(eTutorialStep.None, Game.User.GetTutorialStep());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void Expedition_SendsAHeroFor12Hours_FinishedEarlyForLua_OrFreeAtTheEnd()
	{
		NewDevice();
		UIMainPanel lobby = Game.ToLobby();
		User user = Game.User;
		ClearStages(30, eStageGrade.Normal);	// ruins 201 and 202 open after stages 10 and 30, hero 2 joined at stage 5
		UIWorldMapExplorePanel panel = OpenExplore(lobby);
		Transform ruin = panel._ExploreInfoListNode.transform.FindChild("Dungeon_1");
		UIAction go = Button(ruin, "Btn"), lua = Button(ruin, "Btn2"), free = Button(ruin, "ClearIcon");
		UIAction go2 = Button(panel._ExploreInfoListNode.transform.FindChild("Dungeon_2"), "Btn");

		Drop(panel, 1, 2);		// over ruin 202, then over ruin 201, where it stays
		Assert.True(go2.gameObject.activeSelf);
		Drop(panel, 0, 2);
		Game.Run(1.1f);
		Assert.True(go.gameObject.activeSelf);
		Assert.False(go2.gameObject.activeSelf);
		panel.OnClickExplore(go);
		Game.Run(1.1f);
		Assert.Equal("12:00", ruin.FindChild("Time").GetComponent<UILabel>().text);
		Assert.True(ruin.FindChild("Going").gameObject.activeSelf);
		Assert.True(lua.gameObject.activeSelf);

		// early, after 5 h: 300 - 5 x 25 Lua
		MoveExploreStartBack(5);
		// 12 h minus the 5 h moved back leaves 7 h, shown as 07:00; the Lua cost falls 25 per hour
		// from 300, to 175.
		Game.Run(1.1f);
		Assert.Equal("07:00", ruin.FindChild("Time").GetComponent<UILabel>().text);
		panel.OnClickLuaCompleteExplore(lua);
		Assert.Equal("175", panel._LuaCompleteCostLabel.text);
		// Exp is counted as exp plus level x 100000, so a level-up that resets exp still counts as
		// a rise.
		int luaBefore = user.Lua, exp = user.GetUnit(2).GetExp() + user.GetUnit(2).GetLevel() * 100000;
		panel.OnClickLuaCompleteExploreConfirm();
		Game.Run(3f);
		Assert.Equal(luaBefore - 175, user.Lua);
		Assert.Empty(user.GetExploreRuinStageInfoList());
		Assert.True(panel._RewardNode.activeSelf && panel._RewardCloseBtnNode.activeSelf);
		Assert.True(user.GetUnit(2).GetExp() + user.GetUnit(2).GetLevel() * 100000 > exp);
		int items = 0;
		user.GetItemList().ForEach(item => items += item.GetCount());
		Assert.Equal(5, items);
		panel.OnClickRewardCloseBtn();

		// again, free once the 12 h are over
		Drop(panel, 0, 2);
		panel.OnClickExplore(go);
		// Moving the start back 12 h ends the expedition: the free icon shows, the Lua button
		// hides, and finishing costs no Lua.
		MoveExploreStartBack(12);
		Game.Run(1.1f);
		Assert.True(free.gameObject.activeSelf);
		Assert.False(lua.gameObject.activeSelf);
		luaBefore = user.Lua;
		panel.OnClickCompleteExplore(free);
		Game.Run(3f);
		Assert.Equal(luaBefore, user.Lua);
		Assert.Empty(user.GetExploreRuinStageInfoList());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void Expedition_RefusesFormationAndAwayHeroes_EarlyFreeFinish_ShortLua_AndRestartsWhenTheClockGoesBack()
	{
		NewDevice();
		UIMainPanel lobby = Game.ToLobby();
		User user = Game.User;
		ClearStages(10, eStageGrade.Normal);
		UIWorldMapExplorePanel panel = OpenExplore(lobby);
		Transform ruin = panel._ExploreInfoListNode.transform.FindChild("Dungeon_1");
		Assert.False(panel._ExploreInfoListNode.transform.FindChild("Dungeon_2").gameObject.activeSelf);	// ruin 202: stage 30

		Drop(panel, 0, 1);		// in the formation
		Game.Run(1.1f);
		// Hero 1 stands in the formation, so dropping him on the ruin shows no start button.
		Assert.False(Button(ruin, "Btn").gameObject.activeSelf);
		Assert.False(user.CheckRequestExploreRuinStage(202, 2));
		Drop(panel, 0, 2);
		panel.OnClickExplore(Button(ruin, "Btn"));
		Assert.False(user.CanExploreUnit(2));	// already away
		Assert.False(user.CheckRequestExploreRuinStage(201, 4));

		panel.OnClickCompleteExplore(Button(ruin, "ClearIcon"));	// not over yet
		Assert.Single(user.GetExploreRuinStageInfoList());

		// A negative shift puts the start 3 h in the future; the time left resets to the full
		// 43200 s (12 h) and the Lua cost to 300.
		MoveExploreStartBack(-3);			// the clock went back: the 12 h start again
		Assert.Equal(43200, user.GetExploreRuinStageLeftSecond(201));
		Assert.Equal(300, user.GetLuaCompleteCostExploreRuinStage(201));

		// The User is reloaded from its own save data with 299 Lua, one short of the 300 cost; the
		// label turns gray and the confirm leaves Lua, the expedition and the confirm node
		// unchanged.
		SaveData data = SBehaviourSingleton<GameManager>.Inst.MakeSaveData();
		data.Lua = 299;
		user.InitialzieUser(data);
		Game.Run(1.1f);
		panel.OnClickLuaCompleteExplore(Button(ruin, "Btn2"));
		Assert.Equal(Color.gray, panel._LuaCompleteCostLabel.color);
		panel.OnClickLuaCompleteExploreConfirm();
		Assert.Equal(299, user.Lua);
		Assert.Single(user.GetExploreRuinStageInfoList());
		Assert.True(panel._LuaCompleteNode.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void HardSpecialReward_GoodsOrLua_OncePerReward()
	{
		NewDevice();
		UIMainPanel lobby = Game.ToLobby();
		User user = Game.User;
		ClearStages(60, eStageGrade.Normal);
		ClearStages(15, eStageGrade.Hard);
		UIMainWorldMapPanel map = OpenMap(lobby);
		Assert.True(map._HardStageSpeicalRewardNode.activeSelf);
		Assert.Equal("300", map._HardStageSpecialRewardLuaLabel.text);
		Assert.True(map._HardStageSpeicalRewardUnitOnImg.gameObject.activeSelf);

		int lua = user.Lua;
		// Taking the goods adds one item 103, records goods 61 as bought and costs no Lua; the
		// reward can't be claimed again and doesn't show on a reopened map.
		map.OnClickClearHardStageSpecialRewardUnit();
		Game.Run(1f);
		Assert.False(map._HardStageSpeicalRewardNode.activeSelf);
		Assert.Equal(1, user.GetItemCount(103));	// goods 61: a big statue
		Assert.True(user.IsBuyRecordedGoods(61));
		Assert.Equal(lua, user.Lua);
		Assert.False(user.CanReceiveClearHardStageSpeicalReward(1));
		Assert.False(OpenMap(lobby)._HardStageSpeicalRewardNode.activeSelf);

		// the second one, for Lua
		ClearStages(30, eStageGrade.Hard, 16);
		map = OpenMap(lobby);
		Assert.Equal("500", map._HardStageSpecialRewardLuaLabel.text);
		map.OnClickClearHardStageSpecialRewardLua();
		Game.Run(1f);
		Assert.Equal(lua + 500, user.Lua);
		// The lobby's Lua label is refreshed along with the user's Lua.
		Assert.Equal((lua + 500).ToString(), lobby._LuaLabel.text);
		Assert.False(user.CanReceiveClearHardStageSpeicalReward(2));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void HardSpecialReward_AlreadyBoughtGoods_LightsOnlyLua_AndRefusesTheGoods()
	{
		NewDevice();
		UIMainPanel lobby = Game.ToLobby();
		User user = Game.User;
		ClearStages(60, eStageGrade.Normal);
		ClearStages(15, eStageGrade.Hard);
		// Pushing goods 61 first records them as bought; reward 2 isn't claimable yet, since hard
		// stages 16 to 30 are not cleared.
		user.RequestPushGoodsReward(61, 1);
		Assert.False(user.CanReceiveClearHardStageSpeicalReward(2));
		UIMainWorldMapPanel map = OpenMap(lobby);
		Assert.True(map._HardStageSpeicalRewardUnitOffImg.gameObject.activeSelf);
		Assert.True(map._HardStageSpeicalRewardLuaOnImg.gameObject.activeSelf);
		Assert.False(map._HardStageSpeicalRewardUnitOnImg.gameObject.activeSelf);

		// The goods button changes nothing: the item count stays 1 and reward 1 stays claimable;
		// the call with false then pays its 300 Lua.
		map.OnClickClearHardStageSpecialRewardUnit();
		Assert.Equal(1, user.GetItemCount(103));
		Assert.True(user.CanReceiveClearHardStageSpeicalReward(1));	// still to claim, for Lua
		int lua = user.Lua;
		user.RequestReceiveClearHardStageSpeicalReward(1, false);
		Assert.Equal(lua + 300, user.Lua);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void Epilogue_AfterStage60_PlaysInsteadOfItsCloseStory_ThenTheCreditsAndTheLobby()
	{
		NewDevice();
		UIMainPanel lobby = Game.ToLobby();
		User user = Game.User;
		ClearStages(59, eStageGrade.Normal);
		// Dungeon 601 is recorded cleared first, so entering stage 60 leads into its dungeon 602.
		Assert.True(user.RequestClearStageDungeon(60, 601, eStageGrade.Normal));
		UIMainWorldMapPanel map = OpenMap(lobby);
		map.OnClickStage(Button(map._StageHolderNode, "Stage60"));
		Game.Run(0.5f);
		map._UIWorldMapStagePanel.OnClickEnter();
		Assert.True(Game.RunUntil(() => Game.Find<UIBattlePanel>() != null && StageManager.Inst.GetStageState() == eStageState.None, 30f));

		// the boss of dungeon 602 falls: what the battle's last kill plays
		UIBattlePanel battle = Game.Find<UIBattlePanel>();
		// The clear animation is started directly; its end brings the reward panel, with no close
		// story, and records stage 60 as cleared.
		battle.StartCoroutine(battle.PlayStageAnim(UIBattlePanel.StageAnimType.Dungeon_Clear));
		Assert.True(Game.RunUntil(() => Game.Find<UIRewardPanel>() != null, 30f));
		Assert.Null(Game.Find<UIStoryPanel>());
		Assert.Equal(60, user.ClearLastStageID);
		Game.Run(5f);
		Game.Find<UIRewardPanel>().OnClickClose();
		// Closing the reward loads sc_epilogue.
		Assert.True(Game.RunUntil(() => Engine.ActiveSceneName == "sc_epilogue", 30f));

		UIEpiloguePanel epilogue = Game.Find<UIEpiloguePanel>();
		Game.Run(0.2f);
		// The first line's speaker is story 6051's; the name sits in whichever side's dialog
		// holder is active.
		Assert.Equal(DataManager.GetDTStory(6051).SpeakerName, epilogue._LeftDialog.holder.activeSelf ? epilogue._LeftDialog.nameLabel.text : epilogue._RightDialog.nameLabel.text);
		// Passes every half second, at most 200 times, until the credits open; the ending label
		// then holds txt_epiloge3.
		for (int i = 0; i < 200 && Game.Find<UICreditPanel>() == null; ++i)
		{
			epilogue.OnClickPass();
			Game.Run(0.5f);
		}
		Assert.Equal(DataManager.GetGameText("txt_epiloge3"), epilogue._EndingLabel.text);
		UICreditPanel credits = Game.Find<UICreditPanel>();
		Assert.NotNull(credits);
		// Closing the credits returns to sc_game with the world map open.
		credits.OnClickClose();
		Assert.True(Game.RunUntil(() => Game.Find<UIMainWorldMapPanel>() != null, 30f));
		Assert.Equal("sc_game", Engine.ActiveSceneName);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void StoryPanel_TapCompletesTheLine_SkipPlaysTheRestByItself()
	{
		NewDevice();
		UIMainPanel lobby = Game.ToLobby();
		UIMainWorldMapPanel map = OpenMap(lobby);
		map.OnClickStage(Button(map._StageHolderNode, "Stage1"));
		Game.Run(0.5f);
		map._UIWorldMapStagePanel.OnClickEnter();
		Assert.True(Game.RunUntil(() => Game.Find<UIStoryPanel>() != null, 30f));
		UIStoryPanel story = Game.Find<UIStoryPanel>();
		Game.Run(0.1f);
		// Story 101 is the first line; 0.1 s in, its text isn't fully shown yet and the battle
		// panel is hidden behind the story.
		string line = DataManager.GetDTStory(101).Script;
		Assert.NotEqual(line, story._LeftDialog.talkLabel.text);
		Assert.False(StageManager.Inst.GetUIBattlePanel().gameObject.activeSelf);
		story.OnClickPass();
		Game.Run(0.1f);
		Assert.Equal(line, story._LeftDialog.talkLabel.text);
		Assert.True(story._LeftDialog.nextIconNode.activeSelf);
		Game.Run(5f);
		Assert.NotNull(Game.Find<UIStoryPanel>());	// waits for a tap

		// Skip plays the remaining lines alone: the panel closes within 5 s, its last text is
		// story 103's and the battle panel shows.
		story.OnClickSkip();
		Assert.True(Game.RunUntil(() => Game.Find<UIStoryPanel>() == null, 5f));
		Assert.Equal(DataManager.GetDTStory(103).Script, story._LeftDialog.talkLabel.text);
		Assert.True(StageManager.Inst.GetUIBattlePanel().gameObject.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// a new device starts a new process: the static World (and its User) too, which Game.NewDevice keeps
	static void NewDevice()
	{
		Game.NewDevice();
		// Nulls the private static m_instance of SSingleton<World> through reflection, so the
		// World the last test left is dropped.
		typeof(SSingleton<World>).GetField("m_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
	}

	// the skill prefab's inspector values (the prefab is not in the repository): a 1 s skill that hits at 0.5 s
	static void SkillPrefab()
	{
		SkillTemplate skill = Resources.Load<GameObject>("skill/SkillTemplate").GetComponent<SkillTemplate>();
		skill._SkillPlayTime = 1f;
		skill._HitApplyInfoList = new[] { new SkillTemplate.HitApplyInfo { ApplyTime = 0.5f } };
	}

	// the stages won as a battle's end wins them; the new heroes were shown
	static void ClearStages(int lastStageID, eStageGrade grade, int firstStageID = 1)
	{
		User user = Game.User;
		// Every dungeon in the grade's list of each stage from first to last is recorded cleared,
		// and each request must succeed; DequeueAcquireNewUnit is then drained until it returns 0
		// or less.
		for (int id = firstStageID; id <= lastStageID; ++id)
		{
			DTStage dtStage = DataManager.GetDTStage(id);
			foreach (int dungeonID in grade == eStageGrade.Hard ? dtStage.HardDungeonIDList : dtStage.DungeonIDList)
				Assert.True(user.RequestClearStageDungeon(id, dungeonID, grade));
		}
		while (0 < user.DequeueAcquireNewUnit())
		{
		}
	}

	static UIMainWorldMapPanel OpenMap(UIMainPanel lobby)
	{
		// Home first, then Battle, with pauses, so the map opens the same way whichever tab was
		// up.
		lobby.OnClickHome();
		Game.Run(0.5f);
		lobby.OnClickBattle();
		Game.Run(1f);
		return Game.Find<UIMainWorldMapPanel>();
	}

	static UIWorldMapExplorePanel OpenExplore(UIMainPanel lobby)
	{
		UIMainWorldMapPanel map = OpenMap(lobby);
		Assert.True(map._ExploreBtnNode.activeSelf);
		map.OnClickExplore();
		Game.Run(1f);
		Assert.True(map._UIWorldMapExplorePanel.gameObject.activeInHierarchy);
		return map._UIWorldMapExplorePanel;
	}

	static UIAction Button(Transform parent, string name)
	{
		return parent.FindChild(name).gameObject.GetComponent<UIAction>();
	}

	// a hero dragged from the list and let go over a ruin: its place on the UI camera's screen
	static void Drop(UIWorldMapExplorePanel panel, int ruinIndex, int unitDataID)
	{
		// Hero icons are numbered by the unit's 1-based place in the user's unit list: a hero at
		// index 1 is HeroIcon2.
		UIAction hero = Button(panel._ExploreUnitListNode.transform, "HeroIcon" + (Game.User.GetUnitList().FindIndex(u => u.GetDataID() == unitDataID) + 1));
		Transform ruin = panel._ExploreInfoListNode.transform.FindChild("Dungeon_" + (ruinIndex + 1));
		// Game.Over builds drag info that puts the hero over the ruin; the panel then gets the
		// drag callback and the completion callback, as a drag and release would.
		UIActionDragInfo drag = Game.Over(hero, ruin);
		panel.OnDragCallBack(drag);
		panel.OnDragCompleteCallBack(drag);
	}

	// the expedition started hours ago: its start tick moved back through the save data
	static void MoveExploreStartBack(int hours)
	{
		SaveData data = SBehaviourSingleton<GameManager>.Inst.MakeSaveData();
		// Only the first expedition in the list is moved; its entry is copied out, its start tick
		// lowered (hours x TimeSpan.TicksPerHour) and written back before the User is reloaded
		// from the data.
		SaveData.ExploreRuinStageData explore = data.ExploreRuinStageDataList[0];
		explore.startTimeTick -= TimeSpan.FromHours(hours).Ticks;
		data.ExploreRuinStageDataList[0] = explore;
		Game.User.InitialzieUser(data);
	}

	static T Field<T>(object o, string name)
	{
		// Reads a private instance field through reflection; it throws if no field of that name
		// exists on the object's own type.
		return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
	}
}
