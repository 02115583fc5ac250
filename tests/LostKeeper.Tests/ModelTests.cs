using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// the rules the jobs rest on: the save round trip and its keys, a unit's level-up, a property reset
public class ModelTests
{
	/// <summary>
	/// The GameManager singleton that writes, loads and lists the saves.
	/// </summary>
	static GameManager Manager { get { return SBehaviourSingleton<GameManager>.Inst; } }

	[Fact]
	public void TheSaveFile_GivesBackTheSameUser()
	{
		Game.NewDevice();
		Game.ToLobby();
		User user = Game.User;
		Unit unit = user.GetUnit(1);
		// From level 1, 300 exp pays 100 to reach level 2 and 150 to reach level 3, leaving 50.
		unit.RequestAcquireExp(300);
		unit.RequestConsumePropertyPoint(1, 0);
		user.RequestAcquireGear(2);
		Gear gear = user.GetGearList().Last();
		unit.RequestEquipGear(gear.GetID());
		// The gear's stats are copied now, so the check after loading compares against the values
		// before the save.
		decimal[] stats = gear.GetAddStatValueList().ToArray();
		user.RequestAcquireSkillCard(17, 3);
		unit.RequestEquipSkillCard(4, 17);
		user.RequestAcquireItem(1, 3);
		user.Gold = 4321;
		// The snapshot is taken before the write, so the load must bring back exactly this state.
		string saved = Snapshot();

		Manager.WriteSaveFile();
		// These changes come after the write, so the load must undo them: gold returns and gear 3
		// is gone.
		user.Gold = 0;
		user.RequestAcquireGear(3);
		Manager.LoadSaveFile();

		Assert.Equal(saved, Snapshot());
		Assert.Equal(4321, user.Gold);
		unit = user.GetUnit(1);
		Assert.Equal(3, unit.GetLevel());
		Assert.Equal(50, unit.GetExp());
		Assert.Equal(1, unit.GetUnitPropertyLevel(1, 0));
		Assert.Contains(gear.GetID(), unit.GetEquipGearList());
		Assert.Equal(stats, user.GetGear(gear.GetID()).GetAddStatValueList());
		Assert.Equal(1, user.GetGear(gear.GetID()).GetEquipUnitDataId());
		Assert.Equal(3, user.GetSkillCard(17).GetLevel());
		Assert.Equal(17, unit.GetEquipSkillCardList()[4]);
		Assert.Equal(3, user.GetItemCount(1));
		Assert.False(Engine.QuitRequested);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// signed out the save goes under the guest key only (its link to no account is ""); the first sign-in takes the
	// guest's game, saves under the account's key and mirrors it as the guest, and the guest's link keeps the
	// account's copy up to date after a sign-out
	[Fact]
	public void TheSaveKeys_GuestSignedOut_TheFirstSignInTakesTheGuestsGame_AccountAndGuestMirrorSignedIn()
	{
		// The sign-out in finally runs even when an assert fails, so later tests do not start
		// signed in.
		try
		{
			Game.NewDevice();
			Game.ToLobby();
			Game.User.Gold = 555;
			Manager.WriteSaveFile();
			Manager.WriteSaveFile();	// the second reads the guest's link back
			// Signed out, only the guest key exists.
			Assert.Equal(new[] { "lostkeeperguest" }, Manager.LoadSaveDataList().Keys.ToArray());

			// With a device account set, the next start signs in.
			GooglePlayGames.PlayGamesPlatform.DeviceAccount = "tester";
			Game.Restart();
			Game.Start();
			Assert.True(Game.RunUntil(() => Game.Lobby != null, 60f));
			Assert.Equal(555, Game.User.Gold);
			Manager.WriteSaveFile();
			Dictionary<string, string> saves = Manager.LoadSaveDataList();
			Assert.Equal(new[] { "lostkeeperguest", "tester" }, saves.Keys.OrderBy(k => k).ToArray());
			// Signed in, the guest entry mirrors the account's entry exactly.
			Assert.Equal(saves["tester"], saves["lostkeeperguest"]);
			Assert.Equal("tester", Saved(saves["tester"]).ConnectedAccountName);

			LoginManager.Inst.Logout();
			Game.User.Gold = 777;
			// After a sign-out, the write still reaches the account's entry.
			Manager.WriteSaveFile();
			saves = Manager.LoadSaveDataList();
			Assert.Equal(777, Saved(saves["tester"]).Gold);
			Assert.Equal(777, Saved(saves["lostkeeperguest"]).Gold);
			Assert.Equal(0, Engine.ExceptionCount);
		}
		finally
		{
			GooglePlayGames.PlayGamesPlatform.Instance.SignOut();
		}
	}

	// exp carries over the level boundaries; at the max level (no exp needed) the rest is dropped
	[Fact]
	public void AUnitLevelsUpAcrossLevels_AndStopsAtTheMaxLevel()
	{
		Game.NewDevice();
		Game.ToLobby();
		Unit unit = Game.User.GetUnit(1);

		// 99 exp is one short of level 1's 100.
		unit.RequestAcquireExp(99);
		Assert.Equal(1, unit.GetLevel());
		// 1 exp finishes level 1, 150 covers level 2, and 20 is left at level 3.
		unit.RequestAcquireExp(1 + 150 + 20);
		Assert.Equal(3, unit.GetLevel());
		Assert.Equal(20, unit.GetExp());
		unit.RequestAcquireExp(1000000);
		Assert.Equal(30, unit.GetLevel());
		Assert.Equal(0, unit.GetExp());
		Assert.Equal(0, Unit.GetUnitLevelUpNeedExp(30));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// a reset costs gold per used point: refused with too little gold (nothing changes), else the points come back
	[Fact]
	public void APropertyReset_IsRefusedWithoutTheGold_AndPaidWithIt()
	{
		Game.NewDevice();
		Game.ToLobby();
		User user = Game.User;
		Unit unit = user.GetUnit(1);
		// 100 exp reaches level 2, which gives a second property point.
		unit.RequestAcquireExp(100);
		// With no point spent there is nothing to reset.
		Assert.False(unit.CheckResetPropertyPoint());
		unit.RequestConsumePropertyPoint(1, 0);
		unit.RequestConsumePropertyPoint(2, 0);
		Assert.Equal(0, unit.GetLeftPropertyPoint());
		Assert.Equal(2 * Unit.RESET_PROPERTY_COST_PER_POINT, unit.GetResetPropertyCost());

		// One gold short of the price, the reset is refused and the gold is untouched.
		user.Gold = unit.GetResetPropertyCost() - 1;
		Assert.False(unit.CheckResetPropertyPoint());
		unit.RequestResetPropertyPoint();
		Assert.Equal(1, unit.GetUnitPropertyLevel(2, 0));
		Assert.Equal(unit.GetResetPropertyCost() - 1, user.Gold);

		user.Gold = 1000;
		Assert.True(unit.CheckResetPropertyPoint());
		unit.RequestResetPropertyPoint();
		Assert.Equal(0, unit.GetUnitPropertyLevel(1, 0));
		Assert.Equal(0, unit.GetUnitPropertyLevel(2, 0));
		Assert.Equal(2, unit.GetLeftPropertyPoint());
		Assert.Equal(1000 - 2 * Unit.RESET_PROPERTY_COST_PER_POINT, user.Gold);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// the save data as JSON, without the stamina clock (set to now on a load)
	static string Snapshot()
	{
		SaveData data = Manager.MakeSaveData();
		// The stamina clock is cleared because a load sets it to now, so two snapshots would
		// otherwise differ.
		data.LastChargeStaminaTimeTicks = 0;
		return JsonUtility.ToJson(data);
	}

	/// <summary>
	/// Each save list entry is encrypted JSON, decrypted here before parsing.
	/// </summary>
	static SaveData Saved(string cipher)
	{
		return JsonUtility.FromJson<SaveData>(Secure.Inst.Decrypt(cipher));
	}
}
