/*
 * Holds the inspector references for one achievement row: button nodes, icons, labels, animations,
 * collider, UI actions and the achievement id. The rank icon and rank animation arrays are sized
 * to DTAchievement.MAX_GOAL_COUNT, and the class has no behaviour of its own.
 */
using UnityEngine;

public class UIAchievementItem : MonoBehaviour
{
    public GameObject _DefaultBtnNode;
    public GameObject _FinishedBtnNode;
    public GameObject _LuaAcquireEffect;
    public UISprite[] _RankIconList = new UISprite[DTAchievement.MAX_GOAL_COUNT];
    public UISprite _Icon;
    public UILabel _NameLabel;
    public UILabel _ValueLabel;
    public Animation[] _RankAnimList = new Animation[DTAchievement.MAX_GOAL_COUNT];
    public Animation _CompleteAnim;
    public UISprite _CompleteBtnIcon;
    public UILabel _CompleteBtnLabel;
    public BoxCollider _CompleteBtnCollider;
    public UILabel _RewardLuaLabel;
    public UIAction _OnHoldUIAction;
    public UIAction _OnClickUIAction;
    public int _AchievementId;
}
