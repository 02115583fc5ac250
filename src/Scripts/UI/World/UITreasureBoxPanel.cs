/*
 * Runs the treasure box prompt. Open takes a TreasureShow argument, restores the help text,
 * background and cancel button, and shows the four potion counts. A tap asks the stage manager to
 * open the box: a failure replays a stamina warning, and a success opens the reward, waits three
 * seconds, runs the finish action and hides the panel. Cancel, or a quick swipe that is long
 * enough, closes the box through the same finish action. After the reward is opened,
 * _isRewardOpened blocks further taps, cancel and drags.
 */
using UnityEngine;
using System.Collections;

public class UITreasureBoxPanel : UIBasePanel
{
	/// <summary>
	/// Slots are matched by index to the heal, cure, revive and stamina potions in updatePotion.
	/// Awake expects children PotionIcon_1 to 4 and PotionCount_1 to 4.
	/// </summary>
	public static int MAX_POTION_COUNT = 4;

	public struct PotionHolder
	{
		public UISprite potionIcon;
		public UILabel potionCountLabel;
	}
	public Transform _PotionNode;

	public GameObject			_HelpDescNode;
	public UISprite				_BGSprite;

	public GameObject			_CancelNode;

	public TweenAlpha			_StaminaHelpMsgAlphaTween;
	/// <summary>
	/// The drag start uses real time since startup, so swipe speed is measured whatever the time
	/// scale.
	/// </summary>
	private float				_dragStartTime;
	private bool				_isDrag;

	private PotionHolder[]		_potionHolderList = new PotionHolder[MAX_POTION_COUNT];
	private TreasureShow		_treasureShow;

	/// <summary>
	/// Called at the end of both the open and the close coroutines, just before the panel hides
	/// itself.
	/// </summary>
	private System.Action		_finishAction;

	private bool				_isRewardOpened;

	void Awake()
	{
		for (int i = 0; i < MAX_POTION_COUNT; ++i)
		{
			_potionHolderList[i].potionIcon = _PotionNode.FindChild(string.Format("PotionIcon_{0}", i + 1)).GetComponent<UISprite>();
			_potionHolderList[i].potionCountLabel = _PotionNode.FindChild(string.Format("PotionCount_{0}", i + 1)).GetComponent<UILabel>();
		}
	}

	public void SetFinishAction(System.Action finishAction)
	{
		_finishAction = finishAction;
	}

	override public void Open()
	{
	}

	override public void Open(params object[] args)
	{
		_isRewardOpened = false;

		// args[0] must be a TreasureShow; every later handler uses it for the box type and its
		// animations.
		_treasureShow = (TreasureShow)args[0];

		_HelpDescNode.SetActive(true);
		_BGSprite.enabled = true;

		_CancelNode.SetActive(true);

		_StaminaHelpMsgAlphaTween.gameObject.SetActive(false);

		updatePotion();
	}

	override public void Close()
	{

	}

	/// <summary>
	/// Maps the box type to its stamina cost from Config; any other type yields 0.
	/// </summary>
	private int getConsumeStamina()
	{
		int result = 0;

		switch (_treasureShow.GetTreasureType())
		{
			case eTreasureType.Bronze:
				result = Config.BRONZE_TREASUREBOX_CONSUME_STAMINA;
				break;
			case eTreasureType.Silver:
				result = Config.SILVER_TREASUREBOX_CONSUME_STAMINA;
				break;
			case eTreasureType.Gold:
				result = Config.GOLD_TREASUREBOX_CONSUME_STAMINA;
				break;
		}

		return result;
	}

	private void updateHelpDesc()
	{
	}

	/// <summary>
	/// Slot i reads the matching potion's id and count from the stage manager. A count of zero
	/// greys the icon and label, and any other count shows them white, so the same slot can switch
	/// back after potions are used.
	/// </summary>
	private void updatePotion()
	{
		User user = World.Inst.GetUser();

		for (int i = 0; i < _potionHolderList.Length; ++i)
		{
			int itemDataId = 0;
			int curItemCount = 0;

			switch (i)
			{
				case 0:
					itemDataId = SBehaviourSingleton<StageManager>.Inst.HealPotionDataID;
					curItemCount = SBehaviourSingleton<StageManager>.Inst.HealPotionCount;
					break;
				case 1:
					itemDataId = SBehaviourSingleton<StageManager>.Inst.CurePotionDataID;
					curItemCount = SBehaviourSingleton<StageManager>.Inst.CurePotionCount;
					break;
				case 2:
					itemDataId = SBehaviourSingleton<StageManager>.Inst.RevivePotionDataID;
					curItemCount = SBehaviourSingleton<StageManager>.Inst.RevivePotionCount;
					break;
				case 3:
					itemDataId = SBehaviourSingleton<StageManager>.Inst.StaminaPotionDataID;
					curItemCount = SBehaviourSingleton<StageManager>.Inst.StaminaPotionCount;
					break;
				default:
					return;
			}

			DTItem dtItem = DataManager.GetDTItem(itemDataId);
			_potionHolderList[i].potionIcon.spriteName = dtItem.Icon;

			if (curItemCount == 0)
			{
				_potionHolderList[i].potionCountLabel.text = "0";
				_potionHolderList[i].potionCountLabel.color = Color.gray;
				_potionHolderList[i].potionIcon.color = Color.gray;
			}
			else
			{
				_potionHolderList[i].potionCountLabel.text = curItemCount.ToString();
				_potionHolderList[i].potionCountLabel.color = Color.white;
				_potionHolderList[i].potionIcon.color = Color.white;
			}
		}
	}

	private IEnumerator playOpen(RewardItemInfo rewardItemInfo)
	{
		_CancelNode.SetActive(false);

		_treasureShow.OpenReward(rewardItemInfo);

		_HelpDescNode.SetActive(false);
		_BGSprite.enabled = false;

		SBehaviourSingleton<SoundManager>.Inst.PlaySound("Battle_Open");

		// Three seconds leave the opened reward on screen before the finish action runs.
		yield return new WaitForSeconds(3.0f);

		if (_finishAction != null)
		{
			_finishAction();
		}

		gameObject.SetActive(false);
	}

	private IEnumerator playClose()
	{
		_HelpDescNode.SetActive(false);
		_CancelNode.SetActive(false);

		_treasureShow.CloseReward();
		// About a third of a second for the closing animation.
		yield return new WaitForSeconds(1.0f / 3.0f);

		if (_finishAction != null)
		{
			_finishAction();
		}

		gameObject.SetActive(false);
	}

	public void OnClickStaminaPotion()
	{
		SBehaviourSingleton<StageManager>.Inst.UsePotion(eItemType.StaminaPotion);
		// Refreshed right away so the stamina potion count on screen matches the stage manager.
		updatePotion();
	}

	public void OnClickCallBack()
	{
		if (_isRewardOpened == false)
		{
			RewardItemInfo rewardItemInfo;
			// The reward comes back through the out parameter only when the call returns true.
			if (SBehaviourSingleton<StageManager>.Inst.OpenRewardTreasureBox(_treasureShow.GetTreasureType(), out rewardItemInfo) == false)
			{
				// 체력이 없음을 알림
				_StaminaHelpMsgAlphaTween.gameObject.SetActive(false);
				_StaminaHelpMsgAlphaTween.gameObject.SetActive(true);
				_StaminaHelpMsgAlphaTween.ResetToBeginning();
				_StaminaHelpMsgAlphaTween.PlayForward();
			}
			else
			{
				// Set before starting the coroutine so that later taps, cancel and drags are all
				// ignored.
				_isRewardOpened = true;
				StartCoroutine(playOpen(rewardItemInfo));
			}
		}
	}

	public void OnClickCancel()
	{
		if (_isRewardOpened)
			return;

		StartCoroutine(playClose());
	}

	public void OnDragCallBack(UIActionDragInfo dragInfo)
	{
		if (_isRewardOpened)
			return;

		// Only the first drag callback records a start time, until the drag completes.
		if (_isDrag)
			return;

		_isDrag = true;
		_dragStartTime = Time.realtimeSinceStartup;
	}

	public void OnDragCompleteCallBack(UIActionDragInfo dragInfo)
	{
		if (_isRewardOpened)
			return;

		_isDrag = false;
		float chargeTime = Time.realtimeSinceStartup - _dragStartTime;
		float dragDist = Vector2.Distance(dragInfo.dragStartPos, dragInfo.dragPos);

		// A drag closes the box only if it took at most 0.5 seconds and covered at least 50 units.
		// For example, 0.3 seconds over 80 units closes it, while 0.7 seconds or 30 units does
		// nothing.
		if (0.5f < chargeTime)
			return;

		if (dragDist < 50.0f)
			return;

		StartCoroutine(playClose());
	}

}
