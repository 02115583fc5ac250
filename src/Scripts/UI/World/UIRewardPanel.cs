/*
 * Plays the stage-clear reward sequence as one coroutine started on Open: the title, then gold,
 * then up to ten reward items, then the account and unit experience gauges filling and wrapping on
 * level up. Reward data comes from the stage manager, and each slot's widgets are looked up once
 * in Awake by child name. The close collider stays off until the sequence ends. OnClickClose then
 * shows a queued new unit if there is one, and otherwise moves on to the epilogue or the lobby.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class UIRewardPanel : UIBasePanel
{
	public UIAccountLevelupPopUp	_UIAccountLevelupPopup;

	public GameObject				_CloseCollider;

	public UIAtlas					_SkillCardIconAtlas;
	public UIAtlas					_ItemIconAtlas;

	public Transform				_RewardGoldNode;
	public Transform				_RewardItemNode;
	public Transform				_RewardExpNode;
	public Transform				_RewardUnitExpNode;

	public Animation				_PanelOpenAnim;
	public Animation				_GoldShowAnim;
	public Animation				_GoldAcquireAnim;
	public Animation				_ExpShowAnim;

	public UILabel					_MainTitleLabel;
	public UILabel					_SubTitleLabel;
	public UILabel					_RewardGoldLabel;
	public UILabel					_RewardExpLabel;
	public UISprite					_UserExpGauge;
	public UILabel					_UserLevelLabel;

	/// <summary>
	/// Awake expects children Item1 to Item10 under the item node and Cha1 to Cha4 under the unit
	/// node. Rewards and units past these counts are not shown.
	/// </summary>
	public const int MAX_REWARD_ITEM_COUNT = 10;
	public const int MAX_REWARD_UNIT_COUNT = 4;

	/// <summary>
	/// Cached widgets for one reward slot: the item icon view, plus one opening-animation object
	/// for each reward event type.
	/// </summary>
	public struct RewardItemHolder
	{
		public GameObject		holder;
		public GameObject		itemHolder;
		public UISprite			itemIcon;
		public UILabel			itemCountLabel;
		public GameObject		cardHolder;
		public GameObject		goldTreasureHolder;
		public GameObject		silverTreasureHolder;
		public GameObject		bronzeTreasureHolder;
	}

	public struct RewardUnitExpHolder
	{
		public GameObject		holder;
		public UISprite			unitIcon;
		public UILabel			unitLevelLabel;
		public UISprite			expGauge;
		public GameObject		levelUpEffect;
	}

	/// <summary>
	/// The structs are held by value, so playRewardItem gets a copy, but the copy still refers to
	/// the same scene objects.
	/// </summary>
	private RewardItemHolder[]		_rewardItemHolderList = new RewardItemHolder[MAX_REWARD_ITEM_COUNT];
	private RewardUnitExpHolder[]	_rewardUnitExpHolderList = new RewardUnitExpHolder[MAX_REWARD_UNIT_COUNT];

	void Awake()
	{
		for (int i = 0; i < MAX_REWARD_ITEM_COUNT; ++i)
		{
			// FindChild returns null for a missing name, so a renamed child makes the .gameObject
			// or GetComponent access throw here.
			_rewardItemHolderList[i].holder = _RewardItemNode.FindChild(string.Format("Item{0}", i + 1)).gameObject;

			Transform itemRootTransform = _rewardItemHolderList[i].holder.transform;
			_rewardItemHolderList[i].itemHolder = itemRootTransform.FindChild("ItemIcon").gameObject;
			// itemHolder and itemIcon are the same ItemIcon child, kept once as a GameObject for
			// toggling and once as a sprite for the icon.
			_rewardItemHolderList[i].itemIcon = itemRootTransform.FindChild("ItemIcon").GetComponent<UISprite>();
			_rewardItemHolderList[i].itemCountLabel = _rewardItemHolderList[i].itemIcon.transform.FindChild("ItemCount_txt").GetComponent<UILabel>();

			_rewardItemHolderList[i].cardHolder = itemRootTransform.FindChild("card").gameObject;
			_rewardItemHolderList[i].goldTreasureHolder = itemRootTransform.FindChild("gold").gameObject;
			_rewardItemHolderList[i].silverTreasureHolder = itemRootTransform.FindChild("silver").gameObject;
			_rewardItemHolderList[i].bronzeTreasureHolder = itemRootTransform.FindChild("bronze").gameObject;
		}

		for (int i = 0; i < MAX_REWARD_UNIT_COUNT; ++i)
		{
			_rewardUnitExpHolderList[i].holder = _RewardUnitExpNode.FindChild(string.Format("Cha{0}", i + 1)).gameObject;

			Transform ChRootTransform = _rewardUnitExpHolderList[i].holder.transform;
			_rewardUnitExpHolderList[i].unitIcon = ChRootTransform.FindChild("ChaImge").GetComponent<UISprite>();
			_rewardUnitExpHolderList[i].unitLevelLabel = ChRootTransform.FindChild("ChaLevel").GetComponent<UILabel>();
			_rewardUnitExpHolderList[i].expGauge = ChRootTransform.FindChild("ExpGauge").GetComponent<UISprite>();
			_rewardUnitExpHolderList[i].levelUpEffect = ChRootTransform.FindChild("Levelup").gameObject;
		}
	}

	override public void Open()
	{
		// Hidden up front so the popup appears only if this run's account level rose.
		_UIAccountLevelupPopup.Hide();

		SBehaviourSingleton<SoundManager>.Inst.PlayBGM("BGM_Reward");
		StartCoroutine(playResult());
	}

	override public void Close()
	{
	
	}

	/// <summary>
	/// Each step waits for its animation's clip length before the next one starts. WaitForSeconds
	/// counts scaled game time.
	/// </summary>
	private IEnumerator playResult()
	{
		// click 방지
		_CloseCollider.SetActive(false);
		World world = World.Inst;
		User user = world.GetUser();
		DTStage dtStage = DataManager.GetDTStage(SBehaviourSingleton<StageManager>.Inst.StageDataID);

		RewardResultInfo rewardResultInfo = SBehaviourSingleton<StageManager>.Inst.GetRewardResultInfo();

		// Title 셋팅
		_MainTitleLabel.text = dtStage.Name;

		// Stage types outside these cases leave the subtitle text unchanged from before.
		switch (dtStage.StageType)
		{
			case eStageType.Story:
			case eStageType.SubStory:
				{
					DTDungeon dtDungeon = DataManager.GetDTDungeon(SBehaviourSingleton<StageManager>.Inst.DungeonDataID);
					_SubTitleLabel.text = dtDungeon.Name;
				}
				break;
			case eStageType.Ruin:
				{
					DTRuin dtRuin = DataManager.GetDTRuin(SBehaviourSingleton<StageManager>.Inst.RuinDataID);
					_SubTitleLabel.text = dtRuin.Name;
				}
                break;
			case eStageType.Maze:
				{
					DTMaze dtMaze = DataManager.GetDTMaze(SBehaviourSingleton<StageManager>.Inst.MazeDataID);
					_SubTitleLabel.text = dtMaze.Name;
				}
                break;
		}

		// Hidden until their turn in the sequence.
		_RewardGoldNode.gameObject.SetActive(false);
		_RewardItemNode.gameObject.SetActive(false);
		_RewardExpNode.gameObject.SetActive(false);
		
		// 창 열리기
		_PanelOpenAnim.Play();
		yield return new WaitForSeconds(_PanelOpenAnim.clip.length);

		// 재화(G) 보여주기
		_RewardGoldNode.gameObject.SetActive(true);

		// Starting gold total; each Gold item reward later adds to the number shown in this label.
		_RewardGoldLabel.text = rewardResultInfo.gold.ToString();
		_GoldShowAnim.Play();
		yield return new WaitForSeconds(_GoldShowAnim.clip.length);

		// 아이템 보여주기
		_RewardItemNode.gameObject.SetActive(true);

		// All ten slots are reset to show no content before any reward plays, so leftovers from a
		// previous run are cleared.
		for (int i = 0; i < MAX_REWARD_ITEM_COUNT; ++i)
		{
			_rewardItemHolderList[i].holder.SetActive(true);
			_rewardItemHolderList[i].itemHolder.SetActive(false);
			_rewardItemHolderList[i].cardHolder.SetActive(false);
			_rewardItemHolderList[i].goldTreasureHolder.SetActive(false);
			_rewardItemHolderList[i].silverTreasureHolder.SetActive(false);
			_rewardItemHolderList[i].bronzeTreasureHolder.SetActive(false);
		}

		// Items start 0.2 seconds apart and overlap, and only the final listed item is awaited to
		// its end. With 3 items they start at 0, 0.2 and 0.4 seconds, and the sequence waits for
		// the third. With 12 items, slots 0 to 9 start 0.2 seconds apart, none is awaited, and the
		// loop stops at 10.
		for (int i = 0; i < rewardResultInfo.rewardItemInfoList.Count; ++i)
		{
			if (MAX_REWARD_ITEM_COUNT <= i)
			{
				break;
			}

			if (i < rewardResultInfo.rewardItemInfoList.Count - 1)
			{
				StartCoroutine(playRewardItem(_rewardItemHolderList[i], rewardResultInfo.rewardItemInfoList[i]));
				yield return new WaitForSeconds(0.2f);
			}
			else
			{
				yield return StartCoroutine(playRewardItem(_rewardItemHolderList[i], rewardResultInfo.rewardItemInfoList[i]));
			}
		}

		// 경험치 보여주기
		_RewardExpNode.gameObject.SetActive(true);

		_RewardExpLabel.text = rewardResultInfo.exp.ToString();
		// The gauge starts at the previous level's fraction; for example, 30 of 120 gives 0.25. A
		// need of zero or less shows a full gauge instead of dividing by it.
		int prevNeedExp = user.GetNeedExp(rewardResultInfo.userExpInfo.prevLevel);
		if (prevNeedExp <= 0)
			_UserExpGauge.fillAmount = 1.0f;
		else
			_UserExpGauge.fillAmount = (float)rewardResultInfo.userExpInfo.prevExp / prevNeedExp;
		_UserLevelLabel.text = rewardResultInfo.userExpInfo.prevLevel.ToString();

		// Unit slots with no data are hidden. Level-up effects are turned off so that only this
		// run's level ups light them.
		for (int i = 0; i < MAX_REWARD_UNIT_COUNT; ++i)
		{
			if (rewardResultInfo.unitExpInfoList.Count <= i)
			{
				_rewardUnitExpHolderList[i].holder.SetActive(false);
				continue;
			}

			DTUnit dtUnit = DataManager.GetDTUnit(rewardResultInfo.unitExpInfoList[i].dataId);
			_rewardUnitExpHolderList[i].holder.SetActive(true);
			_rewardUnitExpHolderList[i].unitIcon.spriteName = dtUnit.Icon;
			_rewardUnitExpHolderList[i].unitLevelLabel.text = rewardResultInfo.unitExpInfoList[i].prevLevel.ToString();
			
			int prevUnitNeedExp = Unit.GetUnitLevelUpNeedExp(rewardResultInfo.unitExpInfoList[i].prevLevel);
			if (prevUnitNeedExp <= 0)
				_rewardUnitExpHolderList[i].expGauge.fillAmount = 1.0f;
			else
				_rewardUnitExpHolderList[i].expGauge.fillAmount = (float)rewardResultInfo.unitExpInfoList[i].prevExp / prevUnitNeedExp;

			_rewardUnitExpHolderList[i].levelUpEffect.SetActive(false);
		}

		_ExpShowAnim.Play();
		yield return new WaitForSeconds(_ExpShowAnim.clip.length);

		// 애니메이션
		for (int i = 0; i < MAX_REWARD_UNIT_COUNT; ++i)
		{
			if (rewardResultInfo.unitExpInfoList.Count <= i)
				continue;

			StartCoroutine(playRewardUnitExp(_rewardUnitExpHolderList[i], rewardResultInfo.unitExpInfoList[i]));
		}

		StartCoroutine(playRewardUserExp(rewardResultInfo.userExpInfo));

		yield return new WaitForSeconds(1.0f);

		// 계정 레벨업
		if (rewardResultInfo.userExpInfo.prevLevel < rewardResultInfo.userExpInfo.level)
		{
			_UIAccountLevelupPopup.Show(rewardResultInfo.userExpInfo.prevLevel, rewardResultInfo.userExpInfo.level);
		}

		// Panel 닫기 가능하게
		_CloseCollider.SetActive(true);
	}

	/// <summary>
	/// Plays the slot's opening animation for its event type and waits for that clip's length, then
	/// reveals the icon and count for the reward type. Event types not listed skip straight to the
	/// icon.
	/// </summary>
	private IEnumerator playRewardItem(RewardItemHolder rewardItemHolder, RewardItemInfo rewardItemInfo)
	{
		World world = World.Inst;
		User user = world.GetUser();

		rewardItemHolder.holder.SetActive(true);

		switch (rewardItemInfo.rewardEventType)
		{
			case eRewardEventType.Card:
				rewardItemHolder.cardHolder.SetActive(true);
				yield return new WaitForSeconds(rewardItemHolder.cardHolder.GetComponent<Animation>().clip.length);
				break;
			case eRewardEventType.GoldTreasure:
				rewardItemHolder.goldTreasureHolder.SetActive(true);
				SBehaviourSingleton<SoundManager>.Inst.PlaySound("Battle_Open");
				yield return new WaitForSeconds(rewardItemHolder.goldTreasureHolder.GetComponent<Animation>().clip.length);
				break;
			case eRewardEventType.SilverTreasure:
				rewardItemHolder.silverTreasureHolder.SetActive(true);
				SBehaviourSingleton<SoundManager>.Inst.PlaySound("Battle_Open");
				yield return new WaitForSeconds(rewardItemHolder.silverTreasureHolder.GetComponent<Animation>().clip.length);
				break;
			case eRewardEventType.BronzeTreasure:
				rewardItemHolder.bronzeTreasureHolder.SetActive(true);
				SBehaviourSingleton<SoundManager>.Inst.PlaySound("Battle_Open");
				yield return new WaitForSeconds(rewardItemHolder.bronzeTreasureHolder.GetComponent<Animation>().clip.length);
				break;
		}

		rewardItemHolder.itemHolder.SetActive(true);

		switch (rewardItemInfo.rewardItemType)
		{
			case eRewardItemType.Item:
				{
					DTItem dtItem = DataManager.GetDTItem(rewardItemInfo.dataId);
					rewardItemHolder.itemIcon.atlas = _ItemIconAtlas;
					rewardItemHolder.itemIcon.spriteName = dtItem.Icon; 
					rewardItemHolder.itemCountLabel.text = rewardItemInfo.count.ToString();
				}
				break;
			case eRewardItemType.Gear:
				{
					DTGear dtGear = DataManager.GetDTGear(rewardItemInfo.dataId);
					rewardItemHolder.itemIcon.atlas = _ItemIconAtlas;
					rewardItemHolder.itemIcon.spriteName = dtGear.Icon;
					rewardItemHolder.itemCountLabel.text = rewardItemInfo.count.ToString();
				}
				break;
			case eRewardItemType.Gold:
				{
					rewardItemHolder.itemIcon.atlas = _ItemIconAtlas;
					rewardItemHolder.itemIcon.spriteName = "IC_Gold";
					rewardItemHolder.itemCountLabel.text = rewardItemInfo.count.ToString();

					// Parses the shown total back to a number and adds this reward; for example,
					// 500 plus 200 shows 700. The gold animation is then restarted from its start.
					int curGold = StringHelper.ToInt32(_RewardGoldLabel.text, 0);
					curGold += rewardItemInfo.count;
					_RewardGoldLabel.text = curGold.ToString();

					_GoldShowAnim.Stop();
					_GoldShowAnim.Play();
				}
				break;
			case eRewardItemType.Lua:
				{
					rewardItemHolder.itemIcon.atlas = _ItemIconAtlas;
					rewardItemHolder.itemIcon.spriteName = "IC_Crystal1";
					rewardItemHolder.itemCountLabel.text = rewardItemInfo.count.ToString();
				}
				break;
			case eRewardItemType.Card:
				{
					// A card reward's data id is first mapped through the user to a skill card id,
					// and that id's icon is used.
					DTSkillCard dtSkillCard = DataManager.GetDTSkillCard(user.GetAcquireSkillCardDataId(rewardItemInfo.dataId));
					rewardItemHolder.itemIcon.atlas = _SkillCardIconAtlas;
					rewardItemHolder.itemIcon.spriteName = dtSkillCard.CardIcon;
					rewardItemHolder.itemCountLabel.text = rewardItemInfo.count.ToString();
				}
				break;
		}
	}

	/// <summary>
	/// Stops at once when neither exp nor level changed. Otherwise, the distance to fill is the new
	/// fraction minus the old, plus one whole gauge when the level rose. For example, going from
	/// 0.8 to 0.3 across a level up gives 0.5, so the gauge runs 0.8 to 1.0, wraps to 0, and ends
	/// near 0.3.
	/// </summary>
	private IEnumerator playRewardUnitExp(RewardUnitExpHolder rewardUnitExpHolder, RewardUnitExpInfo rewardUnitExpInfo)
	{
		if (rewardUnitExpInfo.prevExp == rewardUnitExpInfo.exp && rewardUnitExpInfo.prevLevel == rewardUnitExpInfo.level)
			yield break;

		// 기존 exp량
		float prevFillAmount = (float)rewardUnitExpInfo.prevExp / Unit.GetUnitLevelUpNeedExp(rewardUnitExpInfo.prevLevel);

		// 현재 exp량
		float curFillAmount = (float)rewardUnitExpInfo.exp / Unit.GetUnitLevelUpNeedExp(rewardUnitExpInfo.level);

		// 변동 exp량
		float chargeFillAmount = curFillAmount - prevFillAmount;
		if (rewardUnitExpInfo.prevLevel < rewardUnitExpInfo.level)
		{
			chargeFillAmount += 1.0f;
		}

		float leftFillAmount = chargeFillAmount;
		while (0.0f < leftFillAmount)
		{
			// The step is the full change times deltaTime, so the fill takes about one second
			// whatever its size. The last frame can overshoot slightly.
			float deltaFillAmount = chargeFillAmount * Time.deltaTime;
			prevFillAmount += deltaFillAmount;
			leftFillAmount -= deltaFillAmount;
			// Wrapping past 1.0 plays the level-up sound, turns on the effect and shows the final
			// level.
			if (1.0f <= prevFillAmount)
			{
				prevFillAmount -= 1.0f;
				SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_LevelUp");

				// 레벨업 효과
				rewardUnitExpHolder.levelUpEffect.SetActive(true);

				// 레벨 표시
				rewardUnitExpHolder.unitLevelLabel.text = rewardUnitExpInfo.level.ToString();
			}
			rewardUnitExpHolder.expGauge.fillAmount = prevFillAmount;

			yield return null;
		}
	}

	/// <summary>
	/// Same fill and wrap as playRewardUnitExp, but for the account gauge and level label, using
	/// the user's need exp for each level.
	/// </summary>
	private IEnumerator playRewardUserExp(RewardUserExpInfo rewardUserExpInfo)
	{
		User user = World.Inst.GetUser();

		if (rewardUserExpInfo.prevExp == rewardUserExpInfo.exp && rewardUserExpInfo.prevLevel == rewardUserExpInfo.level)
			yield break;

		// 기존 exp량
		float prevFillAmount = (float)rewardUserExpInfo.prevExp / user.GetNeedExp(rewardUserExpInfo.prevLevel);

		// 현재 exp량
		float curFillAmount = (float)rewardUserExpInfo.exp / user.GetNeedExp(rewardUserExpInfo.level);

		// 변동 exp량
		float chargeFillAmount = curFillAmount - prevFillAmount;
		if (rewardUserExpInfo.prevLevel < rewardUserExpInfo.level)
		{
			chargeFillAmount += 1.0f;
		}

		float leftFillAmount = chargeFillAmount;
		while (0.0f < leftFillAmount)
		{
			float deltaFillAmount = chargeFillAmount * Time.deltaTime;
			prevFillAmount += deltaFillAmount;
			leftFillAmount -= deltaFillAmount;
			if (1.0f <= prevFillAmount)
			{
				prevFillAmount -= 1.0f;

				// 레벨 표시
				_UserLevelLabel.text = rewardUserExpInfo.level.ToString();
				SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_LevelUp");
			}
			_UserExpGauge.fillAmount = prevFillAmount;

			yield return null;
		}
	}

	private void updateInfo()
	{
		
	}

	/// <summary>
	/// 닫기버튼 눌렀을 경우
	/// </summary>
	public void OnClickClose()
	{
		// Turned off at once so repeated clicks don't run the routing twice.
		_CloseCollider.SetActive(false);

		World world = World.Inst;
		User user = world.GetUser();

		// 다음 유닛 획득!
		int acquireUnitDataId = user.DequeueAcquireNewUnit();
		// A positive dequeued id opens that unit's panel and returns without changing scene.
		if (0 < acquireUnitDataId)
		{
			SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIGetUnitPanel>(acquireUnitDataId);
			return;
		}

		int lastClearStageDataId = SBehaviourSingleton<GameManager>.Inst.GetReserveWorldMapAnimInfo().clearStageID;
		// Clearing the last story stage goes to the epilogue; any other cleared stage returns to
		// the lobby.
		if (lastClearStageDataId == ContentsHelper.STORY_STAGE_LAST_ID)
		{
			SBehaviourSingleton<GameManager>.Inst.ChangeEpilogue();
		}
		else
		{
			SBehaviourSingleton<GameManager>.Inst.ChangeLobby(true);
		}
	}
}
