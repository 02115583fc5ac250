/*
 * Shows a skill card's awakening requirements and, after a successful request, a before-and-after
 * comparison of the card. Show records the card's data id and level, then updateAwakeInfo fills
 * the card summary, the six material slots cached in Awake, and the gold cost. OnClickAwake has
 * the card validate the request, sends it, refreshes the main panel's user info, fills the result
 * view from the recorded values and the card's current data, and notifies the owner panel.
 * updateAwakeInfo reads the slot array that Awake fills, so that array must be populated before
 * the first refresh.
 */
using UnityEngine;

public class UICardAwakeTab : UIBase
{
    /// <summary>
    /// Number of material slots: Awake looks up this many slot children, and the awake material row
    /// must list exactly this many entries or the tab hides itself.
    /// </summary>
    public const int MAX_MATERIAL_COUNT = 6;

    public UIMainCardPanel _OwnerPanel;
    public UITexture _CardTexture;
    public UILabel _CardLevelLabel;
    public UILabel _CardNameLabel;
    public UISprite _CardAttributeIcon;
    public UISprite _CardFrame;
    public GameObject _MaterialNode;
    public GameObject _AwakeCompleteNode;
    public GameObject _AwakeBtnNode;
    public UILabel _NeedGoldLabel;
    public GameObject _AwakeHolder;

    public UITexture _PrevAwakeCardTexture;
    public UILabel _PrevAwakeCardLevelLabel;
    public UILabel _PrevAwakeCardNameLabel;
    public UISprite _PrevAwakeCardAttributeIcon;
    public UISprite _PrevAwakeCardFrame;
    public UILabel _PrevAwakeSkillNameLabel;
    public UILabel _PrevAwakeSkillDescLabel;
    public UILabel _PrevAwakePassiveNameLabel;
    public UILabel _PrevAwakePassiveDescLabel;

    public UITexture _AwakeCardTexture;
    public UILabel _AwakeCardLevelLabel;
    public UILabel _AwakeCardNameLabel;
    public UISprite _AwakeCardAttributeIcon;
    public UISprite _AwakeCardFrame;
    public UILabel _AwakeSkillNameLabel;
    public UILabel _AwakeSkillDescLabel;
    public UILabel _AwakePassiveNameLabel;
    public UILabel _AwakePassiveDescLabel;

    SkillCard _selectedCard;
    /// <summary>
    /// Data id and level captured in Show, before any awake request, so the result view can show
    /// the card as it was; nothing else in this class updates them.
    /// </summary>
    int _prevCardLevel;
    int _prevCardDataId;

    public struct MaterialHolder
    {
        public GameObject holder;
        public UISprite materialIcon;
        public UILabel acquireMaterialCountLabel;
        public UILabel needMaterialCountLabel;
    }

    /// <summary>
    /// One entry per slot, with index i bound to the child named Slot{i+1}; filled once in Awake
    /// and reused by every refresh.
    /// </summary>
    MaterialHolder[] _materialHoderList = new MaterialHolder[MAX_MATERIAL_COUNT];

    void Awake()
    {
        for (int i = 0; i < MAX_MATERIAL_COUNT; i++)
        {
            // Slots are found by name, so index 0 is "Slot1" and index 5 is "Slot6"; each slot
            // needs SmallCard, PieceCnt_txt and PieceNeed_txt children carrying the expected
            // components.
            _materialHoderList[i].holder = _MaterialNode.transform.FindChild(string.Format("Slot{0}", i + 1)).gameObject;
            var holderTransform = _materialHoderList[i].holder.transform;
            _materialHoderList[i].materialIcon = holderTransform.FindChild("SmallCard").GetComponent<UISprite>();
            _materialHoderList[i].acquireMaterialCountLabel = holderTransform.FindChild("PieceCnt_txt").GetComponent<UILabel>();
            _materialHoderList[i].needMaterialCountLabel = holderTransform.FindChild("PieceNeed_txt").GetComponent<UILabel>();
        }
    }

    public void Show(SkillCard skillCard)
    {
        gameObject.SetActive(true);
        // The result view stays hidden until a successful awake request calls ShowAwakeCardInfo.
        _AwakeHolder.SetActive(false);
        _selectedCard = skillCard;
        // Captured before anything can change the card, these become the "previous" side of the
        // later comparison.
        _prevCardDataId = skillCard.GetDataID();
        _prevCardLevel = skillCard.GetLevel();
        updateAwakeInfo();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void updateAwakeInfo()
    {
        var user = World.Inst.GetUser();
        var dtSkillCard = _selectedCard.GetDTSkillCard();
        var dtSkill = _selectedCard.GetDTSkill();
        _CardTexture.mainTexture = GameManager.Inst.LoadSkillCardTexure(dtSkillCard.CardImage);
        _CardFrame.spriteName = ContentsHelper.GetCardFrame(dtSkillCard.CardRankType);
        _CardLevelLabel.text = string.Format("LV.{0}", _selectedCard.GetLevel());
        _CardNameLabel.text = dtSkillCard.CardName;
        _CardAttributeIcon.spriteName = ContentsHelper.GetAttributeIcon(dtSkillCard.Attribute);

        // An AwakeCardID of 0 means the card has no further awake step, so the button and
        // materials are replaced by the completed node and no material lookup is done.
        if (dtSkillCard.AwakeCardID == 0)
        {
            _AwakeBtnNode.SetActive(false);
            _MaterialNode.SetActive(false);
            _AwakeCompleteNode.SetActive(true);
            return;
        }

        _AwakeBtnNode.SetActive(true);
        _MaterialNode.SetActive(true);
        _AwakeCompleteNode.SetActive(false);

        var awakeMaterial = DataManager.GetDTSkillCardAwakeMaterial(dtSkillCard.AwakeMaterialID);

        // A missing material row, like a wrong-length one below, hides the whole tab instead of
        // showing partial requirements.
        if (awakeMaterial == null)
        {
            Log.Error(LogModule.SkillCard, "UIcardAwakePopUp::updateAwakeInfo Error : Invalid Card (Invalid AwakeMaterialID) CardID:{0}", dtSkillCard.ID);
            gameObject.SetActive(false);
            return;
        }

        if (awakeMaterial.MaterialList.Length != MAX_MATERIAL_COUNT)
        {
            Log.Error(LogModule.SkillCard, "UIcardAwakePopUp::updateAwakeInfo Error : Invalid MaterialLength");
            gameObject.SetActive(false);
            return;
        }

        for (int i = 0; i < MAX_MATERIAL_COUNT; i++)
        {
            // A zero or negative item id or required count marks an unused slot, which is hidden.
            if (awakeMaterial.MaterialList[i] <= 0 || awakeMaterial.MaterialCountList[i] <= 0)
            {
                _materialHoderList[i].holder.SetActive(false);
            }
            else
            {
                _materialHoderList[i].holder.SetActive(true);

                var item = DataManager.GetDTItem(awakeMaterial.MaterialList[i]);

                if (item == null)
                {
                    Log.Error(LogModule.SkillCard, "UIcardAwakePopUp::updateAwakeInfo Error : Invalid DTSkillCardAwakeMaterial ItemID AwakeMaterialID:{0} ItemID:{1}", awakeMaterial.ID, awakeMaterial.MaterialList[i]);
                    gameObject.SetActive(false);
                    return;
                }

                var acquireCount = user.GetItemCount(awakeMaterial.MaterialList[i]);

                _materialHoderList[i].materialIcon.spriteName = item.Icon;
                _materialHoderList[i].acquireMaterialCountLabel.text = acquireCount.ToString();

                // The owned count turns red when it is below the required count: owning 3 of a
                // required 5 is red, owning 5 of 5 is white.
                if (acquireCount < awakeMaterial.MaterialCountList[i])
                {
                    _materialHoderList[i].acquireMaterialCountLabel.color = Color.red;
                }
                else
                {
                    _materialHoderList[i].acquireMaterialCountLabel.color = Color.white;
                }

                _materialHoderList[i].needMaterialCountLabel.text = awakeMaterial.MaterialCountList[i].ToString();
            }
        }

        _NeedGoldLabel.text = awakeMaterial.Gold.ToString();

        // Gold follows the same rule: red only when the user's gold is strictly below the cost.
        if (user.Gold < awakeMaterial.Gold)
        {
            _NeedGoldLabel.color = Color.red;
        }
        else
        {
            _NeedGoldLabel.color = Color.white;
        }
    }

    void ShowAwakeCardInfo()
    {
        // Called only after a successful request. The previous card is rebuilt from the id and
        // level stored in Show, while the other side reads the selected card's data as it stands
        // after RequestAwake.
        _AwakeHolder.SetActive(true);

        var prevDTSkillCard = DataManager.GetDTSkillCard(_prevCardDataId);
        var prevDTSkill = DataManager.GetDTSkill(prevDTSkillCard.SkillID);
        var prevDTPassiveSkill = DataManager.GetDTPassiveSkill(prevDTSkillCard.PassiveSkillID);

        _PrevAwakeCardTexture.mainTexture = GameManager.Inst.LoadSkillCardTexure(prevDTSkillCard.CardImage);
        _PrevAwakeCardFrame.spriteName = ContentsHelper.GetCardFrame(prevDTSkillCard.CardRankType);
        _PrevAwakeCardLevelLabel.text = string.Format("LV.{0}", _prevCardLevel);
        _PrevAwakeCardNameLabel.text = prevDTSkillCard.CardName;
        _PrevAwakeCardAttributeIcon.spriteName = ContentsHelper.GetAttributeIcon(prevDTSkillCard.Attribute);
        _PrevAwakeSkillNameLabel.text = prevDTSkill.SkillName;
        // Skill and passive explanations take a level, so each side is explained at its own level.
        _PrevAwakeSkillDescLabel.text = prevDTSkill.GetSkillExplain(_prevCardLevel);
        _PrevAwakePassiveNameLabel.text = prevDTPassiveSkill.Name;
        _PrevAwakePassiveDescLabel.text = prevDTPassiveSkill.GetPassiveExplain(_prevCardLevel);

        var dtSkillCard = _selectedCard.GetDTSkillCard();
        var dtSkill = _selectedCard.GetDTSkill();
        var dtPassiveSkill = _selectedCard.GetDTPassiveSkill();
        _AwakeCardTexture.mainTexture = GameManager.Inst.LoadSkillCardTexure(dtSkillCard.CardImage);
        _AwakeCardFrame.spriteName = ContentsHelper.GetCardFrame(dtSkillCard.CardRankType);
        _AwakeCardLevelLabel.text = string.Format("LV.{0}", _selectedCard.GetLevel());
        _AwakeCardNameLabel.text = dtSkillCard.CardName;
        _AwakeCardAttributeIcon.spriteName = ContentsHelper.GetAttributeIcon(dtSkillCard.Attribute);
        _AwakeSkillNameLabel.text = dtSkill.SkillName;
        _AwakeSkillDescLabel.text = dtSkill.GetSkillExplain(_selectedCard.GetLevel());
        _AwakePassiveNameLabel.text = dtPassiveSkill.Name;
        _AwakePassiveDescLabel.text = dtPassiveSkill.GetPassiveExplain(_selectedCard.GetLevel());

        SoundManager.Inst.PlaySound("UI_CardAwaken");
    }

    public void OnClickHide()
    {
        Hide();
    }

    public void OnClickAwake()
    {
        var user = World.Inst.GetUser();
        // None proceeds. NotEnoughMaterial shows the piece-shortage message, and any other code
        // shows the fund-shortage message; both stop before the request is sent.
        SkillCard.eCheckCardAwake awakeErrorCode = _selectedCard.CheckRequestAwake();

        switch (awakeErrorCode)
        {
            case SkillCard.eCheckCardAwake.None:
                break;
            case SkillCard.eCheckCardAwake.NotEnoughMaterial:
                SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackpiece");
                return;
            default:
                SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackfund");
                return;
        }

        // After the request, the main panel's user info is refreshed, the result view is filled,
        // and the owner panel is told about the awakened card, in that order.
        _selectedCard.RequestAwake();
        SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();

        ShowAwakeCardInfo();
        _OwnerPanel.UpdateByAwakeCard();
    }

    public void OnClickAwakeFinish()
    {
        // Finishing closes the owner panel's upgrade pop-up, not just this tab.
        _OwnerPanel._UiCardUpgradePopUp.Hide();
    }
}
