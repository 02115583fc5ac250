/*
 * Runs a card screen with three views: a five-slot carousel of the skill cards that share the
 * selected unit's attribute, five equip slots for that unit, and a strip of five unit icons. Open
 * selects the first unit, builds the filtered and sorted card list and refreshes every view. The
 * input handlers then change _selectedUnitDataId, _moveCardIndex or _moveUnitIndex and call the
 * matching update methods, which re-read everything from the user. A horizontal drag builds a
 * fractional offset that animates the cards between their saved rest transforms and steps the
 * centre index one whole card at a time. A downward card drag, or a drag that starts on an equip
 * slot, ends in a raycast that equips, swaps or unequips.
 */
using UnityEngine;
using System.Collections.Generic;

/// @Class UIMainCardPanel
/// @desc
/// - Main Card Panel의 Controller
/// - Main Card View와 연동
///
/// 1. 스킬카드 Holder 5개 스와프
/// 2. 스킬카드 Holder에서 스킬카드 Holder로 드래그하여 슬롯에 장착
/// 3. 팀원 Holder 5개 스와프
/// 4. 장착된 스킬카드 인벤으로 해제
/// 5. 팀원들의 장착 스킬카드 정보표시
///
public class UIMainCardPanel : 
    UIBasePanel
{
    /// <summary>
    /// Hidden on Open, shown by ShowCardAwakePopUp, and closed first by ProcessEscapeEvent while it
    /// is active.
    /// </summary>
    public UICardUpgradePopUp _UiCardUpgradePopUp;
    /// <summary>
    /// Slot 2 of 0..4 is the middle of the carousel. updateSkillCardHolder maps slot i to list
    /// index _moveCardIndex + i - 2, so this slot always shows the card at _moveCardIndex, and the
    /// detail labels and awake button use it.
    /// </summary>
    public const int CENTER_CARD_INDEX = 2;
    /// <summary>
    /// These counts must match the scene children that Awake looks up (BigHeroCard_1..5, Slot1..5,
    /// Hero1..5). A missing child makes FindChild return null, and the chained .gameObject then
    /// throws.
    /// </summary>
    public const int MAX_VISIBLE_CARD_IMAGE_COUNT = 5;
    public const int MAX_EQUIP_CARD_COUNT = 5;
    public const int MAX_UNIT_COUNT = 5;

    public GameObject _CardImageNode;
    public GameObject _EquipCardNode;
    public GameObject _UnitNode;
    public GameObject _DragCursor;
    public UIScrollBar _CardScrollBar;
    public UILabel _CardScrollCurCountLabel;
    public UILabel _CardScrollMaxCountLabel;

    public UILabel _SkillCardPowerLabel;
    public UILabel _SkillNameLabel;
    public UILabel _SkilExplainLabel;
    public UILabel _SkillCardBonusStatLabel;
    public UILabel _SkillCardBonusStatValueLabel;
    public GameObject _AwakeFinishBtnNode;
    public GameObject _NotAwakeTextNode;

    /// <summary>
    /// Cached widgets of one carousel slot plus the card it currently shows. skillCard is null
    /// while the slot is hidden because its list index falls outside _usableSkillCardList.
    /// </summary>
    public struct SkillCardHolder
    {
        public GameObject holder;
        public UITexture cardImg;
        public UISprite cardFrame;
        public UILabel cardLevelLabel;
        public UILabel cardNameLabel;
        public UISprite attributeIcon;
        public UIAction uiAction;
        public GameObject newIconNode;
        public GameObject batchedNode;
        public GameObject myselfTextBatchedNode;
        public GameObject otherTextBatchedNode;
        public SkillCard skillCard;
    }
    SkillCardHolder[] _skillCardHolderList = new SkillCardHolder[MAX_VISIBLE_CARD_IMAGE_COUNT];

    /// <summary>
    /// Slot i mirrors index i of the unit's equip array. Drop handlers find a slot by comparing
    /// holder with the GameObject of the raycast collider.
    /// </summary>
    public struct EquipCardHolder
    {
        public GameObject holder;
        public UISprite cardIcon;
        public UISprite attributeIcon;
        public UILabel cardLevel;
        public UISprite cardTypeIcon;
        public UISprite cardAreaIcon;
        public SkillCard skillCard;
    }
    EquipCardHolder[] _equipCardHolderList = new EquipCardHolder[MAX_EQUIP_CARD_COUNT];

    /// <summary>
    /// unit is null for slots past the end of the user's unit list.
    /// </summary>
    public struct UnitHolder
    {
        public GameObject holder;
        public UISprite unitIcon;
        public UISprite attackStyleIcon;
        public UILabel unitLevel;
        public Unit unit;
    }
    UnitHolder[] _unitHolderList = new UnitHolder[MAX_UNIT_COUNT];

    /// <summary>
    /// Rest transform of one carousel slot, captured once in Awake. updateSkillCardHolder snaps
    /// cards back to it, and rotateCard interpolates between neighbouring entries.
    /// </summary>
    public struct InitCardTranInfo
    {
        public Vector3 localPos;
        public Vector3 localScale;
        public Quaternion localRotation;
    }
    InitCardTranInfo[] _initCardTranInfoList = new InitCardTranInfo[MAX_VISIBLE_CARD_IMAGE_COUNT];

    /// <summary>
    /// Index in _usableSkillCardList of the centre card. The drag, scroll and recentre paths keep
    /// it within 0..Count-1 whenever the list is not empty.
    /// </summary>
    int _moveCardIndex = 0;
    /// <summary>
    /// Index of the unit shown in the first unit slot. It ranges from 0 to Count-5 and wraps at
    /// both ends when there are more than five units.
    /// </summary>
    int _moveUnitIndex = 0;

    /// <summary>
    /// Stays None until the first drag callback of a gesture classifies it, and is reset to None in
    /// OnDragCompleteCallBack.
    /// </summary>
    public enum eDragType
    {
        None = 0,
        Card_Move,
        Card_Register,
    }

    eDragType _dragType = eDragType.None;
    /// <summary>
    /// Data id of the card being dragged, or 0 when no drag is active.
    /// </summary>
    int _dragCardDataId = 0;
    /// <summary>
    /// Equip slot where the current icon drag started, or -1 when there is none.
    /// OnDragCardIconCompleteCallBack ignores the drop while it is negative.
    /// </summary>
    int _dragCardEquipIndex = -1;
    /// <summary>
    /// Horizontal offset of the previous drag sample in rotateCard. A value of 0 also marks the
    /// first sample of a drag.
    /// </summary>
    float _lastDragPosX = 0.0f;
    /// <summary>
    /// Carousel offset measured in card widths. A positive value moves toward the previous card and
    /// a negative value toward the next card. Its whole part is moved into _moveCardIndex as it
    /// builds up.
    /// </summary>
    float _accumulateLerpValue = 0.0f;
    int _selectedUnitDataId = 0;
    /// <summary>
    /// Cards whose attribute matches the selected unit, sorted by SortSkillCard. The carousel,
    /// scroll bar and labels all index into this list.
    /// </summary>
    List<SkillCard> _usableSkillCardList = null;

	/// <summary>
	/// Caches every holder's child widgets by their fixed child names and records each carousel
	/// card's rest transform. It must run before Open and before any update, because they read
	/// these arrays.
	/// </summary>
	private void Awake()
    {
        _usableSkillCardList = new List<SkillCard>();
        _usableSkillCardList.Clear();

        for ( int i = 0; i < MAX_VISIBLE_CARD_IMAGE_COUNT; ++i )
        {
            _skillCardHolderList[i].holder = _CardImageNode.transform.FindChild(string.Format("BigHeroCard_{0}", i + 1)).gameObject;

            Transform tran = _skillCardHolderList[i].holder.transform;
            _skillCardHolderList[i].cardImg = tran.FindChild("HeroImage").gameObject.GetComponent<UITexture>();
            _skillCardHolderList[i].cardFrame = tran.FindChild("HeroFrame").gameObject.GetComponent<UISprite>();
            _skillCardHolderList[i].cardLevelLabel = tran.FindChild("CardLevel").gameObject.GetComponent<UILabel>();
            _skillCardHolderList[i].cardNameLabel = tran.FindChild("CardName").gameObject.GetComponent<UILabel>();
            _skillCardHolderList[i].attributeIcon = tran.FindChild("AttributeIcon").gameObject.GetComponent<UISprite>();
            _skillCardHolderList[i].uiAction = tran.FindChild("HeroFrame").gameObject.GetComponent<UIAction>();
            _skillCardHolderList[i].batchedNode = tran.FindChild("HeroCondition").gameObject;
            _skillCardHolderList[i].newIconNode = tran.FindChild("NewIcon").gameObject;

            // These text nodes are children of HeroCondition, so they can only appear while
            // batchedNode is active.
            _skillCardHolderList[i].myselfTextBatchedNode = _skillCardHolderList[i].batchedNode.transform.FindChild("txt_batched").gameObject;
            _skillCardHolderList[i].otherTextBatchedNode = _skillCardHolderList[i].batchedNode.transform.FindChild("txt_otherbatched").gameObject;

            _skillCardHolderList[i].skillCard = null;

            // The rest transforms are captured before any drag moves the cards. rotateCard and
            // updateSkillCardHolder treat them as the fixed slot layout.
            _initCardTranInfoList[i].localPos = tran.localPosition;
            _initCardTranInfoList[i].localScale = tran.localScale;
            _initCardTranInfoList[i].localRotation = tran.localRotation;
        }

        for ( int i = 0; i < MAX_EQUIP_CARD_COUNT; ++i )
        {
            _equipCardHolderList[i].holder = _EquipCardNode.transform.FindChild(string.Format("Slot{0}", i + 1)).gameObject;

            Transform tran = _equipCardHolderList[i].holder.transform;
            _equipCardHolderList[i].cardIcon = tran.FindChild("SmallCard").gameObject.GetComponent<UISprite>();
            _equipCardHolderList[i].attributeIcon = tran.FindChild("AttriuteIcon").gameObject.GetComponent<UISprite>();
            _equipCardHolderList[i].cardTypeIcon = tran.FindChild("SkillTypeIcon").gameObject.GetComponent<UISprite>();
            _equipCardHolderList[i].cardAreaIcon = tran.FindChild("SkillAreaIcon").gameObject.GetComponent<UISprite>();
            _equipCardHolderList[i].cardLevel = tran.FindChild("CardLevel").gameObject.GetComponent<UILabel>();
            _equipCardHolderList[i].skillCard = null;
        }

        for ( int i = 0; i < MAX_UNIT_COUNT; ++i )
        {
            _unitHolderList[i].holder = _UnitNode.transform.FindChild(string.Format("Hero{0}", i + 1)).gameObject;

            Transform tran = _unitHolderList[i].holder.transform;
            _unitHolderList[i].unitIcon = tran.FindChild("Icon").gameObject.GetComponent<UISprite>();
            _unitHolderList[i].attackStyleIcon = tran.FindChild("AttriuteIcon").gameObject.GetComponent<UISprite>();
            _unitHolderList[i].unitLevel = tran.FindChild("Level").gameObject.GetComponent<UILabel>();
            _unitHolderList[i].unit = null;
        }
    }

    /// <summary>
    /// Registers ProcessUIEventHandler, which Close removes. When the user has no units it logs and
    /// returns after registering, without refreshing any view.
    /// </summary>
    public override void Open()
    {
        SSingleton<EventManager>.Inst.AddUIEventHandler(ProcessUIEventHandler);

        User user = World.Inst.GetUser();
        var unitList = user.GetUnitList();

        if ( null == unitList || 1 > unitList.Count )
        {
            Log.Error(LogModule.UIMainCard, "UIMainCardPanel::Open Error : Invalid Unit ");

            return;
        }

        _UiCardUpgradePopUp.Hide();

        // The first unit is selected by default. setupUsableSkillCardList filters by this unit, so
        // it has to come after the selection.
        _selectedUnitDataId = unitList[0].GetDataID();

        setupUsableSkillCardList();
        
        // Init
        _lastDragPosX = 0.0f;
        // Clears any half-finished drag state so the first drag after opening starts from a zero
        // offset with the cursor hidden.
        _accumulateLerpValue = 0.0f;

        _moveCardIndex = 0;
        _moveUnitIndex = 0;

        _dragType = eDragType.None;
        _dragCardDataId = 0;
        _dragCardEquipIndex = -1;
        _DragCursor.SetActive(false);

        updateSkillCardHolder();
        updateCardScrollBar();
        updateCardScrollLabel();
        updateEquipCardHolder();
        updateUnitHolder();
    }

    /// <summary>
    /// Refreshes card visuals and equip slots without rebuilding the list or moving the index, so
    /// the same centre card stays in view.
    /// </summary>
    public void UpdateByAwakeCard()
    {        
        updateSkillCardHolder();
        updateEquipCardHolder();
    }

    /// <summary>
    /// Rebuilds the list because card data may have changed, then recentres on mainCard by
    /// reference equality. FindIndex returns -1 when the card is no longer listed, and the index
    /// then falls back to the first card.
    /// </summary>
    public void UpdateByCombinationCard(SkillCard mainCard)
    {        
        setupUsableSkillCardList();

        _moveCardIndex = _usableSkillCardList.FindIndex(
            delegate(SkillCard skillCard) {
                return skillCard == mainCard;
            });
        if ( _moveCardIndex < 0 ) _moveCardIndex = 0;

        updateSkillCardHolder();
        updateCardScrollBar();
        updateCardScrollLabel();
    }

    public void UpdateByCombinationCard()
    {
        
    }

    /// <summary>
    /// Clears the user's newly acquired card records, so the New icons set in updateSkillCardHolder
    /// last only until the panel closes. It also unregisters the handler added in Open.
    /// </summary>
    public override void Close()
    {
        World.Inst.GetUser().ClearAcquireNewCardList();
        World.Inst.GetUser().ResetAcquireNewCard();

        SSingleton<EventManager>.Inst.RemoveUIEventHandler(ProcessUIEventHandler);
    }

    /// <summary>
    /// Keeps only the user's cards whose table Attribute equals the selected unit's Attribute, then
    /// sorts them. When the unit is not found it returns before Clear, so the previous list stays
    /// in place.
    /// </summary>
    void setupUsableSkillCardList()
    {
        User user = World.Inst.GetUser();
        Unit targetUnit = user.GetUnit(_selectedUnitDataId);

        if ( null == targetUnit )
        {
            Log.Error(LogModule.UIMainCard, "UIMainCardPanel::setupUsableSkillCardList Error : Invalid Unit {0}", _selectedUnitDataId);

            return;
        }

        var skillCardList = user.GetSkillCardList();

        _usableSkillCardList.Clear();

        DTUnit unitData = targetUnit.GetDTUnit();
        foreach ( var skillCard in skillCardList )
        {
            if ( unitData.Attribute == skillCard.GetDTSkillCard().Attribute )
            {
                _usableSkillCardList.Add(skillCard);
            }
        }

        _usableSkillCardList.Sort(SortSkillCard);
    }

    /// <summary>
    /// Fills slot i with list entry _moveCardIndex + i - 2. For example, with _moveCardIndex 0 and
    /// 3 cards, slots 0 and 1 map to -2 and -1 and are hidden, while slots 2..4 show cards 0..2.
    /// Every transform is reset first so cards moved by rotateCard snap back to rest.
    /// </summary>
    void updateSkillCardHolder()
    {
        Log.Debug(LogModule.UIMainCard, "UIMainCardPanel::updateSkillCardHolder");

        // Show Card Image
        User user = World.Inst.GetUser();

        Unit unit = user.GetUnit(_selectedUnitDataId);
        int[] equipSkillCardList = unit.GetEquipSkillCardList();

        var newSkillCardList = user.GetAcquireNewCardList();

        for ( int i = 0; i < MAX_VISIBLE_CARD_IMAGE_COUNT; ++i )
        {
            int idx = _moveCardIndex + i - 2;

            // Init
            Transform trans = _skillCardHolderList[i].holder.transform;

            trans.localPosition = _initCardTranInfoList[i].localPos;
            trans.localScale = _initCardTranInfoList[i].localScale;
            trans.localRotation = _initCardTranInfoList[i].localRotation;

            if ( _usableSkillCardList.Count <= idx || 0 > idx )
            {
                _skillCardHolderList[i].holder.SetActive(false);
                _skillCardHolderList[i].skillCard = null;

                continue;
            }

            SkillCard skillCard = _usableSkillCardList[idx];
            DTSkillCard tsb = skillCard.GetDTSkillCard();

            // Set
            _skillCardHolderList[i].holder.SetActive(true);

            _skillCardHolderList[i].cardImg.mainTexture = SBehaviourSingleton<GameManager>.Inst.LoadSkillCardTexure(tsb.CardImage);
            _skillCardHolderList[i].cardFrame.spriteName = ContentsHelper.GetCardFrame(tsb.CardRankType);
            _skillCardHolderList[i].cardLevelLabel.text = string.Format("LV.{0}", skillCard.GetLevel());
            _skillCardHolderList[i].cardNameLabel.text = tsb.CardName;
            _skillCardHolderList[i].skillCard = skillCard;
            _skillCardHolderList[i].attributeIcon.spriteName = ContentsHelper.GetAttributeIcon(tsb.Attribute);

            // The New icon is matched by card table ID, the same value SortSkillCard breaks ties
            // on.
            if ( newSkillCardList.Contains(tsb.ID) )
            {
                _skillCardHolderList[i].newIconNode.SetActive(true);
            }
            else
            {
                _skillCardHolderList[i].newIconNode.SetActive(false);
            }

            // An equip unit data id above 0 means the card is equipped on some unit. The two text
            // nodes tell the selected unit apart from any other unit.
            var equipUnitDataId = skillCard.GetEquipUnitDataId();
            if ( 0 < equipUnitDataId )
            {
                _skillCardHolderList[i].batchedNode.SetActive(true);

                if ( _selectedUnitDataId == equipUnitDataId )
                {
                    _skillCardHolderList[i].myselfTextBatchedNode.SetActive(true);
                    _skillCardHolderList[i].otherTextBatchedNode.SetActive(false);
                }
                else
                {
                    _skillCardHolderList[i].myselfTextBatchedNode.SetActive(false);
                    _skillCardHolderList[i].otherTextBatchedNode.SetActive(true);
                }
            }
            else
            {
                _skillCardHolderList[i].batchedNode.SetActive(false);
            }
        }

        // When the centre slot is empty, which happens with an empty list, the detail labels keep
        // their previous text.
        if ( _skillCardHolderList[CENTER_CARD_INDEX].skillCard == null ) return;

        var dtSkillCard = _skillCardHolderList[CENTER_CARD_INDEX].skillCard.GetDTSkillCard();
        var dtSkill = DataManager.GetDTSkill(dtSkillCard.SkillID);

        _SkillCardPowerLabel.text = _skillCardHolderList[CENTER_CARD_INDEX].skillCard.GetPower().ToString();
        _SkillNameLabel.text = dtSkill.SkillName;
        _SkilExplainLabel.text = dtSkill.GetSkillExplain(_skillCardHolderList[CENTER_CARD_INDEX].skillCard.GetLevel());

        _SkillCardBonusStatLabel.text = ContentsHelper.GetStatName(dtSkillCard.CardStatType);
        // The bonus grows linearly from level 1: base + (level - 1) * rise. For example, base 2.0,
        // rise 0.5 and level 3 give 2.0 + 2 * 0.5 = 3.0, shown as "+3.0%".
        float bonusValue = dtSkillCard.CardStatBaseValue + ( _skillCardHolderList[CENTER_CARD_INDEX].skillCard.GetLevel() - 1 ) * dtSkillCard.CardStatRiseValue;
        _SkillCardBonusStatValueLabel.text = string.Format("+{0:F1}%", bonusValue);
        
        if ( _skillCardHolderList[CENTER_CARD_INDEX].skillCard != null)
        {
            _NotAwakeTextNode.SetActive(true);
            _AwakeFinishBtnNode.SetActive(false);
        }
        else
        {
            _NotAwakeTextNode.SetActive(false);
            _AwakeFinishBtnNode.SetActive(false);
        }
    }

    /// <summary>
    /// Clears each slot, then refills it from the unit's equip array. An index past the array's
    /// end, an entry of 0, or an id the user cannot resolve leaves the slot empty with skillCard
    /// null, so the hold and icon-drag handlers skip it.
    /// </summary>
    void updateEquipCardHolder()
    {
        User user = World.Inst.GetUser();

        Formation formation = user.GetFormation();
        Unit unit = user.GetUnit(_selectedUnitDataId);
        if ( null == unit )
        {
            Log.Error(LogModule.UIMainCard, "UIMainCardPanel::updateEquipCardHolder Error : Invalid Unit {0}", _selectedUnitDataId);

            return;
        }
        
        int[] equipSkillCardList = unit.GetEquipSkillCardList();

        for ( int i = 0; i < MAX_EQUIP_CARD_COUNT; ++i )
        {
            _equipCardHolderList[i].cardIcon.enabled = false;
            _equipCardHolderList[i].attributeIcon.enabled = false;
            _equipCardHolderList[i].cardTypeIcon.enabled = false;
            _equipCardHolderList[i].cardAreaIcon.enabled = false;
            _equipCardHolderList[i].cardLevel.enabled = false;
            _equipCardHolderList[i].skillCard = null;
           
            if ( equipSkillCardList.Length <= i || 0 == equipSkillCardList[i] ) continue;

            SkillCard skillCard = user.GetSkillCard(equipSkillCardList[i]);
            if ( null == skillCard ) continue;

            _equipCardHolderList[i].cardIcon.enabled = true;
            _equipCardHolderList[i].attributeIcon.enabled = true;
            _equipCardHolderList[i].cardTypeIcon.enabled = true;
            _equipCardHolderList[i].cardAreaIcon.enabled = true;
            _equipCardHolderList[i].cardLevel.enabled = true;

            DTSkillCard tsb = skillCard.GetDTSkillCard();

            _equipCardHolderList[i].skillCard = skillCard;
            _equipCardHolderList[i].cardIcon.spriteName = tsb.CardIcon;
            _equipCardHolderList[i].attributeIcon.spriteName = ContentsHelper.GetAttributeIcon(tsb.Attribute);
            _equipCardHolderList[i].cardTypeIcon.spriteName = ContentsHelper.GetSkillTypeIcon(skillCard.GetDTSkill().SkillType);

            // The area icon depends on the selected unit's place in the formation. A unit outside
            // the formation (negative index) is drawn as if it were at index 0.
            int formationIdx = formation.GetFormationUnitIndex(_selectedUnitDataId);
            if ( formationIdx < 0 ) formationIdx = 0;

            _equipCardHolderList[i].cardAreaIcon.spriteName = ContentsHelper.GetSkillTargetAreaIcon(skillCard.GetDTSkill().TargetType, formationIdx);

            _equipCardHolderList[i].cardLevel.text = string.Format("LV.{0}", skillCard.GetLevel());
        }
    }

    /// <summary>
    /// Shows a window of five units starting at _moveUnitIndex, with the selected unit in white and
    /// the others in gray. Slots past the end of the list are hidden. No lower bound check is done
    /// because _moveUnitIndex never goes below 0.
    /// </summary>
    void updateUnitHolder()
    {
        User user = World.Inst.GetUser();

        var unitList = user.GetUnitList();
        if ( null == unitList )
        {
            Log.Error(LogModule.UIMainCard, "UIMainCardPanel::updateUnitHolder Error : Invalid UnitList");
            return;
        }

        for ( int i = 0; i < MAX_UNIT_COUNT; ++i )
        {
            int idx = i + _moveUnitIndex;

            if ( unitList.Count <= idx )
            {
                _unitHolderList[i].holder.SetActive(false);
                _unitHolderList[i].unit = null;

                continue;
            }

            _unitHolderList[i].holder.SetActive(true);

            if ( unitList[idx].GetDataID() == _selectedUnitDataId )
            {
                _unitHolderList[i].unitIcon.color = Color.white;
                _unitHolderList[i].attackStyleIcon.color = Color.white;
                _unitHolderList[i].unitLevel.color = Color.white;
            }
            else
            {
                _unitHolderList[i].unitIcon.color = Color.gray;
                _unitHolderList[i].attackStyleIcon.color = Color.gray;
                _unitHolderList[i].unitLevel.color = Color.gray;
            }

            DTUnit tsb = unitList[idx].GetDTUnit();

            _unitHolderList[i].unit = unitList[idx];
            _unitHolderList[i].unitIcon.spriteName = tsb.Icon;
            _unitHolderList[i].attackStyleIcon.spriteName = ContentsHelper.GetAttackStyleIcon(tsb.AttackStyle);
            _unitHolderList[i].unitLevel.text = string.Format("LV.{0}", unitList[idx].GetLevel());
        }
    }

    /// <summary>
    /// Maps the centre index onto 0..1 with a step of 1 / (Count - 1). For example, 5 cards give a
    /// step of 0.25, so index 3 becomes 0.75. It returns early with zero or one card, which also
    /// avoids dividing by zero.
    /// </summary>
    void updateCardScrollBar()
    {
        if ( null == _usableSkillCardList || 1 >= _usableSkillCardList.Count ) return;

        _CardScrollBar.numberOfSteps = _usableSkillCardList.Count;

        float valuePerStep = 1.0f / (_usableSkillCardList.Count - 1);
        float curValue = _moveCardIndex * valuePerStep;
        if ( 1.0f < curValue ) curValue = 1.0f;

        _CardScrollBar.value = curValue;
    }

    void updateCardScrollLabel()
    {
        // Shown as 1-based, so index 0 of 12 cards reads as 1 / 12.
        _CardScrollCurCountLabel.text = ( _moveCardIndex + 1 ).ToString() ;
        _CardScrollMaxCountLabel.text = _usableSkillCardList.Count.ToString();
    }

    /// <summary>
    /// Runs on every drag sample. The first sample classifies the gesture: more horizontal than
    /// vertical means Card_Move, while a vertical move with negative y that starts on a card (not
    /// on the carousel node itself) means Card_Register. For example, (30, -5) is a move and (3,
    /// -40) is a register.
    /// </summary>
    public void OnDragCallBack(UIActionDragInfo dragInfo)
    {
        Vector3 dragVec = dragInfo.dragPos - dragInfo.dragStartPos;

        // 카트 스와프 or 등록
        if ( eDragType.None == _dragType )
        {
            if ( System.Math.Abs(dragVec.y) < System.Math.Abs(dragVec.x) )
            {
                _dragType = eDragType.Card_Move;
            }
            else
            {
                if ( 0 > dragVec.y && dragInfo.uiAction.gameObject != _CardImageNode.gameObject )
                {
                    SkillCard dragCard = null;

                    for ( int i = 0; i < MAX_VISIBLE_CARD_IMAGE_COUNT; ++i )
                    {
                        if ( _skillCardHolderList[i].uiAction == dragInfo.uiAction )
                        {
                            dragCard = _skillCardHolderList[i].skillCard;
                            break;
                        }
                    }

                    // Returning here leaves _dragType None, so the next sample of the same gesture
                    // is classified again.
                    if ( null == dragCard ) return;
                    // A card that is already equipped on any unit cannot be dragged into a slot.
                    // It has to be unequipped first.
                    if ( 0 < dragCard.GetEquipUnitDataId() ) return;

                    _dragType = eDragType.Card_Register;

                    DTSkillCard dragCardData = dragCard.GetDTSkillCard();
                    _dragCardDataId = dragCard.GetDataID();
                    _DragCursor.SetActive(true);
                    _DragCursor.GetComponent<UISprite>().spriteName = dragCardData.CardIcon;
                }
            }
        }

        switch ( _dragType )
        {
            case eDragType.Card_Move :
                {
                    rotateCard(dragVec);
                }
                break;
            case eDragType.Card_Register :
                {
                    // Converts pixel coordinates into viewport 0..1, clamped so the cursor stays
                    // on screen, then converts them through the UI camera. The z of dragPos passes
                    // through as the viewport depth.
                    Vector3 cursorPos = dragInfo.dragPos;
                    cursorPos.x = Mathf.Clamp01(cursorPos.x / Screen.width);
                    cursorPos.y = Mathf.Clamp01(cursorPos.y / Screen.height);
                    
                    _DragCursor.transform.position = UICamera.mainCamera.ViewportToWorldPoint(cursorPos);
                }
                break;
            default:
                {
                }
                break;
        }
        
    }

    /// <summary>
    /// Finishes a gesture. A card move commits one more step when the leftover offset passes half a
    /// card, for example -0.6 with a next card available moves the index forward by 1. A register
    /// raycasts from the drop point and requests an equip only when the hit collider belongs to an
    /// equip slot; any other drop does nothing.
    /// </summary>
    public void OnDragCompleteCallBack(UIActionDragInfo dragInfo)
    {
        User user = World.Inst.GetUser();

        switch ( _dragType )
        {
            case eDragType.Card_Move :
                {
                    // 마지막 정리
                    if ( _accumulateLerpValue < -0.5f && _moveCardIndex < _usableSkillCardList.Count - 1 )
                    {
                        _moveCardIndex++;
                    }
                    else if ( 0.5f < _accumulateLerpValue && 0 < _moveCardIndex )
                    {
                        _moveCardIndex--;
                    }

                    SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_Wheel");
                }
                break;
            case eDragType.Card_Register :
                {
                    Camera camera = UICamera.mainCamera;
                    Ray ray = camera.ScreenPointToRay(dragInfo.dragPos);

                    RaycastHit hit;
                    if ( Physics.Raycast(ray, out hit, float.PositiveInfinity) )
                    {
                        for ( int i = 0; i < _equipCardHolderList.Length; ++i )
                        {
                            if ( _equipCardHolderList[i].holder == hit.collider.gameObject )
                            {
                                Unit unit = user.GetUnit(_selectedUnitDataId);
                                unit.RequestEquipSkillCard(i, _dragCardDataId);

                                SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_CardSet");

                                updateEquipCardHolder();
                                break;
                            }
                        }
                    }
                }
                break;
            default:
                {
                }
                break;
        }

        // Reset for every drag type. _dragCardEquipIndex is left alone because the icon-drag
        // handlers own it.
        _DragCursor.SetActive(false);
        // Init
        _lastDragPosX = 0.0f;
        _accumulateLerpValue = 0.0f;

        _dragType = eDragType.None;
        _dragCardDataId = 0;
        
        // This refresh also moves cards that rotateCard left part way between slots back to their
        // rest transforms.
        updateSkillCardHolder();
        updateCardScrollBar();
        updateCardScrollLabel();

        Log.Debug(LogModule.UIMainCard, "UIMainCard::OnDragCompleteCallBack complete");
    }

    /// <summary>
    /// Reverses updateCardScrollBar by dividing the value by the step and rounding. For example,
    /// with 5 cards a value of 0.7 gives 0.7 / 0.25 = 2.8, which becomes index 3.
    /// </summary>
    public void OnCardScrollChanged()
    {
        if ( null == _usableSkillCardList || 1 >= _usableSkillCardList.Count ) return;
        
        float valuePerStep = 1.0f / (_usableSkillCardList.Count - 1);
        Log.Debug(LogModule.UIMainCard, "UIMainCardPanel::OnCardScrollChanged {0} {1} {2} {3}", _CardScrollBar.value, valuePerStep, _CardScrollBar.value / valuePerStep, Mathf.RoundToInt(_CardScrollBar.value / valuePerStep));
        _moveCardIndex = Mathf.RoundToInt(_CardScrollBar.value / valuePerStep);

        updateSkillCardHolder();
        updateCardScrollLabel();
    }

    /// <summary>
    /// Runs during a drag that starts on an equip slot. It records the source slot, loads the slot
    /// card's icon into the cursor and follows the pointer in the same way as the register drag.
    /// </summary>
    public void OnDragCardIconCallBack(UIActionDragInfo dragInfo)
    {
        SkillCard dragCard = null;

        for ( int i = 0; i < MAX_EQUIP_CARD_COUNT; ++i )
        {
            if ( _equipCardHolderList[i].holder == dragInfo.uiAction.gameObject )
            {
                _dragCardEquipIndex = i;
                dragCard = _equipCardHolderList[i].skillCard;
                break;
            }
        }

        if ( null == dragCard ) return;

        DTSkillCard dragCardData = dragCard.GetDTSkillCard();
        _dragCardDataId = dragCard.GetDataID();
        _DragCursor.SetActive(true);
        _DragCursor.GetComponent<UISprite>().spriteName = dragCardData.CardIcon;

        Vector3 cursorPos = dragInfo.dragPos;
        cursorPos.x = Mathf.Clamp01(cursorPos.x / Screen.width);
        cursorPos.y = Mathf.Clamp01(cursorPos.y / Screen.height);

        _DragCursor.transform.position = UICamera.mainCamera.ViewportToWorldPoint(cursorPos);
    }

    /// <summary>
    /// Raycasts from the drop point. Hitting any equip slot, including the source slot, requests a
    /// swap between the source and that slot. A drop anywhere else unequips the source slot. Only
    /// the equip slots are refreshed before the icon-drag state is cleared.
    /// </summary>
    public void OnDragCardIconCompleteCallBack(UIActionDragInfo dragInfo)
    {
        if ( 0 > _dragCardEquipIndex ) return;

        User user = World.Inst.GetUser();

        Camera camera = UICamera.mainCamera;
        Ray ray = camera.ScreenPointToRay(dragInfo.dragPos);
        RaycastHit hit;
        bool moveToEquipSlot = false;

        var targetUnit = user.GetUnit(_selectedUnitDataId);

        if ( Physics.Raycast(ray, out hit, float.PositiveInfinity) )
        {
            for ( int i = 0; i < _equipCardHolderList.Length; ++i )
            {
                if ( _equipCardHolderList[i].holder == hit.collider.gameObject )
                {
                    moveToEquipSlot = true;
                    targetUnit.RequestSwapSkillCardEquipIndex(_dragCardEquipIndex, i);

                    SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_CardSet");

                    break;
                }
            }
        }

        if ( !moveToEquipSlot ) 
        {
            targetUnit.RequestUnEquipSkillCard(_dragCardEquipIndex);

            SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_CardRemove");
        }
        

        updateEquipCardHolder();

        _DragCursor.SetActive(false);
        _dragCardDataId = 0;
        _dragCardEquipIndex = -1;

        Log.Debug(LogModule.UIMainCard, "UIMainCardPanel::OnDragCardIconCompleteCallBack complete");
    }
    
    /// <summary>
    /// dragVec.x is the total offset from the drag start, so the difference from the previous
    /// sample gives the step, and 100 units equal one card width. For example, a first sample at 40
    /// resets the offset and adds 0.4, and a next sample at 130 adds 0.9 to reach 1.3, which moves
    /// to the previous card and leaves 0.3.
    /// </summary>
    void rotateCard(Vector3 dragVec)
    {
        float moveX = dragVec.x - _lastDragPosX;
        if ( 0.0f == _lastDragPosX ) _accumulateLerpValue = 0.0f; // Init _accumulateLerpValue
        _lastDragPosX = dragVec.x;

        float lerpValue = moveX / 100.0f;

        _accumulateLerpValue += lerpValue;

        // At the last card the offset cannot go below -0.5, and at the first card it cannot go
        // above 0.5. This keeps both the stepping here and the commit in OnDragCompleteCallBack
        // within the list.
        if ( _accumulateLerpValue < -0.5f && _usableSkillCardList.Count - 1 <= _moveCardIndex )
        {
            _accumulateLerpValue = -0.5f;
        }
        else if ( 0.5f < _accumulateLerpValue && _moveCardIndex <= 0 )
        {
            _accumulateLerpValue = 0.5f;
        }

        Log.Debug(LogModule.UIMainCard, "UIMainCardPanel::rotateCard {0}", _accumulateLerpValue);

        // Update Hold Cards Index
        if ( 1.0f <= System.Math.Abs(_accumulateLerpValue) )
        {
            // lerpValue로 인덱스 계산
            if ( 0.0f < _accumulateLerpValue )
            {
                // Drops the whole part and keeps the fraction, so 1.3 becomes 0.3. The index moves
                // by one card in each call.
                _accumulateLerpValue -= (int)_accumulateLerpValue;
                _moveCardIndex -= 1;
            }
            else
            {
                _accumulateLerpValue += (int)(- _accumulateLerpValue);
                _moveCardIndex += 1;
            }

            SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_Wheel");

            // The holders are refilled for the new centre and their transforms reset before the
            // interpolation below positions them again.
            updateSkillCardHolder();
            updateCardScrollBar();
            updateCardScrollLabel();
        }

        // Lerp (한바퀴 회전)
        if ( 0.0f < _accumulateLerpValue )
        {
            for ( int i = 0; i < MAX_VISIBLE_CARD_IMAGE_COUNT; ++i )
            {
                float newLerpValue = _accumulateLerpValue;
                int transIdx = i;

                if ( i == MAX_VISIBLE_CARD_IMAGE_COUNT -1 ) // Last Card
                {
                    transIdx = MAX_VISIBLE_CARD_IMAGE_COUNT - 2;
                    newLerpValue = newLerpValue + 1;
                }

                Transform trans = _skillCardHolderList[i].holder.transform;

                trans.localPosition = Vector3.SlerpUnclamped(_initCardTranInfoList[transIdx].localPos, _initCardTranInfoList[transIdx+1].localPos, newLerpValue);
                trans.localScale = Vector3.LerpUnclamped(_initCardTranInfoList[transIdx].localScale, _initCardTranInfoList[transIdx+1].localScale, newLerpValue);
                trans.localRotation = Quaternion.SlerpUnclamped(_initCardTranInfoList[transIdx].localRotation, _initCardTranInfoList[transIdx+1].localRotation, newLerpValue);
            }
        }
        else
        {
            // The mirror case for a zero or negative offset: slot i moves toward i - 1. Slot 0 has
            // no previous entry, so it follows the 1 to 0 pair at offset + 1.
            for ( int i = 0; i < MAX_VISIBLE_CARD_IMAGE_COUNT; ++i )
            {
                float newLerpValue = -_accumulateLerpValue;
                int transIdx = i;

                if ( i == 0 ) // First Card
                {
                    transIdx = 1;
                    newLerpValue = newLerpValue + 1;
                }

                Transform trans = _skillCardHolderList[i].holder.transform;

                trans.localPosition = Vector3.SlerpUnclamped(_initCardTranInfoList[transIdx].localPos, _initCardTranInfoList[transIdx-1].localPos, newLerpValue);
                trans.localScale = Vector3.LerpUnclamped(_initCardTranInfoList[transIdx].localScale, _initCardTranInfoList[transIdx-1].localScale, newLerpValue);
                trans.localRotation = Quaternion.SlerpUnclamped(_initCardTranInfoList[transIdx].localRotation, _initCardTranInfoList[transIdx-1].localRotation, newLerpValue);
            }
        }
    }

    /// 스킬카드 정보표시 팝업 처리
    public void OnHoldCard(UIAction uiAction)
    {
        // Finds which carousel slot's UIAction fired and opens the card info popup with this panel
        // and that card's data id. An unknown UIAction is ignored.
        int holderIndex = -1;
        for ( int i = 0; i < _skillCardHolderList.Length; ++i )
        {
            if ( _skillCardHolderList[i].uiAction == uiAction )
            {
                holderIndex = i;
                break;
            }
        }

        if ( -1 == holderIndex ) return;

        SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UICardInfoPopUpPanel>(this, _skillCardHolderList[holderIndex].skillCard.GetDataID());
    }

    // HolderRegisterCard
    public void OnHoldRegisterCard(UIAction uiAction)
    {
        // Does the same for an equip slot, and returns without opening anything when the slot is
        // empty.
        SkillCard skillCard = null;
        for ( int i = 0; i < MAX_EQUIP_CARD_COUNT; ++i )
        {
            if ( _equipCardHolderList[i].holder == uiAction.gameObject )
            {
                skillCard = _equipCardHolderList[i].skillCard;
                break;
            }
        }

        if ( null == skillCard ) return;

        SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UICardInfoPopUpPanel>(this, skillCard.GetDataID());
    }

    /// <summary>
    /// Picking a different unit rebuilds the card list for that unit's attribute and returns the
    /// carousel to its first card before every view is refreshed. Clicking the unit that is already
    /// selected does nothing.
    /// </summary>
    public void OnClickUnitIcon(UIAction uiAction)
    {
        int idx = -1;
        for ( int i = 0; i < MAX_UNIT_COUNT; ++i )
        {
            if ( _unitHolderList[i].holder == uiAction.gameObject )
            {
                idx = i;
                break;
            }
        }

        if ( -1 == idx ) return;

        int newUnitDataId = _unitHolderList[idx].unit.GetDataID();
        if ( _selectedUnitDataId == newUnitDataId )
        {
            return;
        }

        _selectedUnitDataId = newUnitDataId;

        setupUsableSkillCardList();

        _moveCardIndex = 0;

        updateSkillCardHolder();
        updateEquipCardHolder();
        updateUnitHolder();
        updateCardScrollBar();
        updateCardScrollLabel();
    }

    /// <summary>
    /// Scrolls only when there are more than five units, and wraps from 0 to Count - 5. For
    /// example, with 7 units, 0 goes to 2.
    /// </summary>
    public void OnClickUnitMoveLeft()
    {
        User user = World.Inst.GetUser();

        if ( user.GetUnitList().Count <= MAX_UNIT_COUNT ) return;

        if ( 0 == _moveUnitIndex )
        {
            _moveUnitIndex = user.GetUnitList().Count - MAX_UNIT_COUNT;
        }
        else
        {
            _moveUnitIndex--;
        }

        updateUnitHolder();
    }

    /// <summary>
    /// Wraps from Count - 5 back to 0. For example, with 7 units, 2 goes to 0.
    /// </summary>
    public void OnClickUnitMoveRight()
    {
        User user = World.Inst.GetUser();

        if ( user.GetUnitList().Count <= MAX_UNIT_COUNT ) return;

        if ( _moveUnitIndex == user.GetUnitList().Count - MAX_UNIT_COUNT )
        {
            _moveUnitIndex = 0;
        }
        else
        {
            _moveUnitIndex++;
        }

        updateUnitHolder();
    }

    /// <summary>
    /// Opens the unit info popup for the held unit slot. Holders that do not match any slot are
    /// ignored.
    /// </summary>
    public void OnHoldUnit(UIAction uiAction)
    {
        int idx = -1;
        for ( int i = 0; i < MAX_UNIT_COUNT; ++i )
        {
            if ( _unitHolderList[i].holder == uiAction.gameObject )
            {
                idx = i;
                break;
            }
        }

        if ( -1 == idx ) return;

        SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIUnitInfoPopUpPanel>(_unitHolderList[idx].unit.GetDataID());
    }

    /// <summary>
    /// Sends the auto-equip request for the selected unit, then refreshes the carousel's equipped
    /// markers and the equip slots.
    /// </summary>
    public void OnClickAutoEquipCard()
    {
        User user = World.Inst.GetUser();

        Unit unit = user.GetUnit(_selectedUnitDataId);
        if ( null == unit )
        {
            Log.Error(LogModule.UIMainCard, "UIMainCardPanel::OnClickAutoEquipCard Error : Invalid Unit {0}", _selectedUnitDataId);

            return;
        }
        unit.RequestAutoEquipSkillCard();
            
        SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_CardSet");

        // UI Update
        updateSkillCardHolder();
        updateEquipCardHolder();
    }

    /// <summary>
    /// Sends the unequip-all request for the selected unit, then refreshes both card views so the
    /// markers and slots show the request's effect.
    /// </summary>
    public void OnClickAllUnEquipCard()
    {
        User user = World.Inst.GetUser();

        Unit unit = user.GetUnit(_selectedUnitDataId);
        if ( null == unit )
        {
            Log.Error(LogModule.UIMainCard, "UIMainCardPanel::OnClickAllUnEquipCard Error : Invalid Unit {0}", _selectedUnitDataId);
            return;
        }
        unit.RequestAllUnEquipSkillCard();
            
        SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_CardRemove");

        // UI Update
        updateSkillCardHolder();
        updateEquipCardHolder();
    }

    public void OnClickTip()
    {
        SBehaviourSingleton<UIManager>.Inst.OpenPopUpPanel<UIHelpCardPanel>();
    }

    /// <summary>
    /// Opens the upgrade popup for whatever card is in the centre carousel slot, or does nothing
    /// when that slot is empty.
    /// </summary>
    public void OnClickCardAwake()
    {
        if ( _skillCardHolderList[CENTER_CARD_INDEX].skillCard == null ) { return; }

        ShowCardAwakePopUp(_skillCardHolderList[CENTER_CARD_INDEX].skillCard);
    }

    public void ShowCardAwakePopUp(SkillCard skillCard)
    {
        if ( skillCard == null) { return; }

        _UiCardUpgradePopUp.Show(skillCard);
    }

    public void ProcessUIEventHandler(UIEvent uiEvent)
    {
    }

    /// <summary>
    /// Sorts cards with a higher CardRankType first and breaks ties by ascending table ID. For
    /// example, ranks 3 and 1 return -1, so the rank 3 card comes first. It returns 0 only when
    /// both ID values are equal.
    /// </summary>
    public int SortSkillCard(SkillCard lhs, SkillCard rhs)
    {
        if ( lhs.GetDTSkillCard().CardRankType > rhs.GetDTSkillCard().CardRankType )
        {
            return -1;
        }
        else if ( lhs.GetDTSkillCard().CardRankType < rhs.GetDTSkillCard().CardRankType )
        {
            return 1;
        }
        else
        {
            if ( lhs.GetDTSkillCard().ID < rhs.GetDTSkillCard().ID )
            {
                return -1;
            }
            else if ( lhs.GetDTSkillCard().ID > rhs.GetDTSkillCard().ID )
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Returns true when the escape was consumed by closing the open upgrade popup. Otherwise it
    /// returns false and leaves the escape to the caller.
    /// </summary>
    public override bool ProcessEscapeEvent()
    {
        if ( _UiCardUpgradePopUp.gameObject.activeSelf )
        {
            _UiCardUpgradePopUp.OnClickHide();
            return true;
        }
        else
        {
            return false;
        }
    }
}
