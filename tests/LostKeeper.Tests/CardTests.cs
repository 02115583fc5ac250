/*
 * Drives the lobby's card panel, its upgrade popups and the card book through their handlers, then
 * checks the user's equip lists, cards, items, gold and Lua and the labels the panels show. Each
 * test reaches the lobby through Game.ToLobbySkippingTutorial, which creates a new save folder, so
 * no state carries from one test to the next. The helpers build drag infos, find slots and
 * carousel nodes by child name, and swipe the carousel until a given card is centred.
 * AssertConfirm checks the confirm popup's text and then dismisses it.
 */
using UnityEngine;
using Xunit;

// skill cards and the card book from the lobby
public class CardTests
{
	// a drag of a UIAction as it reaches the panel: from a point to a point on the screen
	static UIActionDragInfo Drag(UIAction action, float dx, float dy)
	{
		// The start point is fixed at (200, 400), so only the deltas set the direction: dx -150 is
		// a leftward swipe and dy -200 is a downward pull off the carousel. Game.Over sets only
		// dragPos, so its dragStartPos stays at zero.
		Vector3 start = new Vector3(200f, 400f, 0f);
		return new UIActionDragInfo { uiAction = action, dragStartPos = start, dragPos = start + new Vector3(dx, dy, 0f) };
	}

	static Transform Slot(UIMainCardPanel panel, int index)
	{
		// Slot children are named from one, so index 0 finds "Slot1" and index 4 finds "Slot5".
		return panel._EquipCardNode.transform.FindChild("Slot" + (index + 1));
	}

	static UIMainCardPanel OpenCardPanel()
	{
		// The half-second run gives the card panel time to open before Find looks it up. Find
		// returns null if it is not yet there.
		Game.ToLobbySkippingTutorial().OnClickCard();
		Game.Run(0.5f);
		return Game.Find<UIMainCardPanel>();
	}

	// the carousel's center card: the UIAction of its frame
	static UIAction CenterCard(UIMainCardPanel panel)
	{
		// The card node's name stays fixed while the card shown in it changes with the carousel.
		// The first test therefore reuses the returned UIAction after swiping and still reads the
		// new centre card through it.
		return panel._CardImageNode.transform.FindChild("BigHeroCard_3").FindChild("HeroFrame").GetComponent<UIAction>();
	}

	static string CenterCardName(UIMainCardPanel panel)
	{
		// CardName is a sibling of HeroFrame under the same card node.
		return CenterCard(panel).transform.parent.FindChild("CardName").GetComponent<UILabel>().text;
	}

	// swipes the carousel left until the card is at its center
	static void SwipeTo(UIMainCardPanel panel, int cardId)
	{
		UIAction carousel = panel._CardImageNode.GetComponent<UIAction>();
		// A card already in the centre takes no swipe. The loop stops after five swipes, so a card
		// that never reaches the centre fails the assertion below rather than looping forever.
		for (int i = 0; i < 5 && CenterCardName(panel) != DataManager.GetDTSkillCard(cardId).CardName; ++i)
		{
			// Both the drag and its completion are sent, as a real swipe sends them.
			panel.OnDragCallBack(Drag(carousel, -150f, 0f));
			panel.OnDragCompleteCallBack(Drag(carousel, -150f, 0f));
		}
		Assert.Equal(DataManager.GetDTSkillCard(cardId).CardName, CenterCardName(panel));
	}

	static UICardItem Item(UICardCombinationMaterialSelectPopUp select, string icon)
	{
		// Returns the first grid item whose icon sprite matches, or null when no item in the grid
		// shows that icon.
		foreach (UICardItem item in select._Grid.GetComponentsInChildren<UICardItem>())
		{
			if (item._Icon.spriteName == icon)
				return item;
		}
		return null;
	}

	static void AssertConfirm(string textKey)
	{
		// Find returns null when no confirm is open, so a missing popup fails here. Confirming
		// afterwards leaves no popup open for the next step.
		UIConfirm confirm = Game.Find<UIConfirm>();
		Assert.Equal(DataManager.GetGameText(textKey), confirm._DescLabel.text);
		confirm.OnClickConfirm();
	}

	/// <summary>
	/// Covers one unit's equip paths in order: the auto-equip at start, all-unequip, dropping the
	/// centre card on a slot, auto-equip again, a slot-to-slot swap, a drag off the slots, then a
	/// switch of unit and the help pages.
	/// </summary>
	[Fact]
	public void EquipCards_DragToSlots_SwapUnequip_AutoAndAllUnequip_Help()
	{
		UIMainCardPanel panel = OpenCardPanel();
		Assert.Equal(eTutorialStep.None, Game.User.GetTutorialStep());
		Unit unit = Game.User.GetUnit(1);	// the first unit (Fire) is selected; its cards 18, 16, 31 were auto-equipped
		// The list has five entries, one per slot, with 0 marking an empty slot.
		Assert.Equal(new[] { 18, 16, 31, 0, 0 }, unit.GetEquipSkillCardList());
		UISprite slot1 = Slot(panel, 0).FindChild("SmallCard").GetComponent<UISprite>();
		Assert.True(slot1.enabled);
		Assert.Equal("icon_card_018", slot1.spriteName);

		// the center card of the carousel is equipped: dragging it down does not pick it up
		UIAction center = CenterCard(panel);
		// The cursor stays hidden because card 18 is equipped. The completion is still sent so the
		// panel ends the drag it began.
		panel.OnDragCallBack(Drag(center, 0f, -200f));
		Assert.False(panel._DragCursor.activeSelf);
		panel.OnDragCompleteCallBack(Drag(center, 0f, -200f));

		panel.OnClickAllUnEquipCard();
		Assert.Equal(new[] { 0, 0, 0, 0, 0 }, unit.GetEquipSkillCardList());
		Assert.False(slot1.enabled);
		// Unequipping also clears the card's own link to its unit, so GetEquipUnitDataId returns
		// 0.
		Assert.Equal(0, Game.User.GetSkillCard(16).GetEquipUnitDataId());

		// the center card (18) is dragged down and let go over slot 5
		panel.OnDragCallBack(Drag(center, 0f, -200f));
		// Over drops at slot 5's screen point, so card 18 lands in list index 4.
		panel.OnDragCompleteCallBack(Game.Over(center, Slot(panel, 4)));
		Assert.Equal(new[] { 0, 0, 0, 0, 18 }, unit.GetEquipSkillCardList());

		// swipe the carousel left twice: card 31 comes to the center
		SwipeTo(panel, 31);
		// The position counter is one-based: the third card of the carousel shows "3".
		Assert.Equal("3", panel._CardScrollCurCountLabel.text);
		Assert.Equal(DataManager.GetDTSkillCard(31).CardName, CenterCardName(panel));

		// drag it down and let it go over slot 3
		panel.OnDragCallBack(Drag(center, 0f, -200f));
		// Card 31 is not equipped at this point, so this drag shows the cursor with its icon,
		// unlike the earlier drag of card 18.
		Assert.True(panel._DragCursor.activeSelf);
		Assert.Equal("icon_card_031", panel._DragCursor.GetComponent<UISprite>().spriteName);
		panel.OnDragCompleteCallBack(Game.Over(center, Slot(panel, 2)));
		Assert.False(panel._DragCursor.activeSelf);
		Assert.Equal(new[] { 0, 0, 31, 0, 18 }, unit.GetEquipSkillCardList());
		// After the drop, the centre card node shows its equipped marker.
		Assert.True(center.transform.parent.FindChild("HeroCondition").FindChild("txt_batched").gameObject.activeSelf);

		// Auto-equip gives back the starting list, 18, 16 and 31 in slots 1 to 3, regardless of
		// what was placed by hand before.
		panel.OnClickAutoEquipCard();
		Assert.Equal(new[] { 18, 16, 31, 0, 0 }, unit.GetEquipSkillCardList());

		// drag slot 1 over slot 2 (swaps), then slot 2 off the slots (unequips)
		UIAction slotAction1 = Slot(panel, 0).GetComponent<UIAction>(), slotAction2 = Slot(panel, 1).GetComponent<UIAction>();
		// Slot drags go through the card-icon callbacks, not the carousel ones.
		panel.OnDragCardIconCallBack(Game.Over(slotAction1, Slot(panel, 1)));
		Assert.True(panel._DragCursor.activeSelf);
		panel.OnDragCardIconCompleteCallBack(Game.Over(slotAction1, Slot(panel, 1)));
		// A drop on an occupied slot swaps the two cards, so 18, 16 becomes 16, 18.
		Assert.Equal(new[] { 16, 18, 31, 0, 0 }, unit.GetEquipSkillCardList());
		// The drop point lies 300 above the fixed start. The test expects slot 2 to empty and card
		// 18 to lose its unit link.
		panel.OnDragCardIconCallBack(Drag(slotAction2, 0f, 300f));
		panel.OnDragCardIconCompleteCallBack(Drag(slotAction2, 0f, 300f));
		Assert.Equal(new[] { 16, 0, 31, 0, 0 }, unit.GetEquipSkillCardList());
		Assert.Equal(0, Game.User.GetSkillCard(18).GetEquipUnitDataId());
		Assert.Equal("icon_card_016", slot1.spriteName);
		Assert.False(Slot(panel, 1).FindChild("SmallCard").GetComponent<UISprite>().enabled);
		Assert.False(panel._DragCursor.activeSelf);

		// the second hero (unit 3, Wood) shows its own card and slots
		panel.OnClickUnitIcon(panel._UnitNode.transform.FindChild("Hero2").GetComponent<UIAction>());
		// Hero2 in the unit row is unit 3. Its centre card and the same slot1 sprite now show card
		// 8.
		Assert.Equal(DataManager.GetDTSkillCard(8).CardName, CenterCardName(panel));
		Assert.Equal("icon_card_008", slot1.spriteName);

		panel.OnClickTip();
		Game.Run(0.5f);
		UIHelpCardPanel help = Game.Find<UIHelpCardPanel>();
		Assert.Equal("1", help._CurPageLabel.text);
		help.OnClickTipNext();
		Assert.Equal("2", help._CurPageLabel.text);
		// ExceptionCount must still be 0, so no frame of the whole flow logged an exception.
		Assert.Equal(0, Engine.ExceptionCount);
	}

	/// <summary>
	/// Awakens card 16 from the hold popup. Two refusals come first, each shown as a confirm: one
	/// for missing pieces, then one for missing gold. The success replaces 16 with 56 both in the
	/// user's cards and in unit 1's slot.
	/// </summary>
	[Fact]
	public void AwakeCard_FromTheCardInfo_TakesPiecesAndGold()
	{
		UIMainCardPanel panel = OpenCardPanel();
		User user = Game.User;
		SwipeTo(panel, 16);

		// hold the center card (16, equipped on unit 1): its info, then its awaken button
		panel.OnHoldCard(CenterCard(panel));
		// The hold opens the card info popup. Its awaken button closes that popup and shows the
		// awake tab of the panel's upgrade popup.
		Game.Run(0.5f);
		UICardInfoPopUpPanel info = Game.Find<UICardInfoPopUpPanel>();
		Assert.Equal(DataManager.GetDTSkillCard(16).CardName, info._CardNameLabel.text);
		info.OnClickAwakeCard();
		Game.Run(0.5f);
		Assert.Null(Game.Find<UICardInfoPopUpPanel>());
		UICardAwakeTab awake = panel._UiCardUpgradePopUp._UICardAwakeTab;
		Assert.True(awake.gameObject.activeInHierarchy);
		Assert.Equal("3000", awake._NeedGoldLabel.text);	// DTSkillCardAwakeMaterial 1: 5 pieces 201 + 3000 gold

		// With neither pieces nor gold the text is txt_lackpiece, so pieces are checked before
		// gold.
		awake.OnClickAwake();
		AssertConfirm("txt_lackpiece");
		user.RequestAcquireItem(201, 5);
		awake.OnClickAwake();
		AssertConfirm("txt_lackfund");
		user.Gold = 3000;
		awake.OnClickAwake();

		// The awakening takes exactly its cost: gold goes from 3000 to 0, the five 201 pieces go
		// to none, and card 16 leaves the user's cards.
		Assert.Null(user.GetSkillCard(16));
		Assert.NotNull(user.GetSkillCard(56));
		Assert.Equal(0, user.Gold);
		Assert.Equal(0, user.GetItemCount(201));
		// Index 1 is slot 2, where card 16 was auto-equipped, so the awakened card keeps that
		// slot.
		Assert.Equal(56, user.GetUnit(1).GetEquipSkillCardList()[1]);
		Assert.True(awake._AwakeHolder.activeSelf);
		Assert.Equal(DataManager.GetDTSkillCard(56).CardName, awake._AwakeCardNameLabel.text);
		Assert.Equal(DataManager.GetDTSkillCard(56).CardName, CenterCardName(panel));
		Assert.Equal("0", Game.Lobby._GoldLabel.text);

		// a later copy of the original card raises the awakened one
		user.RequestAcquireSkillCard(16, 1, true);
		// The new copy is not added as card 16. The test expects it to raise card 56 to level 2
		// instead.
		Assert.Null(user.GetSkillCard(16));
		Assert.Equal(2, user.GetSkillCard(56).GetLevel());
		Assert.Equal(0, Engine.ExceptionCount);
	}

	/// <summary>
	/// Combines main card 16 with a material card. Card 31 is refused because it is equipped, and
	/// the combination is refused for lack of gold. With the cost plus 5 gold, card 16 gets passive
	/// 117 at level 1, card 17 is consumed and 5 gold remain.
	/// </summary>
	[Fact]
	public void CombineCards_MainCardGainsTheMaterialsPassive_ForGold()
	{
		UIMainCardPanel panel = OpenCardPanel();
		User user = Game.User;
		user.RequestAcquireSkillCard(17, 1, true);	// a Fire card that is not equipped; 31 is equipped on unit 1
		SwipeTo(panel, 16);

		// OnClickCardAwake opens the upgrade popup for the centre card; the combination tab then
		// names card 16 as the main card.
		panel.OnClickCardAwake();	// the center card, 16
		panel._UiCardUpgradePopUp.OnClickCombinationTab();
		UICardCombinationTab tab = panel._UiCardUpgradePopUp._UICardCombinationTab;
		Assert.True(tab.gameObject.activeInHierarchy);
		Assert.Equal(DataManager.GetDTSkillCard(16).CardName, tab._MainCardNameLabel.text);
		tab.OnClickSelectMaterialCard();
		UICardCombinationMaterialSelectPopUp select = tab._UICardCombinationMaterialSelectPopUp;
		Assert.True(select.gameObject.activeSelf);
		UICardItem item17 = Item(select, "icon_card_017");
		UICardItem item31 = Item(select, "icon_card_031");
		Assert.True(item31._EquipConditionNode.activeSelf);

		// The select popup stays open and the tab keeps showing its select-material holder, so no
		// material was taken.
		select.OnClickSelectCard(item31.GetComponent<UIAction>());	// equipped: refused
		Assert.True(select.gameObject.activeSelf);
		Assert.True(tab._SelectMaterialHolder.activeSelf);
		select.OnClickSelectCard(item17.GetComponent<UIAction>());
		Assert.False(select.gameObject.activeSelf);
		Assert.Equal(DataManager.GetDTSkillCard(17).CardName, tab._MaterialCardNameLabel.text);
		// The cost label shows Config.CARD_COMBINATION_COST as plain integer text.
		Assert.Equal(Config.CARD_COMBINATION_COST.ToString(), tab._CostLabel.text);

		tab.OnClickCombination();
		AssertConfirm("txt_lackfund");
		Assert.Equal(0, user.GetSkillCard(16).GetCombinationPassiveSkillID());
		// Giving five gold above the cost shows that only the cost is taken, since exactly 5
		// remain afterwards.
		user.Gold = Config.CARD_COMBINATION_COST + 5;
		tab.OnClickCombination();

		SkillCard main = user.GetSkillCard(16);
		Assert.Equal(117, main.GetCombinationPassiveSkillID());
		Assert.Equal(1, main.GetCombinationPassiveSkillLevel());
		Assert.Null(user.GetSkillCard(17));
		Assert.Equal(5, user.Gold);
		UICardCombinationCompletePopUp complete = tab._UICardCombinationCompletePopUp;
		Assert.True(complete.gameObject.activeSelf);
		Assert.Equal(DataManager.GetDTPassiveSkill(117).Name, complete._MainCardAttachedPassiveNameLabel.text);
		// Hiding the complete popup also closes the whole upgrade popup.
		complete.OnClickHide();
		Assert.False(panel._UiCardUpgradePopUp.gameObject.activeSelf);
		Assert.Equal(0, Engine.ExceptionCount);
	}

	/// <summary>
	/// Book 3 pays its Lua reward exactly once. It pays nothing while a card is missing, pays once
	/// after the third card arrives, and pays nothing again after a restart that reloads the save.
	/// </summary>
	[Fact]
	public void CardBook_ClaimsACompleteSetOnce_HoldOpensTheCardInfo()
	{
		Game.ToLobbySkippingTutorial();
		User user = Game.User;
		user.RequestAcquireSkillCard(1, 1, true);	// book 3 (Water): cards 1, 2, 3, 100 Lua
		user.RequestAcquireSkillCard(2, 1, true);
		UICardBookPanel book = null;
		// The lambda runs three times: at first, after the book was closed, and after the restart.
		// Each run re-finds the panel, stores it in book for the later calls and returns grid
		// child "03", which is book 3.
		System.Func<UICardBookItem> openBook = () =>
		{
			Game.Find<UIMainHomePanel>().OnClickCardBook();
			Game.Run(0.5f);
			book = Game.Find<UICardBookPanel>();
			return book._Grid.transform.FindChild("03").GetComponent<UICardBookItem>();
		};
		UICardBookItem water = openBook();
		Assert.Equal(DataManager.GetDTCardBook(3).Name, water._NameLabel.text);
		// Owned cards show white icons and missing ones gray. The claim collider stays off until
		// the whole set is owned.
		Assert.Equal(Color.white, water._CardIconList[0].color);
		Assert.Equal(Color.gray, water._CardIconList[2].color);
		Assert.False(water._CompleteBtnCollider.enabled);
		book.OnClickComplete(water._ClickUIAction);	// not complete: nothing
		// 5000 is the starting Lua, so the click on the incomplete set changed nothing.
		Assert.Equal(5000, user.Lua);

		// hold an owned card: its info, without the awaken button; a missing card: nothing
		book.OnHoldCardIcon(water._CardIconList[2].GetComponent<UIAction>());
		// Holding the third icon, whose card is not yet owned, opens no info. Holding the first
		// icon shows card 1's info without the awaken button.
		Assert.Null(Game.Find<UICardInfoPopUpPanel>());
		book.OnHoldCardIcon(water._CardIconList[0].GetComponent<UIAction>());
		UICardInfoPopUpPanel info = Game.Find<UICardInfoPopUpPanel>();
		Assert.Equal(DataManager.GetDTSkillCard(1).CardName, info._CardNameLabel.text);
		Assert.False(info._AwakeBtn.activeSelf);
		info.OnClickCloseBtn();
		Game.Run(0.5f);
		book.OnClickClose();
		Game.Run(1f);

		user.RequestAcquireSkillCard(3, 1, true);
		water = openBook();
		Assert.True(water._CompleteBtnCollider.enabled);
		book.OnClickComplete(water._ClickUIAction);
		// The reward is 100 Lua: 5000 becomes 5100, and the lobby label follows at once.
		Assert.Equal(5100, user.Lua);
		Assert.Equal("5100", Game.Lobby._LuaLabel.text);
		Assert.True(water._FinishBtnNode.activeSelf);
		book.OnClickComplete(water._ClickUIAction);	// once only
		Assert.Equal(5100, user.Lua);

		// and once only after the next start too (the save keeps the book)
		Application.Quit();
		// Quit and one frame, then Restart and Start, replay a close and relaunch on the same
		// device. Restart keeps SaveFolder, so the claim must come back from the save.
		Engine.Frame();
		Game.Restart();
		Game.Start();
		Assert.True(Game.RunUntil(() => Game.Lobby != null && Game.Lobby.gameObject.activeInHierarchy, 60f));
		water = openBook();
		Assert.True(water._FinishBtnNode.activeSelf);
		book.OnClickComplete(water._ClickUIAction);
		// Game.User is read again because Restart cleared the World singleton and the lobby loaded
		// a new user.
		Assert.Equal(5100, Game.User.Lua);
		Assert.Equal(0, Engine.ExceptionCount);
	}
}
