/*
 * Drives the lobby's home panel and the option, achievement, language, Google Play and tip panels
 * it opens, advancing time with Game.Run and finding live panels with Game.Find. The checks cover
 * UI labels, the user's Lua, the sound sources and the files the game writes under
 * Game.SaveFolder. Each test starts from the local NewDevice, which resets the device and reloads
 * the game data's texts, and then reaches the lobby with Game.ToLobby. Options are read back from
 * the saved option file through ReadOptionFile, and achievement rows are picked by id through
 * Item. Every test ends by checking that the engine counted no exception.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// achievements, options, language, the Google Play menu and the tips from the lobby's home panel
public class OptionsTests
{
	[Fact]
	public void Achievement_PlayRaisesProgress_ClaimGivesTheTiersLua_AndReportsToGooglePlay()
	{
		NewDevice();
		// The account is set before the lobby opens, so the later report lands in the
		// googleplay/keeper folder that the end of the test reads.
		GooglePlayGames.PlayGamesPlatform.DeviceAccount = "keeper";
		UIMainPanel lobby = Game.ToLobby();
		Game.Find<UIMainHomePanel>().OnClickAchievement();
		Game.Run(0.5f);
		UIAchievementPanel panel = Game.Find<UIAchievementPanel>();
		// Row 7 is the achievement the Lua gacha drives; its label shows progress over the current
		// tier's goal, 0 of 1 before any gacha.
		UIAchievementItem gacha = Item(panel, 7);
		Assert.Equal("( 0 / 1 )", gacha._ValueLabel.text);
		Assert.False(gacha._CompleteBtnCollider.enabled);
		int lua = Game.User.Lua;
		// Claiming a row that isn't complete must pay nothing, so Lua is compared with the value
		// read before the click.
		panel.OnClickComplete(gacha._OnClickUIAction);
		Assert.Equal(lua, Game.User.Lua);
		panel.OnClickClose();

		lobby.OnClickShop();
		Game.Run(0.5f);
		Game.Find<UIShopGatchaTab>().OnClickLuaGatcha();
		Game.Find<UIGatchaBuyConfirm>().OnClickBuy();
		Game.Run(5f);
		// Lua is read again after the purchase, because the gacha itself spent some.
		lua = Game.User.Lua;
		lobby.OnClickHome();
		Game.Run(0.5f);
		// The home panel's new-achievement node lights once a tier can be claimed.
		Assert.True(Game.Find<UIMainHomePanel>()._HasNewAchievementNode.activeSelf);
		Game.Find<UIMainHomePanel>().OnClickAchievement();
		Game.Run(0.5f);
		panel = Game.Find<UIAchievementPanel>();
		gacha = Item(panel, 7);
		Assert.Equal("( 1 / 1 )", gacha._ValueLabel.text);
		Assert.True(gacha._CompleteBtnCollider.enabled);
		Assert.Equal("10", gacha._RewardLuaLabel.text);
		// After the claim the row moves to its next tier: the first rank icon lights, the reward
		// rises from 10 to 20 Lua and the goal from 1 to 10, while the progress of 1 carries over.
		panel.OnClickComplete(gacha._OnClickUIAction);
		Game.Run(0.5f);
		Assert.Equal(lua + 10, Game.User.Lua);
		Assert.True(gacha._RankIconList[0].enabled);
		Assert.Equal("20", gacha._RewardLuaLabel.text);
		Assert.Equal("( 1 / 10 )", gacha._ValueLabel.text);
		Assert.Equal("( 1 / 1 )", Item(panel, 21)._ValueLabel.text);
		// The Google Play layer writes the reported steps per account under
		// SaveFolder/googleplay/<account>; the JSON must hold one step for this achievement's key.
		string google = File.ReadAllText(Path.Combine(Game.SaveFolder, "googleplay", "keeper", "achievements.json"));
		Assert.Contains("\"CgkIlk_lostkeeper_ach_07\":{\"Steps\":1", google);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void Options_SwitchesAndSlidersAreWrittenAndApplied_CreditsAndLinks()
	{
		NewDevice();
		Game.ToLobby();
		UIMainHomePanel home = Game.Find<UIMainHomePanel>();
		home.OnClickGameOption();
		UIGameOptionPanel panel = Game.Find<UIGameOptionPanel>();
		// Each switch colours its chosen sprite white and the other gray.
		panel.OnClickStoryRepeatOn();
		Assert.Equal(Color.white, panel._StoryRepeatOnSprite.color);
		Assert.Equal(Color.gray, panel._StoryRepeatOffSprite.color);
		// Setting a scroll bar's value alone applies nothing; the change callback is called as the
		// UI would. A value of 1 is the top story speed, shown as 5.
		panel._StorySpeedScrollBar.value = 1f;
		panel.OnChangedStorySpeedValue();
		Assert.Equal("5", panel._StorySpeedCurValueLabel.text);
		panel.OnClickUserSkillDisplayOff();
		Assert.Equal(Color.white, panel._UserSkillDisplayOffSprite.color);
		// Volumes are labelled in percent (0.2 shows as "20") while the audio sources get the
		// fraction itself, compared to three decimals.
		panel._BgmVolumeScrollBar.value = 0.2f;
		panel.OnChangedBgmVolumeValue();
		panel._EffectVolumeScrollBar.value = 0.8f;
		panel.OnChangedEffectVolumeValue();
		Assert.Equal("20", panel._BgmVolumeCurValueLabel.text);
		Assert.Equal("80", panel._EffectVolumeCurValueLabel.text);
		Transform sound = SoundManager.Inst.transform;
		Assert.Equal(0.2f, sound.FindChild("bgmAudioSource").GetComponent<AudioSource>().volume, 3);
		Assert.Equal(0.8f, sound.FindChild("AudioSource").GetComponent<AudioSource>().volume, 3);
		panel.OnClickGameTipDisplayOff();
		// Terms and customer only open links; they are called so that any exception they raise
		// shows in Engine.ExceptionCount.
		panel.OnClickTerms();
		panel.OnClickCustomer();

		// The credits hide the lobby while open; closing them shows it again and the credit panel
		// is gone half a second later.
		panel.OnClickCredit();
		UICreditPanel credit = Game.Find<UICreditPanel>();
		Assert.False(Game.Lobby.gameObject.activeSelf);
		credit.OnClickClose();
		Game.Run(0.5f);
		Assert.True(Game.Lobby.gameObject.activeSelf);
		Assert.Null(Game.Find<UICreditPanel>());

		panel.OnClickClose();
		// Four seconds pass before the option file is read; the tip node is already hidden because
		// the tip display was switched off.
		Game.Run(4f);
		Assert.Null(Game.Find<UIGameOptionPanel>());
		Assert.False(home._TipNode.activeSelf);
		string json = ReadOptionFile();
		// These Contains checks depend on the file's exact format, with a space after each colon.
		Assert.Contains("\"storyRepeatOn\": true", json);
		Assert.Contains("\"storySpeed\": 5", json);
		Assert.Contains("\"userSkillDisplayOn\": false", json);
		Assert.Contains("\"gameTipDisplayOn\": false", json);
		Assert.Contains("\"bgmVolumeValue\": 20", json);
		Assert.Contains("\"effectVolumeValue\": 80", json);

		// the next start reads them
		Game.Restart();
		Game.Start();
		// The restart boots through the login flow again; RunUntil waits up to 60 s for the lobby.
		Assert.True(Game.RunUntil(() => Game.Lobby != null, 60f));
		Game.Run(0.5f);
		Assert.Equal(0.2f, SoundManager.Inst.transform.FindChild("bgmAudioSource").GetComponent<AudioSource>().volume, 3);
		Assert.False(Game.Find<UIMainHomePanel>()._TipNode.activeSelf);
		Assert.Equal(5, GameOption.Inst.GetOptionData().storySpeed);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void Language_AnotherReloadsTheTextsThroughItsScene_TheSameOnlyCloses()
	{
		NewDevice();
		Game.ToLobby();
		// In English the tip holds no Hangul syllables; Korean tells which language's texts are
		// loaded.
		Assert.False(Korean(Game.Find<UIMainHomePanel>()._TipTextLabel.text));
		Game.Find<UIMainHomePanel>().OnClickGameOption();
		UIGameOptionPanel panel = Game.Find<UIGameOptionPanel>();
		Assert.Equal("English", panel._LanguageTextLabel.text);
		panel.OnClickLanguage();
		Assert.True(panel._LanguageChoiceNode.activeSelf);
		// Choosing the language already set only closes the chooser; the game stays in sc_game
		// with no reload.
		panel.OnSelectLanguageEN();
		Game.Run(0.5f);
		Assert.False(panel._LanguageChoiceNode.activeSelf);
		Assert.Equal("sc_game", Engine.ActiveSceneName);

		panel.OnClickLanguage();
		// Another language passes through sc_changelanguage and back to the lobby, reloading the
		// texts; languageType 0 is then written to the option file.
		panel.OnSelectLanguageKR();
		Assert.True(Game.RunUntil(() => Engine.ActiveSceneName == "sc_changelanguage"));
		Assert.True(Game.RunUntil(() => Game.Lobby != null && Game.Lobby.gameObject.activeInHierarchy));
		Game.Run(0.5f);
		Assert.True(Korean(Game.Find<UIMainHomePanel>()._TipTextLabel.text));
		Assert.Equal("게임을 종료하시겠습니까?", DataManager.GetGameText("txt_lobbyquit"));
		Assert.Contains("\"languageType\": 0", ReadOptionFile());
		Game.Find<UIMainHomePanel>().OnClickGameOption();
		panel = Game.Find<UIGameOptionPanel>();
		Assert.Equal("한국어", panel._LanguageTextLabel.text);
		panel.OnClickClose();
		Game.Find<UIMainHomePanel>().OnClickAchievement();
		Assert.Equal("모험가", Item(Game.Find<UIAchievementPanel>(), 1)._NameLabel.text);
		Game.Find<UIAchievementPanel>().OnClickClose();
		Game.Find<UIMainHomePanel>().OnClickGameOption();
		panel = Game.Find<UIGameOptionPanel>();

		panel.OnClickLanguage();
		panel.OnSelectLanguageEN();
		Assert.True(Game.RunUntil(() => Engine.ActiveSceneName == "sc_changelanguage"));
		Assert.True(Game.RunUntil(() => Game.Lobby != null && Game.Lobby.gameObject.activeInHierarchy));
		Game.Run(0.5f);
		Assert.False(Korean(Game.Find<UIMainHomePanel>()._TipTextLabel.text));
		// Back in English, the unit table's names are English again, so the data tables are
		// reloaded as well as the game texts.
		Assert.Equal("Sera", DataManager.GetDTUnit(1).UnitName);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void GoogleMenu_FailedSignInCloses_ThenSignsIn_SavesToTheCloudAndLoadsItBack()
	{
		NewDevice();
		Game.ToLobby();
		UIMainHomePanel home = Game.Find<UIMainHomePanel>();
		// With no device account the sign-in fails: no menu panel opens, a confirm shows the
		// failure text and input stays unblocked.
		home.OnClickGoogleMenu();
		Game.Run(0.5f);
		Assert.Null(Game.Find<UIGoogleMenuPanel>());
		Assert.Equal(DataManager.GetGameText("txt_loginfail_googleplay"), Game.Find<UIConfirm>()._DescLabel.text);
		Assert.False(InputManager.Inst.IsBlockInput());
		Game.Find<UIConfirm>().OnClickConfirm();

		GooglePlayGames.PlayGamesPlatform.DeviceAccount = "keeper";
		home.OnClickGoogleMenu();
		Game.Run(0.5f);
		UIGoogleMenuPanel panel = Game.Find<UIGoogleMenuPanel>();
		Assert.False(InputManager.Inst.IsBlockInput());
		Assert.True(LoginManager.Inst.IsLogin());
		panel.OnClickAchievement();
		panel.OnClickLeaderBoard();
		User user = Game.User;
		int lua = user.Lua, gears = user.GetGearList().Count;
		// Loading before any cloud save has been made fails and leaves Lua as it was.
		panel.OnClickLoadCloud();
		Game.Find<UIConfirm>().OnClickOk();
		Game.Run(0.5f);
		Assert.Equal(DataManager.GetGameText("txt_LoadCloudFail"), panel._SaveDescLabel.text);
		Assert.True(panel._SavePopupBtnNode.activeSelf);
		Assert.Equal(lua, user.Lua);
		// A save asks for confirmation first, then writes savefile.bytes under the account's
		// folder.
		panel.OnClickSaveCloud();
		Assert.Equal(DataManager.GetGameText("txt_SaveCloudPopup"), Game.Find<UIConfirm>()._DescLabel.text);
		Game.Find<UIConfirm>().OnClickOk();
		Game.Run(0.5f);
		Assert.True(panel._SavePopupNode.activeSelf);
		Assert.True(panel._SavePopupBtnNode.activeSelf);
		Assert.Equal(DataManager.GetGameText("txt_SaveCloudOk"), panel._SaveDescLabel.text);
		Assert.False(InputManager.Inst.IsBlockInput());
		Assert.True(File.Exists(Path.Combine(Game.SaveFolder, "googleplay", "keeper", "saves", "savefile.bytes")));
		panel.OnClickCloseSaveCloudPopup();
		Assert.False(panel._SavePopupNode.activeSelf);

		// Changes made after the save, an extra gear and 1000 less Lua, are undone by the load,
		// and the lobby's Lua label is refreshed.
		user.RequestAcquireGear(2);
		user.Lua -= 1000;
		panel.OnClickLoadCloud();
		Assert.Equal(DataManager.GetGameText("txt_LoadCloudPopup"), Game.Find<UIConfirm>()._DescLabel.text);
		Game.Find<UIConfirm>().OnClickOk();
		Game.Run(0.5f);
		Assert.Equal(DataManager.GetGameText("txt_LoadCloudOk"), panel._SaveDescLabel.text);
		Assert.False(InputManager.Inst.IsBlockInput());
		Assert.Equal(lua, Game.User.Lua);
		Assert.Equal(gears, Game.User.GetGearList().Count);
		Assert.Equal(lua.ToString(), Game.Lobby._LuaLabel.text);
		panel.OnClickClose();
		Game.Run(0.5f);
		Assert.Null(Game.Find<UIGoogleMenuPanel>());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void Tips_HoldTheHomeTip_ListsAllTips()
	{
		NewDevice();
		Game.ToLobby();
		Game.Find<UIMainHomePanel>().OnHoldTip();
		UIAllTipPanel panel = Game.Find<UIAllTipPanel>();
		// Tip labels are children named Tiptext followed by the tip id, holding the tip table's
		// texts; ids 1 and 30 are checked.
		Assert.Equal(DataManager.GetDTTip(1).Text, panel._TipNode.transform.FindChild("Tiptext1").GetComponent<UILabel>().text);
		Assert.Equal(DataManager.GetDTTip(30).Text, panel._TipNode.transform.FindChild("Tiptext30").GetComponent<UILabel>().text);
		panel.OnClickClose();
		Game.Run(0.5f);
		Assert.Null(Game.Find<UIAllTipPanel>());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// a new device (or a restart) is a new app process, but the user (World) and the options (GameOption) are
	// statics of the test process that Game.NewDevice and Game.Restart leave as the last test left them
	static void NewDevice()
	{
		Game.NewDevice();
		DataManager.LoadGameData(); // the texts of the data that this process loaded once: in English as the options
	}

	/// <summary>
	/// The Unicode block Hangul Syllables matches any composed Korean syllable.
	/// </summary>
	static bool Korean(string text) { return System.Text.RegularExpressions.Regex.IsMatch(text, @"\p{IsHangulSyllables}"); }

	static string ReadOptionFile()
	{
		// BinaryReader.ReadString reads one length-prefixed string, the JSON of the options in
		// data3.bytes.
		using (BinaryReader reader = new BinaryReader(File.OpenRead(Path.Combine(Game.SaveFolder, "data3.bytes"))))
			return reader.ReadString();
	}

	/// <summary>
	/// A linear search over the panel's rows; it returns null when no row has the id, and a caller
	/// reading a field from that null fails with a NullReferenceException.
	/// </summary>
	static UIAchievementItem Item(UIAchievementPanel panel, int id)
	{
		foreach (UIAchievementItem item in panel.GetComponentsInChildren<UIAchievementItem>())
		{
			if (item._AchievementId == id)
				return item;
		}
		return null;
	}
}
