/*
 * Shows the shop's four gacha offers (Lua, Lua 10, Gold, Gold 10) with their costs and remaining
 * pull counts, and runs the purchase flow. Each click handler opens the shared buy confirm. When
 * the player confirms, its callback checks funds, requests the purchase and refreshes the labels.
 * It then starts a coroutine that plays the summon movie and fills the single or ten-card reward
 * view. _isPlayReward is set just before that coroutine and cleared at its end. While it is set,
 * no new purchase can start and the reward view cannot be closed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIShopGatchaTab : UIBase
{
    public UIMainShopPanel		_UIMainShopPanel;
                                
    public Transform			_LuaGatchaTran;
    public Transform			_Lua10GatchaTran;
    public Transform			_GoldGatchaTran;
    public Transform			_Gold10GatchaTran;

    public UILabel				_LuaGatchaCostLabel;
    public UILabel				_Lua10GatchaCostLabel;
    public UILabel				_GoldGatchaCostLabel;
    public UILabel				_Gold10GatchaCostLabel;

    public UILabel				_LuaGatchaLeftCountLabel;
    public UILabel				_Lua10GatchaLeftCountLabel;
    public UILabel				_GoldGatchaLeftCountLabel;	
    public UILabel				_Gold10GatchaLeftCountLabel;	
                                
    public GameObject			_RewardNode;
    public GameObject			_10GatchaRewardHolder;
    public GameObject			_GatchaRewardHolder;
    public UISprite[]			_10GatchaRewardIconList;
    public UILabel[]			_10GatchaRewardLevelList;
    public GameObject[]			_10GatchaRewardNewNodeList;
    public GameObject[]			_10GatchaRewardLevelupNodeList;
    public UISprite				_GatchaRewardFrame;
    public UITexture			_GatchaRewardCardImg;
    public UILabel				_GatchaRewardCardName;
    public UISprite				_GatchaRewardAttributeIcon;
    public UILabel				_GatchaRewardLevel;
    public GameObject			_GatchaRewardNewNode;
    public GameObject			_GatchaRewardLevelupNode;

    /// <summary>
    /// Blocks overlapping purchases and early closing of the reward view while a reward coroutine
    /// runs.
    /// </summary>
    private bool				_isPlayReward;

    public void Show()
    {
        // Cleared on show so a reward coroutine cut off by deactivation cannot leave the tab
        // locked.
        _isPlayReward = false;

        gameObject.SetActive(true);

        _RewardNode.SetActive(false);

        updateHolder();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    private void updateHolder()
    {
        User user = World.Inst.GetUser();
        int acquirableGatchaLeftCount = user.GetAcquiableGatchaLeftCount();
        // The ten-pull count is an integer division of the single count, e.g. 25 left shows 2.
        int acquirable10GatchaLeftCount = acquirableGatchaLeftCount / 10;

        DTGatcha dtGatcha = DataManager.GetDTGatcha(eGatchaType.Gatcha_Lua);
        _LuaGatchaCostLabel.text = dtGatcha.GatchaCostValue.ToString();
        // Lua and Gold share the same remaining count, so both single labels show the same number.
        _LuaGatchaLeftCountLabel.text = DataManager.GetGameText("LeftGatchaCount_txt", acquirableGatchaLeftCount);

        dtGatcha = DataManager.GetDTGatcha(eGatchaType.Gatcha_Lua10);
        _Lua10GatchaCostLabel.text = dtGatcha.GatchaCostValue.ToString();
        _Lua10GatchaLeftCountLabel.text = DataManager.GetGameText("LeftGatchaCount_txt", acquirable10GatchaLeftCount);

        dtGatcha = DataManager.GetDTGatcha(eGatchaType.Gatcha_Gold);
        _GoldGatchaCostLabel.text = dtGatcha.GatchaCostValue.ToString();
        _GoldGatchaLeftCountLabel.text = DataManager.GetGameText("LeftGatchaCount_txt", acquirableGatchaLeftCount);

        dtGatcha = DataManager.GetDTGatcha(eGatchaType.Gatcha_Gold10);
        _Gold10GatchaCostLabel.text = dtGatcha.GatchaCostValue.ToString();
        _Gold10GatchaLeftCountLabel.text = DataManager.GetGameText("LeftGatchaCount_txt", acquirable10GatchaLeftCount);
    }

    public void OnClickLuaGatcha()
    {
        // The check runs before the confirm opens, and _isPlayReward is set only inside the
        // confirm callback.
        if (true == _isPlayReward)
            return;

        
        _UIMainShopPanel._UIGatchaBuyConfirm.Show(eGatchaType.Gatcha_Lua
            , () =>
        {
            User user = World.Inst.GetUser();

            // If funds are short, the purchase is never requested and the tab stays unlocked.
            if (!user.CheckGatchaCost(eGatchaType.Gatcha_Lua))
            {
                SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackfund");
                return;
            }

            List<int> acquireCardDataIDList = new List<int>();
            // The purchase fills the list through ref. If it reports failure, nothing on screen
            // changes.
            if (!user.RequestBuyGatcha(eGatchaType.Gatcha_Lua, ref acquireCardDataIDList))
            {
                return;
            }

            // The user info and the count labels are refreshed before the reward animation, so the
            // new balance shows at once.
            SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();

            updateHolder();

            _isPlayReward = true;
            // A single pull shows only the first ID from the list.
            StartCoroutine(showGatchaReward(acquireCardDataIDList[0]));
        }
        );
    }

    public void OnClickLua10Gatcha()
    {
        if (true == _isPlayReward)
            return;

        _UIMainShopPanel._UIGatchaBuyConfirm.Show(eGatchaType.Gatcha_Lua10
            , () =>
        {
            User user = World.Inst.GetUser();

            if (!user.CheckGatchaCost(eGatchaType.Gatcha_Lua10))
            {
                SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackfund");
                return;
            }

            List<int> acquireCardDataIDList = new List<int>();
            if (!user.RequestBuyGatcha(eGatchaType.Gatcha_Lua10, ref acquireCardDataIDList))
            {
                return;
            }

            SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();

            updateHolder();

            _isPlayReward = true;
            // The whole ID list goes to the ten-card view, which reads one entry per icon slot.
            StartCoroutine(show10GatchaReward(acquireCardDataIDList));
        }
        );
    }

    public void OnClickGoldGatcha()
    {
        if (true == _isPlayReward)
            return;

        _UIMainShopPanel._UIGatchaBuyConfirm.Show(eGatchaType.Gatcha_Gold
            , () =>
        {
            User user = World.Inst.GetUser();

            if (!user.CheckGatchaCost(eGatchaType.Gatcha_Gold))
            {
                SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackfund");
                return;
            }

            List<int> acquireCardDataIDList = new List<int>();
            if (!user.RequestBuyGatcha(eGatchaType.Gatcha_Gold, ref acquireCardDataIDList))
            {
                return;
            }

            SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();

            updateHolder();

            _isPlayReward = true;
            StartCoroutine(showGatchaReward(acquireCardDataIDList[0]));
        }
        );
    }

    public void OnClickGold10Gatcha()
    {
        if (true == _isPlayReward)
            return;

        _UIMainShopPanel._UIGatchaBuyConfirm.Show(eGatchaType.Gatcha_Gold10
            , () =>
        {
            User user = World.Inst.GetUser();

            if (!user.CheckGatchaCost(eGatchaType.Gatcha_Gold10))
            {
                SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackfund");
                return;
            }

            List<int> acquireCardDataIDList = new List<int>();
            if (!user.RequestBuyGatcha(eGatchaType.Gatcha_Gold10, ref acquireCardDataIDList))
            {
                return;
            }

            SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();

            updateHolder();

            _isPlayReward = true;
            StartCoroutine(show10GatchaReward(acquireCardDataIDList));
        }
        );
    }

    /// <summary>
    /// Hold handlers show the offer's tooltip text at that offer's button position. OnHoldOut hides
    /// it.
    /// </summary>
    public void OnHoldLuaGatcha()
    {
        DTGatcha dtGatcha = DataManager.GetDTGatcha(eGatchaType.Gatcha_Lua);
        UITextTooltip.Show(_LuaGatchaTran.position, dtGatcha.Tooltip);
    }

    public void OnHoldLua10Gatcha()
    {
        DTGatcha dtGatcha = DataManager.GetDTGatcha(eGatchaType.Gatcha_Lua10);
        UITextTooltip.Show(_Lua10GatchaTran.position, dtGatcha.Tooltip);
    }

    public void OnHoldGoldGatcha()
    {
        DTGatcha dtGatcha = DataManager.GetDTGatcha(eGatchaType.Gatcha_Gold);
        UITextTooltip.Show(_GoldGatchaTran.position, dtGatcha.Tooltip);
    }

    public void OnHoldGold10Gatcha()
    {
        DTGatcha dtGatcha = DataManager.GetDTGatcha(eGatchaType.Gatcha_Gold10);
        UITextTooltip.Show(_Gold10GatchaTran.position, dtGatcha.Tooltip);
    }

    public void OnHoldOut()
    {
        UITextTooltip.Hide();
    }

    public void OnClickGatchaRewardConfirm()
    {
        // Ignored while the reward animation is still running, so the view cannot be dismissed
        // halfway.
        if (true == _isPlayReward)
            return;


        _RewardNode.SetActive(false);
    }

    private IEnumerator playGatchaMovie()
    {
        // Handheld.PlayFullScreenMovie plays the clip full screen with hidden controls. The two
        // end-of-frame yields let frames pass before the reward coroutine goes on.
        Handheld.PlayFullScreenMovie("movie_lark_summon.mp4", Color.black, FullScreenMovieControlMode.Hidden);
        yield return new WaitForEndOfFrame();

        yield return new WaitForEndOfFrame();
    }

    private IEnumerator showGatchaReward(int cardDataId)
    {
        User user = World.Inst.GetUser();

        // The reward node is turned on first so the view is in place when the movie ends. Both
        // holders stay hidden until then.
        _RewardNode.SetActive(true);
        // 영상 출력시 ui가 필요없으므로 숨겨둔다
        _GatchaRewardHolder.SetActive(false);
        _10GatchaRewardHolder.SetActive(false);
        yield return StartCoroutine(playGatchaMovie());

        yield return new WaitForSeconds(0.3f);

        _GatchaRewardHolder.SetActive(true);
        // The drawn ID is passed through the user to get the skill card ID that is actually looked
        // up and displayed.
        int acquireCardDataId = user.GetAcquireSkillCardDataId(cardDataId);
        DTSkillCard dtSkillCard = DataManager.GetDTSkillCard(acquireCardDataId);

        _GatchaRewardCardImg.mainTexture = SBehaviourSingleton<GameManager>.Inst.LoadSkillCardTexure(dtSkillCard.CardImage);
        _GatchaRewardFrame.spriteName = ContentsHelper.GetCardFrame(dtSkillCard.CardRankType);
        _GatchaRewardCardName.text = dtSkillCard.CardName;
        _GatchaRewardAttributeIcon.spriteName = ContentsHelper.GetAttributeIcon(dtSkillCard.Attribute);
        _GatchaRewardLevel.text = string.Format("LV.{0}", user.GetSkillCard(acquireCardDataId).GetLevel());

        _GatchaRewardNewNode.SetActive(false);
        _GatchaRewardLevelupNode.SetActive(false);

        // A card at level 1 gets the New marker. Any other level gets the level-up marker.
        if (1 == user.GetSkillCard(acquireCardDataId).GetLevel())
            _GatchaRewardNewNode.SetActive(true);
        else
            _GatchaRewardLevelupNode.SetActive(true);

        yield return new WaitForSeconds(0.1f);
        // Clearing the flag after a short wait lets the confirm button close the view and new
        // purchases start.
        _isPlayReward = false;
    }

    private IEnumerator show10GatchaReward(List<int> cardDataIdList)
    {
        User user = World.Inst.GetUser();

        _RewardNode.SetActive(true);
        // 영상 출력시 ui가 필요없으므로 숨겨둔다
        _GatchaRewardHolder.SetActive(false);
        _10GatchaRewardHolder.SetActive(false);
        yield return StartCoroutine(playGatchaMovie());

        yield return new WaitForSeconds(0.3f);

        _10GatchaRewardHolder.SetActive(true);
        // The loop runs over the icon slots, so the ID list must have at least as many entries as
        // there are slots.
        for (int i = 0; i < _10GatchaRewardIconList.Length; ++i)
        {
            int acquireCardDataId = user.GetAcquireSkillCardDataId(cardDataIdList[i]);
            DTSkillCard dtSkillCard = DataManager.GetDTSkillCard(acquireCardDataId);

            _10GatchaRewardIconList[i].spriteName = dtSkillCard.CardIcon;

            int cardLevel = user.GetSkillCard(acquireCardDataId).GetLevel();
            int acquireCardCount = 0;
            int acquireCardIndex = 0;
            // Counts how often this drawn ID appears in the batch, and how many of those come
            // before slot i. Raw drawn IDs are compared, not mapped card IDs.
            for (int cardIndex = 0; cardIndex < cardDataIdList.Count; ++cardIndex)
            {
                if (cardDataIdList[i] == cardDataIdList[cardIndex])
                {
                    ++acquireCardCount;
                    if (cardIndex < i) ++acquireCardIndex;
                }
            }

            // cardLevel is read after the whole batch, so earlier copies show lower levels.
            // Example: three copies of one card, now level 5, show LV.3, LV.4 and LV.5 in slot
            // order.
            _10GatchaRewardLevelList[i].text = string.Format("LV.{0}", cardLevel - acquireCardCount + 1 + acquireCardIndex);

            _10GatchaRewardNewNodeList[i].SetActive(false);
            _10GatchaRewardLevelupNodeList[i].SetActive(false);

            // && binds tighter than ||. A slot is New if the card is at level 1, or if this batch
            // raised it from nothing (level equals copy count) and this slot is its first copy.
            // Three copies at level 3 show New, then level-up twice.
            if (1 == cardLevel || cardLevel  == acquireCardCount && 0 == acquireCardIndex)
            {
                _10GatchaRewardNewNodeList[i].SetActive(true);
            }
            else
            {
                _10GatchaRewardLevelupNodeList[i].SetActive(true);
            }
        }

        yield return new WaitForSeconds(0.1f);
        _isPlayReward = false;
    }
}
