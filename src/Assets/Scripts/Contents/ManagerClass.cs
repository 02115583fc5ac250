/*
 * Plain data holders passed between UI, gacha, reward and achievement code. None of them has
 * behaviour beyond UIEvent's constructors. Reward lists start as empty lists, so a freshly built
 * object never has a null list.
 */
using UnityEngine;
using System.Collections.Generic;

#region UI

public class UIActionDragInfo
{
    public UIAction uiAction;
    public Vector3 dragStartPos;                      /// Drag 시작 위치
    public Vector3 dragPos;                           /// Drag 현재 위치
}

#endregion

public class GatchaCardInfo
{
    public int cardDataId;
    public int acquirableCount;
}

public class RewardInfo
{
    public int gold;
    public int exp;
    public List<RewardItemInfo> rewardItemInfoList = new List<RewardItemInfo>();
}

public class RewardResultInfo
{
    public int gold;
    public int exp;

    public RewardUserExpInfo userExpInfo;
    public List<RewardUnitExpInfo> unitExpInfoList = new List<RewardUnitExpInfo>();
    public List<RewardItemInfo> rewardItemInfoList = new List<RewardItemInfo>();
}

public class AchievementProgressInfo
{
    public int id;
    public DTAchievement dtAchievement;
    public int curValue;
    public int completeCount;
}

public class UIEvent
{
    public UIEvent(UIEventCmd cmdValue)
    {
        this.cmd = cmdValue;
    }

    /// <summary>
    /// The one-argument constructor leaves param at 0, so a command sent without a parameter cannot
    /// be told apart from one sent with 0.
    /// </summary>
    public UIEvent(UIEventCmd cmdValue, int paramValue)
    {
        this.cmd = cmdValue;
        this.param = paramValue;
    }

    public UIEventCmd cmd;
    public int param;
}
