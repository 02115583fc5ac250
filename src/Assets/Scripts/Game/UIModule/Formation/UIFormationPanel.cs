/*
 * Drives the hero formation screen: a five-card carousel over the user's unit list, four formation
 * slots, and the front and back formation level-up controls. Awake caches the child widgets and
 * the resting pose of each card. Open resets drag and scroll state and calls the update methods,
 * which re-read the user, unit list and formation from World on every call rather than keeping
 * copies. Horizontal drags on the carousel move _moveUnitCardIndex through rotateCard, downward
 * drags from a card drop a unit into a slot by raycast, and drags from a slot move or clear it.
 * Open registers the UI event handler that Close removes, so the two must be paired.
 */
using System;using System.Collections;using System.Collections.Generic;using UnityEngine;

public class UIFormationPanel : UIBasePanel
{
	/// <summary>
	/// Cached widgets of one big carousel card; unit is the unit it shows, or null while the card
	/// is hidden because its index falls outside the unit list.
	/// </summary>
	public struct UnitCardHolder
	{
		public GameObject holder;

		public UITexture unitCardImg;

		public UILabel unitLevelLabel;

		public UILabel unitNameLabel;

		public UISprite attributeIcon;

		public UISprite attackStyleIcon;

		public UIAction uiAction;

		public GameObject conditionNode;

		public GameObject batchedNode;

		public GameObject exploreNode;

		public Unit unit;
	}

	/// <summary>
	/// Cached widgets of one formation slot; unit is null when the formation reports no unit at
	/// that index.
	/// </summary>
	public struct FormationUnitHolder
	{
		public GameObject holder;

		public UISprite unitIcon;

		public UISprite attackStyleIcon;

		public UILabel unitLevel;

		public Unit unit;
	}

	/// <summary>
	/// What the current carousel drag does; it is chosen on a drag callback while still None and
	/// reset to None when the drag completes.
	/// </summary>
	public enum eDragType
	{
		None,
		Card_Move,
		Card_Register
	}

	/// <summary>
	/// Resting local pose of one carousel card, captured in Awake; rotateCard interpolates cards
	/// between neighbouring poses and updateUnitCard snaps them back.
	/// </summary>
	public struct InitCardTranInfo
	{
		public Vector3 localPos;

		public Vector3 localScale;

		public Quaternion localRotation;
	}

	/// <summary>
	/// Number of big cards; the middle one (index 2) is the selected unit, with two neighbours on
	/// each side.
	/// </summary>
	public const int UNIT_VISIBLE_CARD_COUNT = 5;

	/// <summary>
	/// Slot order 0..3 is front-left, front-right, back-left, back-right, matching the indices
	/// passed to Formation.
	/// </summary>
	public const int FORMATION_UNIT_COUNT = 4;

	public UIUnitUpgradePopUp _UIUnitUpgradePopUp;

	public GameObject _CardNode;

	public GameObject _DragCursor;

	public GameObject _FrontLeftFormationUnitNode;

	public GameObject _FrontRightFormationUnitNode;

	public GameObject _BackLeftFormationUnitNode;

	public GameObject _BackRightFormationUnitNode;

	public UIScrollBar _CardScrollBar;

	public UILabel _CardScrollCurCountLabel;

	public UILabel _CardScrollMaxCountLabel;

	public UILabel _FormationTotalPower;

	public UILabel _FormationFrontAddBonusLabel;

	public UILabel _FormationFrontBonusLabel;

	public UILabel _FormationFrontLevelLabel;

	public UILabel _FormationFrontLevelupGoldLabel;

	public UILabel _FormationBackAddBonusLabel;

	public UILabel _FormationBackBonusLabel;

	public UILabel _FormationBackLevelLabel;

	public UILabel _FormationBackLevelupGoldLabel;

	public UILabel _SelectedCardPower;

	public UILabel _SelectedCardHP;

	public UILabel _SelectedCardATT;

	public UILabel _SelectedCardDEF;

	private UIFormationPanel.UnitCardHolder[] _unitCardHolderList = new UIFormationPanel.UnitCardHolder[UNIT_VISIBLE_CARD_COUNT];

	private UIFormationPanel.InitCardTranInfo[] _initCardTranInfoList = new UIFormationPanel.InitCardTranInfo[UNIT_VISIBLE_CARD_COUNT];

	private UIFormationPanel.FormationUnitHolder[] _formationUnitHolderList = new UIFormationPanel.FormationUnitHolder[FORMATION_UNIT_COUNT];

	/// <summary>
	/// Index into the user's unit list of the unit on the middle card; the scroll bar, count label
	/// and upgrade button all read it.
	/// </summary>
	private int _moveUnitCardIndex;

	private UIFormationPanel.eDragType _dragType;

	/// <summary>
	/// Data id of the unit being dragged; 0 while nothing is dragged.
	/// </summary>
	private int _dragUnitDataId;

	/// <summary>
	/// Formation slot that a slot drag started from, or -1 when there is none.
	/// </summary>
	private int _dragUnitFormationIndex;

	/// <summary>
	/// Horizontal drag offset seen on the previous rotateCard call; 0 marks the start of a drag.
	/// </summary>
	private float _lastDragPosX;

	/// <summary>
	/// Carousel offset measured in cards: positive moves the cards toward higher slots and brings
	/// in earlier units, negative does the reverse; after each step it stays within (-1, 1).
	/// </summary>
	private float _accumulateLerpValue;

	private void Awake()
	{
		for (int i = 0; i < UNIT_VISIBLE_CARD_COUNT; i++)
		{
			// Card objects are numbered from 1 while the array is 0-based, hence i + 1.
			this._unitCardHolderList[i].holder = this._CardNode.transform.FindChild(string.Format("BigHeroCard_{0}", i + 1)).gameObject;
			Transform trans = this._unitCardHolderList[i].holder.transform;
			this._unitCardHolderList[i].unitCardImg = trans.FindChild("HeroImage").gameObject.GetComponent<UITexture>();
			this._unitCardHolderList[i].unitLevelLabel = trans.FindChild("CardLevel").gameObject.GetComponent<UILabel>();
			this._unitCardHolderList[i].unitNameLabel = trans.FindChild("CardName").gameObject.GetComponent<UILabel>();
			this._unitCardHolderList[i].attributeIcon = trans.FindChild("AttributeIcon").gameObject.GetComponent<UISprite>();
			this._unitCardHolderList[i].attackStyleIcon = trans.FindChild("AttributeIcon2").gameObject.GetComponent<UISprite>();
			this._unitCardHolderList[i].uiAction = trans.FindChild("HeroFrame").gameObject.GetComponent<UIAction>();
			this._unitCardHolderList[i].conditionNode = trans.FindChild("HeroCondition").gameObject;
			this._unitCardHolderList[i].batchedNode = this._unitCardHolderList[i].conditionNode.transform.FindChild("txt_batched").gameObject;
			this._unitCardHolderList[i].exploreNode = this._unitCardHolderList[i].conditionNode.transform.FindChild("txt_Exploration").gameObject;
			this._unitCardHolderList[i].unit = null;
			// The pose is saved before any drag touches the transform, so it is the resting pose
			// every card returns to.
			this._initCardTranInfoList[i].localPos = trans.localPosition;
			this._initCardTranInfoList[i].localScale = trans.localScale;
			this._initCardTranInfoList[i].localRotation = trans.localRotation;
		}
		// The index argument fixes the slot order that updateFormation and the drop raycasts rely
		// on.
		this.bindFormationUnitHolder(this._FrontLeftFormationUnitNode,"FrontLeftCard",0);
		this.bindFormationUnitHolder(this._FrontRightFormationUnitNode,"FrontRightCard",1);
		this.bindFormationUnitHolder(this._BackLeftFormationUnitNode,"BackLeftCard",2);
		this.bindFormationUnitHolder(this._BackRightFormationUnitNode,"BackRightCard",3);
	}

	/// <summary>
	/// Fills one formation slot entry from fixed child names under the given node.
	/// </summary>
	private void bindFormationUnitHolder(GameObject holder, string holderName, int index)
	{
		this._formationUnitHolderList[index].holder = holder;
		Transform trans = this._formationUnitHolderList[index].holder.transform;
		this._formationUnitHolderList[index].unitIcon = trans.FindChild("SmallHeroCard").GetComponent<UISprite>();
		this._formationUnitHolderList[index].attackStyleIcon = trans.FindChild("AttriuteIcon").GetComponent<UISprite>();
		this._formationUnitHolderList[index].unitLevel = trans.FindChild("CardLevel").GetComponent<UILabel>();
		this._formationUnitHolderList[index].unit = null;
	}

	/// <summary>
	/// Resets all drag and scroll state to the first unit before refreshing, so the panel opens on
	/// unit 0 with no drag in progress.
	/// </summary>
	public override void Open()
	{
		SSingleton<EventManager>.Inst.AddUIEventHandler(new Action<UIEvent>(this.ProcessUIEventHandler));
		User user = World.Inst.GetUser();
		List<Unit> unitList = user.GetUnitList();
		this._lastDragPosX = 0f;
		this._accumulateLerpValue = 0f;
		this._moveUnitCardIndex = 0;
		this._dragType = UIFormationPanel.eDragType.None;
		this._dragUnitDataId = 0;
		this._dragUnitFormationIndex = -1;
		this._DragCursor.SetActive(false);
		// One scroll step per unit, so the bar snaps to positions that OnCardScrollChanged maps
		// back to a unit index.
		this._CardScrollBar.numberOfSteps = unitList.Count;
		this.updateUnitCard();
		this.updateFormation();
		this.updateCardScrollBar();
		this.updateCardScrollLabel();
		// The popup is hidden here; Open(args) shows it again afterward when asked.
		this._UIUnitUpgradePopUp.Hide();
	}

	/// <summary>
	/// args[0] must be a boxed int; it is unboxed as a unit index for User.GetUnit, and no popup is
	/// shown when that returns null.
	/// </summary>
	public override void Open(params object[] args)
	{
		this.Open();
		int unitIndex = (int)args[0];
		Unit unit = World.Inst.GetUser().GetUnit(unitIndex);
		if (unit == null)
		{
			return;
		}
		this._UIUnitUpgradePopUp.ShowProperty(unit);
	}

	/// <summary>
	/// Removes the handler added in Open; a delegate built from the same instance method compares
	/// equal to the one registered.
	/// </summary>
	public override void Close()
	{
		SSingleton<EventManager>.Inst.RemoveUIEventHandler(new Action<UIEvent>(this.ProcessUIEventHandler));
	}

	/// <summary>
	/// Fills the five cards around _moveUnitCardIndex, where card i shows unit _moveUnitCardIndex +
	/// i - 2. With the index at 0 and three units, cards 0 and 1 (indices -2 and -1) are hidden and
	/// cards 2, 3 and 4 show units 0, 1 and 2. It then writes the middle card's stats to the
	/// selected-card labels.
	/// </summary>
	private void updateUnitCard()
	{
		Log.Debug(LogModule.UIFormation, "UIFormationPanel::updateUnitCard", new object[]{
			
		});
		User user = World.Inst.GetUser();
		List<Unit> unitList = user.GetUnitList();
		Formation formation = user.GetFormation();
		int[] formationUnitList = formation.GetFormationUnitList();
		List<ExploreRuinStageInfo> ExploreRuinStageInfoList = user.GetExploreRuinStageInfoList();
		for (int i = 0; i < UNIT_VISIBLE_CARD_COUNT; i++)
		{
			int unitIndex = this._moveUnitCardIndex + i - 2;
			Transform trans = this._unitCardHolderList[i].holder.transform;
			// Every refresh first restores the resting pose, which undoes any partial rotation
			// left by rotateCard.
			trans.localPosition = this._initCardTranInfoList[i].localPos;
			trans.localScale = this._initCardTranInfoList[i].localScale;
			trans.localRotation = this._initCardTranInfoList[i].localRotation;
			if (unitList.Count <= unitIndex || unitIndex < 0)
			{
				this._unitCardHolderList[i].holder.SetActive(false);
				this._unitCardHolderList[i].unit = null;
			}
			else
			{
				Unit unit = unitList[unitIndex];
				DTUnit dtUnit = DataManager.GetDTUnit(unit.GetDataID());
				this._unitCardHolderList[i].holder.SetActive(true);
				this._unitCardHolderList[i].unitCardImg.mainTexture = SBehaviourSingleton<GameManager>.Inst.LoadUnitCardTexure(dtUnit.Image);
				this._unitCardHolderList[i].unitLevelLabel.text = string.Format("LV.{0}", unit.GetLevel());
				this._unitCardHolderList[i].unitNameLabel.text = dtUnit.UnitName;
				this._unitCardHolderList[i].unit = unit;
				this._unitCardHolderList[i].attributeIcon.spriteName = ContentsHelper.GetAttributeIcon(dtUnit.Attribute);
				this._unitCardHolderList[i].attackStyleIcon.spriteName = ContentsHelper.GetAttackStyleIcon(dtUnit.AttackStyle);
				// The formation list holds unit data ids, so it is compared with dtUnit.ID; a unit
				// in the formation shows the batched tag even if it is also in an exploration
				// entry.
				if (ContainerHelper.IsCondition<int>(formationUnitList, (int formationUnit) => formationUnit == dtUnit.ID))
				{
					this._unitCardHolderList[i].conditionNode.SetActive(true);
					this._unitCardHolderList[i].batchedNode.SetActive(true);
					this._unitCardHolderList[i].exploreNode.SetActive(false);
				}
				else if (ContainerHelper.IsCondition<ExploreRuinStageInfo>(ExploreRuinStageInfoList, (ExploreRuinStageInfo exploreInfo) => exploreInfo.unitDataID == dtUnit.ID))
				{
					this._unitCardHolderList[i].conditionNode.SetActive(true);
					this._unitCardHolderList[i].batchedNode.SetActive(false);
					this._unitCardHolderList[i].exploreNode.SetActive(true);
				}
				else
				{
					this._unitCardHolderList[i].conditionNode.SetActive(false);
					this._unitCardHolderList[i].batchedNode.SetActive(false);
					this._unitCardHolderList[i].exploreNode.SetActive(false);
				}
			}
		}
		// With no unit on the middle card, the selected-card labels keep their previous text.
		if (this._unitCardHolderList[2].unit == null)
		{
			return;
		}
		// HP, ATT and DEF come from a Stat initialised from the unit, while power comes from the
		// unit itself.
		Stat stat = new Stat();
		stat.InitializeUnitStat(this._unitCardHolderList[2].unit);
		DTUnit curUnitInfo = DataManager.GetDTUnit(this._unitCardHolderList[2].unit.GetDataID());
		this._SelectedCardPower.text = this._unitCardHolderList[2].unit.GetUnitPower().ToString();
		this._SelectedCardHP.text = stat.HPMAX.ToString();
		this._SelectedCardATT.text = stat.ATT.ToString();
		this._SelectedCardDEF.text = stat.DEF.ToString();
	}

	/// <summary>
	/// Maps the index to the bar value: with 5 units each step is 1/4 = 0.25, so index 3 gives
	/// 0.75. With zero or one unit the bar is left untouched, which also avoids a division by zero.
	/// </summary>
	private void updateCardScrollBar()
	{
		User user = World.Inst.GetUser();
		List<Unit> unitList = user.GetUnitList();
		if (unitList == null || unitList.Count <= 1)
		{
			return;
		}
		float valuePerStep = 1f / (unitList.Count - 1);
		float curValue = this._moveUnitCardIndex * valuePerStep;
		// Clamped so that an index past the last unit still gives the bar's maximum of 1.
		if (1f < curValue)
		{
			curValue = 1f;
		}
		this._CardScrollBar.value = curValue;
	}

	private void updateCardScrollLabel()
	{
		User user = World.Inst.GetUser();
		List<Unit> unitList = user.GetUnitList();
		// Shown 1-based, so index 0 reads 1.
		this._CardScrollCurCountLabel.text = (this._moveUnitCardIndex + 1).ToString();
		this._CardScrollMaxCountLabel.text = unitList.Count.ToString();
	}

	/// <summary>
	/// Refreshes the four slots, the summed power of the occupied slots, and the front and back
	/// formation levels, bonuses and level-up costs.
	/// </summary>
	private void updateFormation()
	{
		User user = World.Inst.GetUser();
		Formation formation = user.GetFormation();
		int totalPower = 0;
		for (int i = 0; i < FORMATION_UNIT_COUNT; i++)
		{
			Unit formationUnit = formation.GetFormationUnit(i);
			if (formationUnit == null)
			{
				this._formationUnitHolderList[i].unitIcon.enabled = false;
				this._formationUnitHolderList[i].attackStyleIcon.enabled = false;
				this._formationUnitHolderList[i].unitLevel.enabled = false;
				this._formationUnitHolderList[i].unit = null;
			}
			else
			{
				this._formationUnitHolderList[i].unitIcon.enabled = true;
				this._formationUnitHolderList[i].attackStyleIcon.enabled = true;
				this._formationUnitHolderList[i].unitLevel.enabled = true;
				DTUnit dtUnit = DataManager.GetDTUnit(formationUnit.GetDataID());
				this._formationUnitHolderList[i].unit = formationUnit;
				this._formationUnitHolderList[i].unitIcon.spriteName = dtUnit.Icon;
				this._formationUnitHolderList[i].attackStyleIcon.spriteName = ContentsHelper.GetAttackStyleIcon(dtUnit.AttackStyle);
				this._formationUnitHolderList[i].unitLevel.text = string.Format("LV.{0}", formationUnit.GetLevel());
				totalPower += formationUnit.GetUnitPower();
			}
		}
		this._FormationTotalPower.text = totalPower.ToString();
		DTUnitFormation frontFormation = DataManager.GetUnitFormation(eUnitFormationType.Front);
		DTUnitFormation backFormation = DataManager.GetUnitFormation(eUnitFormationType.Back);
		this._FormationFrontLevelLabel.text = string.Format("LV.{0}", formation.GetFrontLevel());
		// Ratios are shown as percentages with one decimal, so a ValueRise of 0.025 reads +2.5%.
		this._FormationFrontAddBonusLabel.text = string.Format("+{0:F1}%", frontFormation.ValueRise * 100f);
		this._FormationFrontBonusLabel.text = string.Format("+{0:F1}%", formation.GetFrontBonus() * 100f);
		this._FormationFrontLevelupGoldLabel.text = formation.GetNeedFrontLevelupGold().ToString();
		this._FormationBackLevelLabel.text = string.Format("LV.{0}", formation.GetBackLevel());
		this._FormationBackAddBonusLabel.text = string.Format("+{0:F1}%", backFormation.ValueRise * 100f);
		this._FormationBackBonusLabel.text = string.Format("+{0:F1}%", formation.GetBackBonus() * 100f);
		this._FormationBackLevelupGoldLabel.text = formation.GetNeedBackLevelupGold().ToString();
	}

	/// <summary>
	/// Called when the scroll bar moves; inverts updateCardScrollBar by rounding to the nearest
	/// step. With 5 units, a value of 0.6 gives 0.6 / 0.25 = 2.4, which rounds to index 2.
	/// </summary>
	public void OnCardScrollChanged()
	{
		User user = World.Inst.GetUser();
		List<Unit> unitList = user.GetUnitList();
		if (unitList == null || unitList.Count <= 1)
		{
			return;
		}
		float valuePerStep = 1f / (unitList.Count - 1);
		Log.Debug(LogModule.UIFormation, "UIFormationPanel::OnCardScrollChanged {0} {1} {2} {3}", new object[]{
			this._CardScrollBar.value,
			valuePerStep,
			this._CardScrollBar.value / valuePerStep,
			Mathf.RoundToInt(this._CardScrollBar.value / valuePerStep)
		});
		// The bar position is not rewritten here, so it stays where the user left it until a drag
		// completes.
		this._moveUnitCardIndex = Mathf.RoundToInt(this._CardScrollBar.value / valuePerStep);
		this.updateUnitCard();
		this.updateCardScrollLabel();
	}

	/// <summary>
	/// Receives every movement of a carousel drag. While the type is None it classifies the drag
	/// from its total offset. A mostly horizontal drag becomes Card_Move. A vertical, downward drag
	/// that starts on a card rather than the card node becomes Card_Register, if the formation
	/// accepts that unit. Any other case leaves None, so the next callback tries again.
	/// </summary>
	public void OnDragCallBack(UIActionDragInfo dragInfo)
	{
		Vector3 dragVec = dragInfo.dragPos - dragInfo.dragStartPos;
		if (this._dragType == UIFormationPanel.eDragType.None)
		{
			// A tie, with equal x and y offsets, counts as vertical.
			if (Math.Abs(dragVec.y) < Math.Abs(dragVec.x))
			{
				this._dragType = UIFormationPanel.eDragType.Card_Move;
			}
			else if (dragVec.y < 0f && dragInfo.uiAction.gameObject != this._CardNode.gameObject)
			{
				Unit unit = null;
				for (int i = 0; i < UNIT_VISIBLE_CARD_COUNT; i++)
				{
					// Finds the grabbed card by its frame action; a hidden card has a null unit
					// and ends the check.
					if (this._unitCardHolderList[i].uiAction == dragInfo.uiAction)
					{
						unit = this._unitCardHolderList[i].unit;
						break;
					}
				}
				if (unit == null)
				{
					return;
				}
				Formation formation = World.Inst.GetUser().GetFormation();
				// The formation decides whether this unit may be registered; when it refuses, no
				// cursor appears and the drag stays unclassified.
				if (!formation.CheckRegisterFormationUnit(unit.GetDataID()))
				{
					return;
				}
				this._dragType = UIFormationPanel.eDragType.Card_Register;
				DTUnit dtUnit = DataManager.GetDTUnit(unit.GetDataID());
				this._dragUnitDataId = unit.GetDataID();
				this._DragCursor.SetActive(true);
				this._DragCursor.GetComponent<UISprite>().spriteName = dtUnit.Icon;
			}
		}
		switch (this._dragType)
		{
		case UIFormationPanel.eDragType.Card_Move:
			this.rotateCard(dragVec);
			break;
		case UIFormationPanel.eDragType.Card_Register:
		{
			// The screen position is scaled to 0..1 viewport coordinates and clamped, so the
			// cursor stays on screen even when the pointer leaves it.
			Vector3 dragPos = dragInfo.dragPos;
			dragPos.x = Mathf.Clamp01(dragPos.x / Screen.width);
			dragPos.y = Mathf.Clamp01(dragPos.y / Screen.height);
			this._DragCursor.transform.position = UICamera.mainCamera.ViewportToWorldPoint(dragPos);
			break;
		}
		}
	}

	/// <summary>
	/// Ends a carousel drag. A move snaps to the nearest card: past half a card the index steps
	/// once, within the list bounds. A register drop raycasts from the pointer and, if the hit
	/// collider belongs to a formation slot, asks the formation to put the dragged unit there. Both
	/// paths then clear the drag state and redraw the cards, scroll bar and label.
	/// </summary>
	public void OnDragCompleteCallBack(UIActionDragInfo dragInfo)
	{
		User user = World.Inst.GetUser();
		switch (this._dragType)
		{
		case UIFormationPanel.eDragType.Card_Move:
			// The wheel sound plays on every completed move drag, whether or not the index
			// changes.
			SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_Wheel");
			{
				List<Unit> unitList = user.GetUnitList();
				// A negative offset means the cards moved toward lower slots and brought in later
				// units, so the index goes up.
				if (this._accumulateLerpValue < -0.5f && this._moveUnitCardIndex < unitList.Count - 1)
				{
					this._moveUnitCardIndex++;
				}
				else if (0.5f < this._accumulateLerpValue && 0 < this._moveUnitCardIndex)
				{
					this._moveUnitCardIndex--;
				}
			}
			break;
		case UIFormationPanel.eDragType.Card_Register:
		{
			RaycastHit raycastHit;
			Camera mainCamera = UICamera.mainCamera;
			Ray ray = mainCamera.ScreenPointToRay(dragInfo.dragPos);
			// Only the closest collider hit is checked, so a drop anywhere but on a slot's own
			// object registers nothing.
			if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity))
			{
				for (int i = 0; i < this._formationUnitHolderList.Length; i++)
				{
					if (this._formationUnitHolderList[i].holder == raycastHit.collider.gameObject)
					{
						Formation formation = user.GetFormation();
						formation.RequestRegisterFormationUnit(this._dragUnitDataId, i);
						this.updateFormation();
						break;
					}
				}
			}
			break;
		}
		}
		// This reset runs after the switch, which still reads _dragType and _dragUnitDataId;
		// clearing _lastDragPosX makes the next drag restart the offset in rotateCard.
		this._DragCursor.SetActive(false);
		this._lastDragPosX = 0f;
		this._accumulateLerpValue = 0f;
		this._dragType = UIFormationPanel.eDragType.None;
		this._dragUnitDataId = 0;
		this.updateUnitCard();
		this.updateCardScrollBar();
		this.updateCardScrollLabel();
		Log.Debug(LogModule.UIFormation, "UIFormationPanel::OnDragCompleteCallBack complete", new object[]{
			
		});
	}

	/// <summary>
	/// Receives each movement of a drag that starts on a formation slot. It records the slot index,
	/// shows the cursor with that unit's icon and moves the cursor to the pointer. An empty slot
	/// shows no cursor.
	/// </summary>
	public void OnDragUnitCallBack(UIActionDragInfo dragInfo)
	{
		Unit unit = null;
		for (int i = 0; i < FORMATION_UNIT_COUNT; i++)
		{
			if (this._formationUnitHolderList[i].holder == dragInfo.uiAction.gameObject)
			{
				this._dragUnitFormationIndex = i;
				unit = this._formationUnitHolderList[i].unit;
				break;
			}
		}
		if (unit == null)
		{
			return;
		}
		DTUnit dtUnit = DataManager.GetDTUnit(unit.GetDataID());
		this._dragUnitDataId = unit.GetDataID();
		this._DragCursor.SetActive(true);
		this._DragCursor.GetComponent<UISprite>().spriteName = dtUnit.Icon;
		Vector3 dragPos = dragInfo.dragPos;
		dragPos.x = Mathf.Clamp01(dragPos.x / Screen.width);
		dragPos.y = Mathf.Clamp01(dragPos.y / Screen.height);
		this._DragCursor.transform.position = UICamera.mainCamera.ViewportToWorldPoint(dragPos);
	}

	/// <summary>
	/// Ends a slot drag. Dropped on a slot, the dragged unit is registered at that slot. Dropped
	/// anywhere else, data id 0, the value this panel uses for no unit, is registered at the source
	/// slot. In either case the slot view is refreshed and the drag state cleared.
	/// </summary>
	public void OnDragUnitCompleteCallBack(UIActionDragInfo dragInfo)
	{
		// A negative index means no slot drag is in progress.
		if (this._dragUnitFormationIndex < 0)
		{
			return;
		}
		User user = World.Inst.GetUser();
		Formation formation = user.GetFormation();
		bool isDropOnSlot = false;
		RaycastHit raycastHit;
		Camera mainCamera = UICamera.mainCamera;
		Ray ray = mainCamera.ScreenPointToRay(dragInfo.dragPos);
		if (Physics.Raycast(ray, out raycastHit, float.PositiveInfinity))
		{
			for (int i = 0; i < this._formationUnitHolderList.Length; i++)
			{
				if (this._formationUnitHolderList[i].holder == raycastHit.collider.gameObject)
				{
					isDropOnSlot = true;
					formation.RequestRegisterFormationUnit(this._dragUnitDataId, i);
					break;
				}
			}
		}
		if (!isDropOnSlot)
		{
			formation.RequestRegisterFormationUnit(0, this._dragUnitFormationIndex);
		}
		this.updateFormation();
		this._DragCursor.SetActive(false);
		this._dragUnitDataId = 0;
		this._dragUnitFormationIndex = -1;
		Log.Debug(LogModule.UIFormation, "UIFormationPanel::OnDragUnitCompleteCallBack complete", new object[]{
			
		});
	}

	/// <summary>
	/// Turns horizontal drag distance into carousel motion, where 100 units of drag move one card.
	/// Offsets are measured from the drag start, so the change since the last call is accumulated.
	/// Dragging right past a full card decrements the index, and dragging left increments it. At
	/// the first or last unit the offset is held at ±0.5, so the cards can lean but not step past
	/// the end. Example: at index 3 with the offset at 0.9, a further 40 units right gives 1.3, so
	/// the index becomes 2 and 0.3 remains.
	/// </summary>
	private void rotateCard(Vector3 dragVec)
	{
		User user = World.Inst.GetUser();
		List<Unit> unitList = user.GetUnitList();
		float moveX = dragVec.x - this._lastDragPosX;
		// A zero last position marks a fresh drag, so any stale offset is dropped.
		if (this._lastDragPosX == 0f)
		{
			this._accumulateLerpValue = 0f;
		}
		this._lastDragPosX = dragVec.x;
		float lerpValue = moveX / 100f;
		this._accumulateLerpValue += lerpValue;
		if (this._accumulateLerpValue < -0.5f && unitList.Count - 1 <= this._moveUnitCardIndex)
		{
			this._accumulateLerpValue = -0.5f;
		}
		else if (0.5f < this._accumulateLerpValue && this._moveUnitCardIndex <= 0)
		{
			this._accumulateLerpValue = 0.5f;
		}
		Log.Debug(LogModule.UIFormation, "UIFormationPanel::rotateCard {0}", new object[]{
			this._accumulateLerpValue
		});
		if (1f <= Math.Abs(this._accumulateLerpValue))
		{
			if (0f < this._accumulateLerpValue)
			{
				// Removing the integer part keeps only the fraction, so a flick worth more than
				// one card still steps once per call: 2.4 becomes 0.4 with a single decrement.
				this._accumulateLerpValue -= (int)this._accumulateLerpValue;
				this._moveUnitCardIndex--;
			}
			else
			{
				this._accumulateLerpValue += (int)(-this._accumulateLerpValue);
				this._moveUnitCardIndex++;
			}
			SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_Wheel");
			// A step rebuilds the cards for the new index, which also resets their poses before
			// the interpolation below.
			this.updateUnitCard();
			this.updateCardScrollBar();
			this.updateCardScrollLabel();
		}
		// Each card is interpolated from its resting slot toward the next slot by the fractional
		// offset, and the unclamped lerps let t go past 1. The last card has no next slot, so it
		// reuses the slot 3 to slot 4 segment with t + 1, which carries it beyond slot 4. For
		// example, at an offset of 0.3, card 4 sits at t = 1.3 on that segment.
		if (0f < this._accumulateLerpValue)
		{
			for (int i = 0; i < UNIT_VISIBLE_CARD_COUNT; i++)
			{
				float newLerpValue = this._accumulateLerpValue;
				int transIdx = i;
				if (transIdx == UNIT_VISIBLE_CARD_COUNT - 1)
				{
					transIdx = UNIT_VISIBLE_CARD_COUNT - 2;
					newLerpValue += 1f;
				}
				Transform trans = this._unitCardHolderList[i].holder.transform;
				trans.localPosition = Vector3.SlerpUnclamped(this._initCardTranInfoList[transIdx].localPos, this._initCardTranInfoList[transIdx + 1].localPos, newLerpValue);
				trans.localScale = Vector3.LerpUnclamped(this._initCardTranInfoList[transIdx].localScale, this._initCardTranInfoList[transIdx + 1].localScale, newLerpValue);
				trans.localRotation = Quaternion.SlerpUnclamped(this._initCardTranInfoList[transIdx].localRotation, this._initCardTranInfoList[transIdx + 1].localRotation, newLerpValue);
			}
		}
		else
		{
			// Mirror case for a negative or zero offset: cards move toward the previous slot, and
			// card 0 reuses the slot 1 to slot 0 segment with t + 1 to move beyond slot 0.
			for (int j = 0; j < UNIT_VISIBLE_CARD_COUNT; j++)
			{
				float newLerpValue = -this._accumulateLerpValue;
				int transIdx = j;
				if (transIdx == 0)
				{
					transIdx = 1;
					newLerpValue += 1f;
				}
				Transform trans = this._unitCardHolderList[j].holder.transform;
				trans.localPosition = Vector3.SlerpUnclamped(this._initCardTranInfoList[transIdx].localPos, this._initCardTranInfoList[transIdx - 1].localPos, newLerpValue);
				trans.localScale = Vector3.LerpUnclamped(this._initCardTranInfoList[transIdx].localScale, this._initCardTranInfoList[transIdx - 1].localScale, newLerpValue);
				trans.localRotation = Quaternion.SlerpUnclamped(this._initCardTranInfoList[transIdx].localRotation, this._initCardTranInfoList[transIdx - 1].localRotation, newLerpValue);
			}
		}
	}

	/// <summary>
	/// Checks gold first, then the level cap, showing a confirm box with the matching text key for
	/// a failure; the level-up is requested only when both checks pass. ProcessUIEventHandler
	/// refreshes the labels when a FormationLevelup event arrives.
	/// </summary>
	public void OnClickFormationFrontLevelup()
	{
		User user = World.Inst.GetUser();
		Formation formation = user.GetFormation();
		if (user.Gold < formation.GetNeedFrontLevelupGold())
		{
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackfund", null);
			return;
		}
		// A front level at or above the cap counts as capped.
		if (formation.GetLimitFomationLevel() <= formation.GetFrontLevel())
		{
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackAccountLevel", null);
			return;
		}
		formation.RequestLevelupFront();
	}

	/// <summary>
	/// Same checks as the front level-up, applied to the back level and its cost.
	/// </summary>
	public void OnClickFormationBackLevelup()
	{
		User user = World.Inst.GetUser();
		Formation formation = user.GetFormation();
		if (user.Gold < formation.GetNeedBackLevelupGold())
		{
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackfund", null);
			return;
		}
		if (formation.GetLimitFomationLevel() <= formation.GetBackLevel())
		{
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackAccountLevel", null);
			return;
		}
		formation.RequestLevelupBack();
	}

	/// <summary>
	/// Opens the unit info popup for the long-pressed carousel card, passing its unit data id;
	/// presses from actions that belong to no card are ignored.
	/// </summary>
	public void OnHoldUnit(UIAction uiAction)
	{
		int holderIndex = -1;
		for (int i = 0; i < this._unitCardHolderList.Length; i++)
		{
			if (this._unitCardHolderList[i].uiAction == uiAction)
			{
				holderIndex = i;
				break;
			}
		}
		if (holderIndex == -1)
		{
			return;
		}
		SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIUnitInfoPopUpPanel>(new object[]{
			this._unitCardHolderList[holderIndex].unit.GetDataID()
		});
	}

	/// <summary>
	/// Same as OnHoldUnit but for a formation slot; an empty slot opens nothing.
	/// </summary>
	public void OnHoldFormationUnit(UIAction uiAction)
	{
		Unit unit = null;
		for (int i = 0; i < FORMATION_UNIT_COUNT; i++)
		{
			if (this._formationUnitHolderList[i].holder == uiAction.gameObject)
			{
				unit = this._formationUnitHolderList[i].unit;
				break;
			}
		}
		if (unit == null)
		{
			return;
		}
		SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIUnitInfoPopUpPanel>(new object[]{
			unit.GetDataID()
		});
	}

	public void OnClickTip()
	{
		// 인자 없이 열어야 Open() 이 첫 페이지를 보여준다 (open without args so Open() shows page 1)
		SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UIHelpHeroPanel>();
	}

	/// <summary>
	/// Opens the upgrade popup for the middle card's unit, which is the list entry at
	/// _moveUnitCardIndex.
	/// </summary>
	public void OnClickUnitUpgrade()
	{
		User user = World.Inst.GetUser();
		List<Unit> unitList = user.GetUnitList();
		this._UIUnitUpgradePopUp.Show(unitList[this._moveUnitCardIndex]);
	}

	/// <summary>
	/// Handler registered in Open; only FormationLevelup is acted on, by refreshing the formation
	/// view and playing the upgrade sound.
	/// </summary>
	public void ProcessUIEventHandler(UIEvent uiEvent)
	{
		UIEventCmd cmd = uiEvent.cmd;
		if (cmd == UIEventCmd.FormationLevelup)
		{
			this.updateFormation();
			SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_GearUpgraded");
		}
	}

	/// <summary>
	/// Refreshes the cards and the formation without touching the scroll bar or the drag state.
	/// </summary>
	public void UpdateContents()
	{
		this.updateUnitCard();
		this.updateFormation();
	}

	/// <summary>
	/// Returns to the main home panel.
	/// </summary>
	public void OnClickBack()
	{
		SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.ShowMainHomePanel();
	}

	/// <summary>
	/// Escape first closes the upgrade popup if it is open and otherwise leaves the panel; in both
	/// cases it reports the event as handled.
	/// </summary>
	public override bool ProcessEscapeEvent()
	{
		if (this._UIUnitUpgradePopUp.gameObject.activeSelf)
		{
			this._UIUnitUpgradePopUp.OnClickHide();
			return true;
		}
		this.OnClickBack();
		return true;
	}
}
