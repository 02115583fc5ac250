/*
 * tests of the lobby shop that drive its panels through their click handlers. Each test reaches
 * the shop through ToShop, opens a tab, picks goods with Item, answers the buy confirm box and
 * runs game time with Game.Run where the result needs it. It then checks the user's Lua, gold,
 * items, units and cards against the labels that show them. The asserts take the user to start
 * with 5000 Lua and no gold. Each test ends by checking that Engine.ExceptionCount is zero.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

// the shop from the lobby's shop button
public class ShopTests
{
	[Fact]
	public void Gatcha_LuaAndLua10_DrawCardsFromThePool()
	{
		UIMainShopPanel shop = ToShop();
		UIShopGatchaTab tab = shop._GatchaTab;
		User user = Game.User;
		int left = user.GetAcquiableGatchaLeftCount();
		Assert.Equal("Left: " + left, tab._LuaGatchaLeftCountLabel.text);
		// the ten-draw label divides with integers, so 47 levels left would show "Left: 4".
		Assert.Equal("Left: " + left / 10, tab._Lua10GatchaLeftCountLabel.text);

		tab.OnClickLuaGatcha();
		Assert.Equal("100", shop._UIGatchaBuyConfirm._CostValueLabel.text);
		shop._UIGatchaBuyConfirm.OnClickBuy();
		// a second of game time is run before the balance and reward are read.
		Game.Run(1f);
		// one draw costs 100: 5000 - 100 = 4900.
		Assert.Equal(4900, user.Lua);
		Assert.Equal("4900", Game.Lobby._LuaLabel.text);
		Assert.Equal("Left: " + (left - 1), tab._LuaGatchaLeftCountLabel.text);
		Assert.True(tab._GatchaRewardHolder.activeInHierarchy);
		Assert.NotEqual("", tab._GatchaRewardCardName.text);
		tab.OnClickGatchaRewardConfirm();
		Assert.False(tab._RewardNode.activeSelf);

		tab.OnClickLua10Gatcha();
		shop._UIGatchaBuyConfirm.OnClickBuy();
		Game.Run(1f);
		// the ten-draw costs 900 (4900 to 4000) and takes ten levels, so the count is left - 1 -
		// 10 = left - 11.
		Assert.Equal(4000, user.Lua);
		Assert.Equal(left - 11, user.GetAcquiableGatchaLeftCount());
		Assert.Equal("Left: " + (left - 11), tab._LuaGatchaLeftCountLabel.text);
		Assert.True(tab._10GatchaRewardHolder.activeInHierarchy);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void Gatcha_IsRefused_WithoutGold_OrWhenThePoolHasFewerLevelsLeftThanTheDraw()
	{
		UIMainShopPanel shop = ToShop();
		UIShopGatchaTab tab = shop._GatchaTab;
		User user = Game.User;

		tab.OnClickGoldGatcha();
		shop._UIGatchaBuyConfirm.OnClickBuy();
		// the user starts with no gold, so the gold draw is refused and no reward opens.
		AssertTold("Not enough funds.");
		Assert.Equal(0, user.Gold);
		Assert.False(tab._RewardNode.activeSelf);

		// every gatcha card at max level but one new card at level 5: 5 levels left in the pool
		bool first = true;
		// the first gatcha card the user lacks gets level 5 and every other gatcha card gets max
		// level; with A owned and B not, A goes to max, B to 5, first turns false and the rest go
		// to max.
		foreach (KeyValuePair<int, DTSkillCard> pair in DataManager.GetDTSkillCardList())
		{
			if (!pair.Value.IsGatchaCard)
				continue;
			bool leaveFive = first && user.GetSkillCard(pair.Key) == null;
			user.RequestAcquireSkillCard(pair.Key, leaveFive ? 5 : SkillCard.MAX_SKILL_CARD_LEVEL);
			first &= !leaveFive;
		}
		// leaving the gatcha tab and coming back makes it show the new counts.
		shop.OnClickExpendTab();
		shop.OnClickGatchaTab();
		Assert.Equal("Left: 5", tab._LuaGatchaLeftCountLabel.text);
		// 5 / 10 is 0 in integer division.
		Assert.Equal("Left: 0", tab._Lua10GatchaLeftCountLabel.text);

		// a ten-draw with only 5 levels left is refused with no charge, no reward and no confirm
		// box.
		tab.OnClickLua10Gatcha();
		shop._UIGatchaBuyConfirm.OnClickBuy();
		Game.Run(1f);
		Assert.Equal(5000, user.Lua);
		Assert.False(tab._RewardNode.activeSelf);
		Assert.Null(Game.Find<UIConfirm>());

		// a single draw still works here, taking the count from 5 to 4.
		tab.OnClickLuaGatcha();
		shop._UIGatchaBuyConfirm.OnClickBuy();
		Game.Run(1f);
		Assert.Equal(4900, user.Lua);
		Assert.Equal("Left: 4", tab._LuaGatchaLeftCountLabel.text);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void Expendables_BuyOneToTenStatuesForLua_PotionsForGoldAreRefusedWithoutGold()
	{
		UIMainShopPanel shop = ToShop();
		shop.OnClickExpendTab();
		UIShopExpendTab tab = shop._ExpendTab;
		UIExpendBuyConfirm confirm = shop._UIExpendBuyConfirm;
		User user = Game.User;

		tab.OnClickStatueTab();
		tab.OnClickBuy(Item(tab._Grid, 33)._ClickUIAction);
		Assert.Equal("1", confirm._GoodsBuyCountLabel.text);
		// twelve presses from 1 stop at 10, and 10 cost 500, so one statue costs 50.
		for (int i = 0; i < 12; ++i)
			confirm.OnClickIncreaseGoods();
		Assert.Equal("10", confirm._GoodsBuyCountLabel.text);
		Assert.Equal("500", confirm._CostValueLabel.text);
		// seven presses from 10 leave 3, which cost 150.
		for (int i = 0; i < 7; ++i)
			confirm.OnClickDecreaseGoods();
		Assert.Equal("150", confirm._CostValueLabel.text);
		confirm.OnClickBuy();
		Game.Run(0.1f);
		// 5000 - 150 = 4850, and item 103 holds the 3 statues.
		Assert.Equal(4850, user.Lua);
		Assert.Equal(3, user.GetItemCount(103));
		Assert.False(confirm.gameObject.activeSelf);
		Assert.True(shop._BuyFinishNode.activeSelf);

		tab.OnClickPotionTab();
		// goods 21 is paid in gold, which the user lacks, so item 1 stays at 0.
		tab.OnClickBuy(Item(tab._Grid, 21)._ClickUIAction);
		confirm.OnClickBuy();
		AssertTold("Not enough funds.");
		Assert.Equal(0, user.GetItemCount(1));
		Assert.Equal(4850, user.Lua);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void Packages_DeliverTheHeroAndTheCardPack_OnceOnlyGoodsShowAsBought()
	{
		UIMainShopPanel shop = ToShop();
		shop.OnClickPackageTab();
		UIShopPackageTab tab = shop._PackageTab;
		UIShopBuyConfirm confirm = shop._UIShopBuyConfirm;
		User user = Game.User;

		// goods 42 costs 1500 Lua and gives unit 4: 5000 - 1500 = 3500.
		UIShopItem garon = Item(tab._Grid, 42);
		Assert.Equal("1500", garon._CostValueLabel.text);
		tab.OnClickBuy(garon._ClickUIAction);
		confirm.OnClickBuy();
		Assert.Equal(3500, user.Lua);
		Assert.NotNull(user.GetUnit(4));
		Assert.Equal(DataManager.GetDTUnit(4).Icon, Game.Find<UIGetUnitPanel>()._UnitIcon.spriteName);
		Game.Run(1f);
		Assert.Null(Game.Find<UIGetUnitPanel>());
		Assert.False(garon._BuyBtn.activeSelf);
		Assert.True(garon._BuyFinishBtn.activeSelf);
		// a second buy of the same package takes no Lua.
		tab.OnClickBuy(garon._ClickUIAction);
		confirm.OnClickBuy();
		Assert.Equal(3500, user.Lua);

		tab.OnClickCardTab();
		// goods 51 costs 300: 3500 - 3200.
		tab.OnClickBuy(Item(tab._Grid, 51)._ClickUIAction);
		confirm.OnClickBuy();
		Assert.Equal(3200, user.Lua);
		UIGetCardPanel cards = Game.Find<UIGetCardPanel>();
		int[] pack = DataManager.GetDTGoods(51).RewardCardList;
		// card holder i shows card i of the goods' reward list.
		for (int i = 0; i < pack.Length; ++i)
		{
			Assert.NotNull(user.GetSkillCard(pack[i]));
			Assert.Equal(DataManager.GetDTSkillCard(pack[i]).CardName, cards._SkillCardHolderList[i].cardNameLabel.text);
		}
		Game.Run(1f);
		Assert.Null(Game.Find<UIGetCardPanel>());
		Assert.True(Item(tab._Grid, 51)._BuyFinishBtn.activeSelf);

		// goods 52 is refused for lack of funds.
		tab.OnClickBuy(Item(tab._Grid, 52)._ClickUIAction);
		confirm.OnClickBuy();
		AssertTold("Not enough funds.");
		Assert.Equal(0, Engine.ExceptionCount);
	}

	[Fact]
	public void Charge_TheStoreAnswersUnpaid_NothingIsDelivered_GoldForLuaIs()
	{
		UIMainShopPanel shop = ToShop();
		shop.OnClickChargeTab();
		UIShopChargeTab tab = shop._ChargeTab;
		UIShopBuyConfirm confirm = shop._UIShopBuyConfirm;
		User user = Game.User;

		UIShopItem lua100 = Item(tab._Grid, 1);
		// goods 1 shows a store price, not a Lua cost.
		Assert.Equal("₩1,200", lua100._CostIOSValue.text);
		tab.OnClickBuy(lua100._ClickUIAction);
		Assert.Equal("₩1,200", confirm._CostIOSValueLabel.text);
		// without a paid answer from the store, no Lua is added and the finish node stays hidden.
		confirm.OnClickBuy();
		AssertTold("The purchase was not completed.");
		Assert.Equal(5000, user.Lua);
		Assert.False(shop._BuyFinishNode.activeSelf);

		// the product is marked paid, so the same buy now adds 100 Lua: 5000 to 5100.
		AppStore.SetPaidForTest("lostkeeper.lua.100");
		tab.OnClickBuy(lua100._ClickUIAction);
		confirm.OnClickBuy();
		Assert.Equal(5100, user.Lua);
		Assert.True(shop._BuyFinishNode.activeSelf);

		tab.OnClickGoldTab();
		// goods 11 trades 50 Lua for 1000 gold.
		tab.OnClickBuy(Item(tab._Grid, 11)._ClickUIAction);
		confirm.OnClickBuy();
		Assert.Equal(5050, user.Lua);
		Assert.Equal(1000, user.Gold);
		Assert.Equal("1000", Game.Lobby._GoldLabel.text);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// from the start to the shop, out of the tutorial (whose overlay would cover the shop button)
	static UIMainShopPanel ToShop()
	{
		Game.ToLobbySkippingTutorial().OnClickShop();
		// a tenth of a second of game time lets the shop panel open before it is looked up.
		Game.Run(0.1f);
		UIMainShopPanel shop = Game.Find<UIMainShopPanel>();
		Assert.NotNull(shop);
		return shop;
	}

	// the shown shop item of that goods
	static UIShopItem Item(UIGrid grid, int goodsId)
	{
		// only active items count, so hidden items in the grid are skipped. With no match it
		// returns null, and the caller then fails when it reads the item.
		foreach (UIShopItem item in grid.GetComponentsInChildren<UIShopItem>())
		{
			if (item.gameObject.activeSelf && item.GetGoodsDataID() == goodsId)
				return item;
		}
		return null;
	}

	// the confirm box tells the player; its button closes it
	static void AssertTold(string text)
	{
		// the box must be open with exactly this text, and once confirmed no box may be left.
		UIConfirm box = Game.Find<UIConfirm>();
		Assert.NotNull(box);
		Assert.Equal(text, box._DescLabel.text);
		box.OnClickConfirm();
		Assert.Null(Game.Find<UIConfirm>());
	}
}
