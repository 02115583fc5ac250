using System.Collections.Generic;
using UnityEngine;
using Xunit;

// the gear jobs (12-16) from the lobby's gear tab
public class GearTests
{
	// tap a gear slot, pick a gear in the select popup, equip it, unequip it; sort; hold = tooltip; help
	[Fact]
	public void EquipGear()
	{
		UIMainGearPanel panel = ToGearTab();
		Unit unit = Game.User.GetUnit(panel.GetSelectedUnitDataID());
		Game.User.RequestAcquireGear(2);
		Gear newGear = Game.User.GetGearByDataId(2);
		Gear oldGear = unit.GetEquipGear(eGearType.Weapon);

		panel.OnHoldGearIcon(Action(panel._GearNode, "Weapon/BlankCard"));
		UIGearTooltip tooltip = Game.Find<UIGearTooltip>();
		// Before the change, the tooltip shows the weapon already equipped.
		Assert.Equal(oldGear.GetDTGear().Icon, tooltip.transform.Find("GearInfo/GearCard").GetComponent<UISprite>().spriteName);
		panel.OnHoldOutGearIcon(Action(panel._GearNode, "Weapon/BlankCard"));

		panel.OnClickGearIcon(Action(panel._GearNode, "Weapon/BlankCard"));
		Game.Run(0.5f);
		UIGearSelectPopUp select = panel._UIGearSelectPopUp;
		Assert.True(select.gameObject.activeSelf);
		Assert.Equal(DataManager.GetGameText("txt_gear_weapon"), select._TitleLabel.text);

		// Index 2 is grid child "03".
		UIAction item = GridItem(select._Grid, 2);
		select.OnHoldGearIcon(item);
		Assert.NotNull(Game.Find<UIGearTooltip>());
		select.OnHoldOutGearIcon(item);
		// Unity destroys objects at the end of a frame, so the tooltip is gone only after running.
		Game.Run(0.1f);
		Assert.Null(Game.Find<UIGearTooltip>());

		select.OnClickGearItem(item);
		// Picking an unequipped gear lights the equip button.
		Assert.True(select._EquipEnableSprite.gameObject.activeSelf);
		select.OnClickEquipGear();
		Game.Run(0.5f);
		Assert.False(select.gameObject.activeSelf);
		Assert.Same(newGear, unit.GetEquipGear(eGearType.Weapon));
		Assert.Equal(unit.GetDataID(), newGear.GetEquipUnitDataId());
		// The replaced gear is freed, with 0 as its unit.
		Assert.Equal(0, oldGear.GetEquipUnitDataId());
		Assert.Equal(newGear.GetDTGear().Icon, panel._GearNode.Find("Weapon/GearCard/GearCard").GetComponent<UISprite>().spriteName);

		panel.OnClickGearIcon(Action(panel._GearNode, "Weapon/BlankCard"));
		Game.Run(0.5f);
		select.OnClickSortGrade();
		Assert.Equal(Color.white, select._SortGradeSprite.color);
		// The test expects item 01 after the grade sort to be the equipped gear, hence the unequip
		// button.
		select.OnClickGearItem(GridItem(select._Grid, 0));
		Assert.True(select._UnEquipEnableSprite.gameObject.activeSelf);
		select.OnClickUnEquipGear();
		Assert.Null(unit.GetEquipGear(eGearType.Weapon));
		Assert.Equal(0, newGear.GetEquipUnitDataId());
		select.OnClickHide();
		Game.Run(0.5f);
		Assert.False(panel._GearNode.Find("Weapon/GearCard").gameObject.activeSelf);
		panel.OnHoldGearIcon(Action(panel._GearNode, "Weapon/BlankCard"));		// the empty slot shows no tooltip
		Assert.Null(Game.Find<UIGearTooltip>());

		panel.OnClickTip();
		Game.Run(0.5f);
		UIHelpGearPanel help = Game.Find<UIHelpGearPanel>();
		Assert.NotNull(help);
		Assert.Equal("1", help._CurPageLabel.text);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// enchant for gold (refused without gold, then without essences), OK keeps; for Lua, Cancel rolls back
	// without refund; nothing past enchant 10
	[Fact]
	public void EnchantGear()
	{
		UIMainGearPanel panel = ToGearTab();
		User user = Game.User;
		Gear gear = user.GetUnit(panel.GetSelectedUnitDataID()).GetEquipGear(eGearType.Weapon);
		DTGear dtGear = gear.GetDTGear();
		// The level 0 row: the cost of the first enchant, 0 to 1.
		DTGearEnchant cost = DataManager.GetDTGearEnchant(dtGear.Rank, dtGear.Attribute, 0);
		// A fire essence cost is needed for the essence refusal below to happen.
		Assert.True(0 < cost.NeedFireEssence);

		panel.OnClickEnchant(Action(panel._GearNode, "Weapon/Btn/Btn_Upgrade"));
		Game.Run(0.5f);
		UIGearEnchantPopUp popup = panel._UIGearEnchantPopUp;
		Assert.True(popup.gameObject.activeSelf);
		popup.OnClickEnchant();
		// Gold is checked before essences, so with 0 gold the fund message comes first.
		AssertRefused("txt_lackfund");
		user.Gold = 100000;
		popup.OnClickEnchant();
		AssertRefused("txt_lackelement");
		Assert.Equal(0, gear.GetEnchantCount());

		user.EssenceFire = user.EssenceWater = user.EssenceWood = user.EssenceMetal = user.EssenceEarth = 1000;
		decimal main = gear.GetAddStatValue(0);
		popup.OnClickEnchant();
		Assert.True(popup._EnchantCompletePopUp.gameObject.activeSelf);
		popup._EnchantCompletePopUp.OnClickOk();
		Game.Run(0.5f);
		Assert.False(popup._EnchantCompletePopUp.gameObject.activeSelf);
		Assert.Equal(1, gear.GetEnchantCount());
		// The main stat rises with the enchant.
		Assert.True(main < gear.GetAddStatValue(0));
		Assert.Equal(100000 - cost.NeedGold, user.Gold);
		Assert.Equal(1000 - cost.NeedFireEssence, user.EssenceFire);
		Assert.Equal("+1", panel._GearNode.Find("Weapon/GearCard/upgradecount").GetComponent<UILabel>().text);
		Assert.Equal(user.EssenceFire.ToString(), panel._EssenceFireLabel.text);

		main = gear.GetAddStatValue(0);
		int lua = user.Lua;
		// The Lua enchant goes from 1 to 2, so it is priced by the level 1 row.
		DTGearEnchant cost1 = DataManager.GetDTGearEnchant(dtGear.Rank, dtGear.Attribute, 1);
		popup.OnClickLuaEnchant();
		Assert.Equal(2, gear.GetEnchantCount());
		// Cancel rolls back the count and the stat, but the Lua stays spent.
		popup._EnchantCompletePopUp.OnClickCancel();
		Assert.Equal(1, gear.GetEnchantCount());
		Assert.Equal(main, gear.GetAddStatValue(0));
		Assert.Equal(lua - cost1.NeedLua, user.Lua);

		// Each OK keeps one enchant, up to the maximum.
		while (!gear.IsMaxEnchant())
		{
			popup.OnClickEnchant();
			popup._EnchantCompletePopUp.OnClickOk();
		}
		int gold = user.Gold;
		// At enchant 10 neither button enchants or charges.
		popup.OnClickEnchant();
		popup.OnClickLuaEnchant();
		Assert.Equal(10, gear.GetEnchantCount());
		Assert.Equal(gold, user.Gold);
		Assert.False(popup._GoldEnchantEnableNode.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// a gear at enchant 10 is promoted to DTGear.PromotionOutputID at enchant 0; refusals; Cancel rolls back
	[Fact]
	public void PromoteGear()
	{
		UIMainGearPanel panel = ToGearTab();
		User user = Game.User;
		Gear gear = user.GetUnit(panel.GetSelectedUnitDataID()).GetEquipGear(eGearType.Weapon);
		DTGear dtGear = gear.GetDTGear();
		// EnchantToMax leaves every essence at 0 and the next line empties the gold, so both
		// refusals can be seen.
		EnchantToMax(gear);
		user.Gold = 0;
		// Reopened so the slot's buttons are drawn for enchant 10.
		panel = ReopenGearTab();
		Assert.True(panel._GearNode.Find("Weapon/Btn/Btn_Promote").gameObject.activeSelf);
		Assert.False(panel._GearNode.Find("Weapon/Btn/Btn_Upgrade").gameObject.activeSelf);

		panel.OnClickPromotion(Action(panel._GearNode, "Weapon/Btn/Btn_Promote"));
		Game.Run(0.5f);
		UIGearPromotionPopUp popup = panel._UIGearPromotionPopUp;
		Assert.True(popup.gameObject.activeSelf);
		popup.OnClickPromotion();
		AssertRefused("txt_lackfund");
		user.Gold = 100000;
		popup.OnClickPromotion();
		AssertRefused("txt_lackelement");
		Assert.Equal(dtGear.ID, gear.GetDataID());

		DTGearPromotion cost = DataManager.GetDTGearPromotion(dtGear.Rank, dtGear.Attribute);
		user.EssenceFire = user.EssenceWater = user.EssenceWood = user.EssenceMetal = user.EssenceEarth = 1000;
		popup.OnClickPromotion();
		Assert.True(popup._CompletePopUp.gameObject.activeSelf);
		// The promotion is applied before the complete popup shows; the popup's button decides
		// whether it stays.
		Assert.Equal(dtGear.PromotionOutputID, gear.GetDataID());
		Assert.Equal(0, gear.GetEnchantCount());
		// Cancel restores the data ID and enchant 10, but the gold and essences stay spent.
		popup._CompletePopUp.OnClickCancel();
		Game.Run(0.5f);
		Assert.False(popup._CompletePopUp.gameObject.activeSelf);
		Assert.Equal(dtGear.ID, gear.GetDataID());
		Assert.Equal(10, gear.GetEnchantCount());
		Assert.Equal(100000 - cost.NeedGold, user.Gold);
		Assert.Equal(1000 - cost.NeedFireEssence, user.EssenceFire);

		decimal main = gear.GetAddStatValue(0);
		popup.OnClickPromotion();
		popup._CompletePopUp.OnClickOk();
		Game.Run(0.5f);
		Assert.False(popup.gameObject.activeSelf);
		Assert.Equal(dtGear.PromotionOutputID, gear.GetDataID());
		Assert.Equal(0, gear.GetEnchantCount());
		// The main stat gains PromotionMainValue from the gear's row before promotion.
		Assert.Equal(main + (decimal)dtGear.PromotionMainValue, gear.GetAddStatValue(0));
		Assert.Equal(gear.GetDTGear().Icon, panel._GearNode.Find("Weapon/GearCard/GearCard").GetComponent<UISprite>().spriteName);
		// At enchant 0 the upgrade button is back.
		Assert.True(panel._GearNode.Find("Weapon/Btn/Btn_Upgrade").gameObject.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// a Master gear at enchant 10 composed with a Piece of its attribute (none owned: not selectable);
	// refused without gold; Cancel rolls back (gold and piece spent), OK makes it DTGear.ComposeOutputID
	[Fact]
	public void ComposeGear()
	{
		UIMainGearPanel panel = ToGearTab();
		User user = Game.User;
		Unit unit = user.GetUnit(panel.GetSelectedUnitDataID());
		user.RequestAcquireGear(16);
		Gear gear = user.GetGearByDataId(16);
		// Equipped by the gear's instance ID, not its data ID.
		unit.RequestEquipGear(gear.GetID());
		EnchantToMax(gear);
		user.Gold = 0;
		DTGear dtGear = gear.GetDTGear();
		panel = ReopenGearTab();
		Assert.True(panel._GearNode.Find("Weapon/Btn/Btn_Compose").gameObject.activeSelf);

		panel.OnClickCompose(Action(panel._GearNode, "Weapon/Btn/Btn_Compose"));
		Game.Run(0.5f);
		UIGearComposePopUp popup = panel._UIGearComposePopUp;
		UIGearComposeMaterialSelectPopUp select = popup._UIGearComposeMaterialSelectPopUp;
		Assert.True(popup.gameObject.activeSelf);
		popup.OnClickSelectComposeItem();
		Assert.True(select.gameObject.activeSelf);
		UIAction piece = Action(select.transform, "MonPiece1");
		Assert.Equal("0", select.transform.Find("MonPiece1/PieceCount").GetComponent<UILabel>().text);
		// With 0 pieces the pick is refused and the select popup stays open.
		select.OnClickSelect(piece);
		Assert.True(select.gameObject.activeSelf);
		select.OnClickCancel();

		// Two pieces: the cancelled compose spends one and the kept compose the other.
		user.RequestAcquireItem(201, 2);
		popup.OnClickSelectComposeItem();
		select.OnClickSelect(piece);
		Assert.False(select.gameObject.activeSelf);
		popup.OnClickCompose();
		AssertRefused("txt_lackfund");
		Assert.Equal(dtGear.ID, gear.GetDataID());

		// The compose cost row is keyed by the piece's GearCompose value.
		DTGearCompose cost = DataManager.GetDTGearCompose(DataManager.GetDTItem(201).GearCompose);
		user.Gold = 100000;
		popup.OnClickCompose();
		Assert.True(popup._CompletePopUp.gameObject.activeSelf);
		Assert.Equal(dtGear.ComposeOutputID, gear.GetDataID());
		Assert.Equal(0, gear.GetEnchantCount());
		popup._CompletePopUp.OnClickCancel();
		Game.Run(0.5f);
		Assert.Equal(dtGear.ID, gear.GetDataID());
		Assert.Equal(10, gear.GetEnchantCount());
		// Cancel also takes the piece off the gear, yet the gold and that piece stay spent.
		Assert.Equal(0, gear.GetEquipComposeItemID());
		Assert.Equal(100000 - cost.NeedGold, user.Gold);
		Assert.Equal(1, user.GetItemCount(201));

		popup.OnClickSelectComposeItem();
		select.OnClickSelect(piece);
		popup.OnClickCompose();
		popup._CompletePopUp.OnClickOk();
		Game.Run(0.5f);
		Assert.False(popup.gameObject.activeSelf);
		Assert.Equal(dtGear.ComposeOutputID, gear.GetDataID());
		Assert.Equal(201, gear.GetEquipComposeItemID());
		Assert.Equal(0, user.GetItemCount(201));
		Assert.Equal("+0", panel._GearNode.Find("Weapon/GearCard/upgradecount").GetComponent<UILabel>().text);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// a full gear inventory warns on entering a stage; "go to gear option" opens the option popup, which
	// lists the unequipped gears: sell them for DTGear.SellPrice, disassemble them for essences (refused without
	// the gold); an equipped gear is refused
	[Fact]
	public void SellAndDisassembleGear()
	{
		UIMainGearPanel panel = ToGearTab();
		User user = Game.User;
		// Every spare slot is filled so that entering a stage warns.
		while (0 < user.GetSpareGearInventorySlotCount())
		{
			user.RequestAcquireGear(2);
		}
		// The option grid is expected to hold all gears but five.
		int spare = user.GetGearList().Count - 5;

		Game.Lobby.OnClickBattle();
		Game.Run(1f);
		UIMainWorldMapPanel map = Game.Find<UIMainWorldMapPanel>();
		map.OnClickStage(Action(map._StageHolderNode, "Stage1"));
		Game.Run(0.5f);
		map._UIWorldMapStagePanel.OnClickEnter();
		UIInvenSlotWarningConfirm warning = map._UIWorldMapStagePanel._UIInvenSlotWarningConfirm;
		Assert.True(warning.gameObject.activeSelf);
		warning.OnClickGoToGearOption();
		Game.Run(0.5f);
		panel = Game.Find<UIMainGearPanel>();
		UIGearOptionPopUp option = panel._UIGearOptionPopUp;
		Assert.True(option.gameObject.activeSelf);
		// A full inventory reads n/n.
		Assert.Equal(string.Format("{0}/{0}", user.GetGearInventorySlotCount()), option._GearCountLabel.text);
		Assert.Equal(spare, option._Grid.transform.childCount);

		option.OnClickGearItem(GridItem(option._Grid, 0));
		option.OnClickGearItem(GridItem(option._Grid, 1));
		Assert.Equal("2", option._SelectCountLabel.text);
		// Two copies of gear 2, so twice its SellPrice.
		Assert.Equal((2 * DataManager.GetDTGear(2).SellPrice).ToString(), option._SellGoldLabel.text);
		int gold = user.Gold;
		option.OnClickSell();
		Game.Run(0.1f);
		Assert.Equal(gold + 2 * DataManager.GetDTGear(2).SellPrice, user.Gold);
		Assert.Equal(spare - 2, option._Grid.transform.childCount);
		Assert.Equal(user.Gold.ToString(), Game.Lobby._GoldLabel.text);

		// The row for a Normal Water gear at enchant 0. The test takes grid item 01 to be such a
		// gear.
		DTGearDisassemble dis = DataManager.GetDTGearDisassemble(eGearRank.Normal, eAttribute.Water, 0);
		// One gold short, so the first try is refused.
		user.Gold = dis.NeedGold - 1;
		option.OnClickGearItem(GridItem(option._Grid, 0));
		option.OnClickDisassemble();
		AssertRefused("txt_lackfund");
		user.Gold = dis.NeedGold;
		int water = user.EssenceWater, gears = user.GetGearList().Count;
		option.OnClickDisassemble();
		// The effect is there at once; the totals are read after a short run.
		Assert.NotNull(Game.Find<UIGearDisassembleEffect>());
		Game.Run(0.1f);
		// The gold was exactly the cost, so it ends at 0.
		Assert.Equal(0, user.Gold);
		Assert.Equal(water + dis.AcquireWaterEssence, user.EssenceWater);
		Assert.Equal(gears - 1, user.GetGearList().Count);
		Assert.Equal(user.EssenceWater.ToString(), panel._EssenceWaterLabel.text);

		long equipped = user.GetUnit(panel.GetSelectedUnitDataID()).GetEquipGear(eGearType.Weapon).GetID();
		user.Gold = 100000;
		// Both requests on an equipped gear are refused and spend nothing.
		Assert.False(user.RequestGearSell(new List<long> { equipped }));
		Assert.False(user.RequestGearDisassemble(new List<long> { equipped }));
		Assert.NotNull(user.GetGear(equipped));
		Assert.Equal(100000, user.Gold);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// from a new device to the lobby's gear tab, out of the tutorial (whose panel covers the lobby but the battle button)
	static UIMainGearPanel ToGearTab()
	{
		Game.ToLobbySkippingTutorial().OnClickGear();
		Game.Run(0.5f);
		UIMainGearPanel panel = Game.Find<UIMainGearPanel>();
		Assert.NotNull(panel);
		return panel;
	}

	// the lobby's gear tab again (after the user changed behind it)
	static UIMainGearPanel ReopenGearTab()
	{
		// Leaving the tab and coming back rebuilds the panel from the changed user.
		Game.Lobby.OnClickHome();
		Game.Lobby.OnClickGear();
		Game.Run(0.5f);
		return Game.Find<UIMainGearPanel>();
	}

	// enchant a gear to 10 (paid by the user)
	static void EnchantToMax(Gear gear)
	{
		User user = Game.User;
		user.Gold = 1000000;
		user.EssenceFire = user.EssenceWater = user.EssenceWood = user.EssenceMetal = user.EssenceEarth = 10000;
		// RequestEnchant returns false once refused, which ends the loop at the maximum. Each
		// success is kept through the confirm.
		while (gear.RequestEnchant(false))
		{
			gear.RequestEnchantConfirm();
		}
		Assert.True(gear.IsMaxEnchant());
		// Essences go back to 0 so the caller's refusals reach the essence check. The gold is left
		// for the caller to set.
		user.EssenceFire = user.EssenceWater = user.EssenceWood = user.EssenceMetal = user.EssenceEarth = 0;
	}

	// a refusal: the confirm box with that text; its button closes it
	static void AssertRefused(string textKey)
	{
		UIConfirm confirm = Game.Find<UIConfirm>();
		// A missing box fails here rather than with a NullReferenceException.
		Assert.NotNull(confirm);
		Assert.Equal(DataManager.GetGameText(textKey), confirm._DescLabel.text);
		confirm.OnClickConfirm();
	}

	// the UIAction of a node in a panel (what a tap on it sends)
	static UIAction Action(Transform node, string path)
	{
		return node.Find(path).gameObject.GetComponent<UIAction>();
	}

	static UIAction GridItem(UIGrid grid, int index)
	{
		// Grid children are named from "01": index 0 finds "01", index 2 finds "03".
		return grid.transform.Find(string.Format("{0:D2}", index + 1)).GetComponent<UIAction>();
	}
}
