using System.IO;
using UnityEngine;
using Xunit;

// the start and the save through the Player's scenes
public class StartTests
{
	// the login scene waits at the access notice; its Next, typed at the Player's console as the README gives it,
	// asks for the permission check and the start goes on
	[Fact]
	public void NewSaveWaitsForTheAccessNotice_ThenGoesThroughTheProlog_ToTheLobbyWithTheFirstHeroes()
	{
		Game.NewDevice();
		Engine.LoadSceneNow(Scenes.First);
		Assert.True(Game.RunUntil(() => Game.Find<UIAccessPanel>() != null, 60f));
		// After 3 s more, the login scene is still waiting at the notice.
		Game.Run(3f);
		Assert.Equal("sc_login", Engine.ActiveSceneName);
		string log = Game.Capture(() => Player.Tap("UIAccessPanel.OnClickNext"));
		Assert.Contains("[OBB] RequestPermissionCheck", log);
		Assert.True(Game.RunUntil(() => Game.Lobby != null && Game.Lobby.gameObject.activeInHierarchy, 120f));

		Assert.Equal("sc_game", Engine.ActiveSceneName);
		Assert.Equal(1, PlayerPrefs.GetInt("Prolog"));
		// A new save starts with heroes 1 and 3 and 5000 Lua.
		Assert.NotNull(Game.User.GetUnit(1));
		Assert.NotNull(Game.User.GetUnit(3));
		Assert.Equal(5000, Game.User.Lua);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// the app leaving the screen writes the save without quitting
	[Fact]
	public void FocusLossWritesTheSave_AndTheNextStartLoadsIt()
	{
		Game.NewDevice();
		Game.ToLobby();
		User user = Game.User;
		user.RequestAcquireGear(2);
		int gold = user.Gold, lua = user.Lua, gears = user.GetGearList().Count, units = user.GetUnitList().Count;

		Engine.SetFocus(false);
		Engine.Frame();
		// Focus loss alone writes the save and asks for no quit.
		Assert.False(Engine.QuitRequested);
		Assert.True(File.Exists(Path.Combine(Game.SaveFolder, "data2.bytes")));

		Game.Restart();
		Game.Start();
		// Waiting for the prolog too means a save that wasn't loaded fails on the scene name
		// instead of timing out.
		Assert.True(Game.RunUntil(() => Engine.ActiveSceneName == LoginScene.PROLOG_SCENE_NAME || Game.Lobby != null, 60f));
		Assert.Equal("sc_game", Engine.ActiveSceneName);
		Assert.Equal(gold, Game.User.Gold);
		Assert.Equal(lua, Game.User.Lua);
		Assert.Equal(gears, Game.User.GetGearList().Count);
		Assert.Equal(units, Game.User.GetUnitList().Count);
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
