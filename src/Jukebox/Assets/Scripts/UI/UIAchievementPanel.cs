/*
 * Lists the user's achievements in a scrolling NGUI grid, one item per entry of the achievement
 * progress list, matched by index. Open first creates the item objects and then fills them from
 * the current progress. Entries marked unused are hidden. Holding an item shows its description
 * tooltip. The complete button asks Achievement to complete the achievement, then refreshes the
 * main panel's user info and this list, and plays the star and reward effects. Both handlers find
 * the item that fired by comparing the UIAction reference with each item's own action.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIAchievementPanel : UIBasePanel
{
    public UIGrid _Grid;
    public UIScrollView _ScrollView;
    public GameObject _UIAchievementItem;

    /// <summary>
    /// Set once the items are built; createAchievementItem returns early while this is true.
    /// </summary>
    private bool                        _isCreatedItem = false;
    private List<UIAchievementItem>     _uiAchievementItemList = new List<UIAchievementItem>();
    
    public override void Open()
    {
        // Clearing the flag first lets createAchievementItem run on this Open.
        _isCreatedItem = false;

        createAchievementItem();

        updateAchievemnetList();

        _ScrollView.ResetPosition();
        // Comes after the list update, so the layout uses each item's final active state.
        _Grid.repositionNow = true;
    }

    public override void Close()
    {

    }

    private void createAchievementItem()
    {
        if(_isCreatedItem == true)
            return;

        User user = World.Inst.GetUser();
        Achievement achievement = user.GetAchievement();
        List<AchievementProgressInfo> progressList = achievement.GetProgressInfoList();

        _uiAchievementItemList.Clear();

        // Items are named by their 1-based index, zero-padded to two digits, so entry 0 becomes
        // "01".
        for (int i = 0; i < progressList.Count; ++i)
        {
        	GameObject go = NGUITools.AddChild(_Grid.gameObject, _UIAchievementItem);
        	UIAchievementItem uiAchievementItem = go.GetComponent<UIAchievementItem>();
        	uiAchievementItem.gameObject.name = string.Format("{0:D2}", i + 1);
            // Wiring both actions back to this panel is what routes hold and click events to
            // OnHoldAchievement and OnClickComplete.
            uiAchievementItem._OnHoldUIAction.SetParentBase(this);
            uiAchievementItem._OnHoldUIAction.panel = _ScrollView.panel;
            uiAchievementItem._OnClickUIAction.SetParentBase(this);
            uiAchievementItem._OnClickUIAction.panel = _ScrollView.panel;
            _uiAchievementItemList.Add(uiAchievementItem);
        }

        _isCreatedItem = true;
    }

    private void updateAchievemnetList()
    {
        User user = World.Inst.GetUser();
        Achievement achievement = user.GetAchievement();
        List<AchievementProgressInfo> progressList = achievement.GetProgressInfoList();

        // The id is reset to 0 first, so an item hidden below keeps no id from an earlier fill.
        for (int i = 0; i < _uiAchievementItemList.Count; ++i)
        {
        	_uiAchievementItemList[i]._AchievementId = 0;

        	if(progressList.Count <= i)
        	{
		    	_uiAchievementItemList[i].gameObject.SetActive(false);
		    	continue;
        	}

        	AchievementProgressInfo progressInfo = progressList[i];
        	// Achievements whose table row has Use set to false get no visible item, even though
        	// they still occupy an index.
        	if(progressInfo.dtAchievement.Use == false)
        	{
		    	_uiAchievementItemList[i].gameObject.SetActive(false);
		    	continue;
        	}

            int completeCount = progressInfo.completeCount;

	    	_uiAchievementItemList[i].gameObject.SetActive(true);
        	_uiAchievementItemList[i]._AchievementId = progressInfo.id;
	    	_uiAchievementItemList[i]._Icon.spriteName = progressInfo.dtAchievement.Icon;
	    	// 언어 변경후 다시 읽은 데이터의 이름 (진행정보의 dtAchievement 는 처음 읽은 데이터)
	    	_uiAchievementItemList[i]._NameLabel.text = DataManager.GetDTAchievement(progressInfo.id).Name;

            // 랭크 표현.
            for(int rankIndex=0; rankIndex<_uiAchievementItemList[i]._RankIconList.Length; ++rankIndex)
            {
                // One star per finished goal; for example, completeCount 2 enables icons 0 and 1
                // and disables the rest.
                if(rankIndex < completeCount)
                    _uiAchievementItemList[i]._RankIconList[rankIndex].enabled = true;
                else 
                    _uiAchievementItemList[i]._RankIconList[rankIndex].enabled = false;

            }



            // Once every goal is done, the value is shown against the last goal, at index
            // MAX_GOAL_COUNT - 1, instead of indexing by completeCount.
            if(progressInfo.completeCount == DTAchievement.MAX_GOAL_COUNT)
            {//모두 완료한 상태.
                _uiAchievementItemList[i]._DefaultBtnNode.SetActive(false);
                _uiAchievementItemList[i]._FinishedBtnNode.SetActive(true);
                _uiAchievementItemList[i]._ValueLabel.text = string.Format("( {0} / {1} )", 
                    progressInfo.curValue, progressInfo.dtAchievement.GoalValueList[DTAchievement.MAX_GOAL_COUNT - 1]);
            
            }else
            {
                _uiAchievementItemList[i]._DefaultBtnNode.SetActive(true);
                _uiAchievementItemList[i]._FinishedBtnNode.SetActive(false);

                // The button is greyed and its collider disabled unless CheckCompleteAchievement
                // returns true for this id, so it cannot be clicked.
                if( false == achievement.CheckCompleteAchievement(_uiAchievementItemList[i]._AchievementId))
                {
                    _uiAchievementItemList[i]._CompleteBtnIcon.color = Color.gray;
                    _uiAchievementItemList[i]._CompleteBtnLabel.color = Color.gray;
                    _uiAchievementItemList[i]._CompleteBtnCollider.enabled = false;
                }else
                {
                    _uiAchievementItemList[i]._CompleteBtnIcon.color = Color.white;
                    _uiAchievementItemList[i]._CompleteBtnLabel.color = Color.white;
                    _uiAchievementItemList[i]._CompleteBtnCollider.enabled = true;
                }

        		// completeCount is the index of the next unfinished goal and its reward; for
        		// example, completeCount 1 shows RewardLuaList[1] and GoalValueList[1].
        		_uiAchievementItemList[i]._RewardLuaLabel.text = progressInfo.dtAchievement.RewardLuaList[completeCount].ToString();
                _uiAchievementItemList[i]._ValueLabel.text = string.Format("( {0} / {1} )", 
                    progressInfo.curValue, progressInfo.dtAchievement.GoalValueList[completeCount]);
            }
        }
    }

    /// <summary>
    /// Shows the description tooltip at the held action's position; an action that matches no item
    /// shows nothing.
    /// </summary>
    public void OnHoldAchievement(UIAction uiAction)
    {
        if(null == uiAction)
            return;

        for(int i=0; i<_uiAchievementItemList.Count; ++i)
        {
            if(_uiAchievementItemList[i]._OnHoldUIAction == uiAction)
            {
                DTAchievement dtAchievement = DataManager.GetDTAchievement(_uiAchievementItemList[i]._AchievementId);
                UITextTooltip.Show(_uiAchievementItemList[i]._OnHoldUIAction.transform.position, dtAchievement.Desc);
                break;
            }
        }
    }

    /// <summary>
    /// Hides the tooltip whichever item was released.
    /// </summary>
    public void OnHoldOutAchievement(UIAction uiAction)
    {
        UITextTooltip.Hide();
    }

    public void OnClickComplete(UIAction uiAction)
    {
        if(null == uiAction)
            return;

        User user = World.Inst.GetUser();
        Achievement achievement = user.GetAchievement();
        for(int i=0; i<_uiAchievementItemList.Count; ++i)
        {
            if(_uiAchievementItemList[i]._OnClickUIAction == uiAction)
            {
                // Repeats the same check that enables the button, so a click on an achievement
                // that cannot be completed does nothing.
                if( false == achievement.CheckCompleteAchievement(_uiAchievementItemList[i]._AchievementId))
                    return;

                achievement.RequestCompleteAchievement(_uiAchievementItemList[i]._AchievementId);

                // 변경된 데이터 UI 갱신.
                SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();
                // The list is refilled before the effects play. rankAnimIndex is completeCount - 1
                // as read afterwards, so a count of 3 plays the star animation at index 2.
                updateAchievemnetList();

                // 완료시 연출.
                List<AchievementProgressInfo> progressList = achievement.GetProgressInfoList();
                int rankAnimIndex = progressList[i].completeCount - 1;

                // 별연출.
                _uiAchievementItemList[i]._RankAnimList[rankAnimIndex].Play();

                // Lua 연출.
                if(progressList[i].completeCount == DTAchievement.MAX_GOAL_COUNT)
                {
                    // On reaching MAX_GOAL_COUNT the effect is placed on the finished-button node
                    // and the completion animation plays; otherwise the effect is placed on the
                    // default button node.
                    SBehaviourSingleton<EffectManager>.Inst.PlayUIEffect(_uiAchievementItemList[i]._LuaAcquireEffect, _uiAchievementItemList[i]._FinishedBtnNode.transform);
                    _uiAchievementItemList[i]._CompleteAnim.Play();

                }else
                {
                    SBehaviourSingleton<EffectManager>.Inst.PlayUIEffect(_uiAchievementItemList[i]._LuaAcquireEffect, _uiAchievementItemList[i]._DefaultBtnNode.transform);
                }
                break;
            }
        }
    }

    public void OnClickClose()
    {
        // Closes through UIManager as a pop-up panel; the panel's own Close does nothing.
        SBehaviourSingleton<UIManager>.Inst.ClosePopUpPanel(this);
    }
}
