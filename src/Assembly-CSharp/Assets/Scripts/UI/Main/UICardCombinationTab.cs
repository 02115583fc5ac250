/*
 * Drives the card combination screen: a main card set by Show, an optional material card picked
 * through the material select pop-up, and a gold cost. A null _materialCard is the state the
 * display and buttons check. While it is null, the material area shows a select prompt, the cost
 * is a gray 0, and combination does nothing. OnClickCombination has the main card validate the
 * pair, sends the request, shows the complete pop-up, refreshes user info and the owner panel,
 * then clears the material.
 */
using UnityEngine;

public class UICardCombinationTab : UIBase
{
    public UIMainCardPanel _OwnerPanel;
    public UITexture _MainCardTexture;
    public UILabel _MainCardLevelLabel;
    public UILabel _MainCardNameLabel;
    public UISprite _MainCardAttributeIcon;
    public UISprite _MainCardFrame;
    public UILabel _MainCardPassiveNameLabel;
    public GameObject _MainCardAttachedPassiveNoneNode;
    public GameObject _MainCardAttachedPassiveNode;
    public UILabel _MainCardAttachedPassiveNameLabel;
    public GameObject _MaterialCardHolder;
    public UITexture _MaterialCardTexture;
    public UILabel _MaterialCardLevelLabel;
    public UILabel _MaterialCardNameLabel;
    public UISprite _MaterialCardAttributeIcon;
    public UISprite _MaterialCardFrame;
    public UILabel _MaterialCardPassiveNameLabel;
    public GameObject _SelectMaterialHolder;
    public UISprite _CostBgIcon;
    public UILabel _CostLabel;
    public UICardCombinationMaterialSelectPopUp _UICardCombinationMaterialSelectPopUp;
    public UICardCombinationCompletePopUp _UICardCombinationCompletePopUp;

    SkillCard _mainCard;
    SkillCard _materialCard;

    public void Show(SkillCard skillCard)
    {
        gameObject.SetActive(true);

        // Both child pop-ups are closed and any earlier material is dropped, so each Show starts
        // from the main card alone.
        _UICardCombinationMaterialSelectPopUp.Hide();
        _UICardCombinationCompletePopUp.Hide();

        _mainCard = skillCard;
        _materialCard = null;

        updateMainCardInfo();
        updateMaterialCardInfo();
        updateCostInfo();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void updateMainCardInfo()
    {
        var user = World.Inst.GetUser();

        var dtSkillCard = _mainCard.GetDTSkillCard();
        _MainCardTexture.mainTexture = GameManager.Inst.LoadSkillCardTexure(dtSkillCard.CardImage);
        _MainCardFrame.spriteName = ContentsHelper.GetCardFrame(dtSkillCard.CardRankType);
        _MainCardLevelLabel.text = string.Format("LV.{0}", _mainCard.GetLevel());
        _MainCardNameLabel.text = dtSkillCard.CardName;
        _MainCardAttributeIcon.spriteName = ContentsHelper.GetAttributeIcon(dtSkillCard.Attribute);

        var dtPassiveSkill = _mainCard.GetDTPassiveSkill();
        _MainCardPassiveNameLabel.text = dtPassiveSkill.Name;

        var attachedDtPassiveSkill = _mainCard.GetDTCombinationPassiveSkill();

        // A null combination passive switches to the "none" node; otherwise the attached passive's
        // name is shown.
        if (attachedDtPassiveSkill == null)
        {
            _MainCardAttachedPassiveNoneNode.SetActive(true);
            _MainCardAttachedPassiveNode.SetActive(false);
        }
        else
        {
            _MainCardAttachedPassiveNoneNode.SetActive(false);
            _MainCardAttachedPassiveNode.SetActive(true);
            _MainCardAttachedPassiveNameLabel.text = attachedDtPassiveSkill.Name;
        }
    }

    void updateMaterialCardInfo()
    {
        // With no material picked, the prompt to select one replaces the material card view.
        if (_materialCard == null)
        {
            _SelectMaterialHolder.SetActive(true);
            _MaterialCardHolder.SetActive(false);
            return;
        }

        _SelectMaterialHolder.SetActive(false);
        _MaterialCardHolder.SetActive(true);

        var dtSkillCard = _materialCard.GetDTSkillCard();
        _MaterialCardTexture.mainTexture = GameManager.Inst.LoadSkillCardTexure(dtSkillCard.CardImage);
        _MaterialCardFrame.spriteName = ContentsHelper.GetCardFrame(dtSkillCard.CardRankType);
        _MaterialCardLevelLabel.text = string.Format("LV.{0}", _materialCard.GetLevel());
        _MaterialCardNameLabel.text = dtSkillCard.CardName;
        _MaterialCardAttributeIcon.spriteName = ContentsHelper.GetAttributeIcon(dtSkillCard.Attribute);

        var dtPassiveSkill = _materialCard.GetDTPassiveSkill();
        _MaterialCardPassiveNameLabel.text = dtPassiveSkill.Name;
    }

    void updateCostInfo()
    {
        if (_materialCard == null)
        {
            // No material means no cost yet, shown as "0" in gray.
            _CostLabel.text = "0";
            _CostLabel.color = Color.gray;
            _CostBgIcon.color = Color.gray;
            return;
        }

        var user = World.Inst.GetUser();

        // Colors are reset to white first so an earlier gray or red does not linger; the label
        // turns red only when gold is strictly below Config.CARD_COMBINATION_COST.
        _CostLabel.color = Color.white;
        _CostBgIcon.color = Color.white;

        if (user.Gold < Config.CARD_COMBINATION_COST)
        {
            _CostLabel.color = Color.red;
        }

        _CostLabel.text = Config.CARD_COMBINATION_COST.ToString();
    }

    /// <summary>
    /// Called by the material select pop-up; it refreshes the cost, main and material views for the
    /// new pick.
    /// </summary>
    public void SelectMaterialCard(SkillCard materialCard)
    {
        _materialCard = materialCard;
        updateCostInfo();
        updateMainCardInfo();
        updateMaterialCardInfo();
    }

    public void OnHoldMainCardPassiveName(UIAction uiAction)
    {
        var dtSkillPassive = _mainCard.GetDTPassiveSkill();
        // The tooltip appears at the held control's position, with the passive explained at the
        // main card's level; OnHoldOut hides it.
        UITextTooltip.Show(uiAction.transform.position, dtSkillPassive.GetPassiveExplain(_mainCard.GetLevel()));
    }

    public void OnHoldMainCardAttachedPassiveName(UIAction uiAction)
    {
        var dtSkillPassive = _mainCard.GetDTCombinationPassiveSkill();
        // The attached passive is explained at the combination passive's own level instead of the
        // card level.
        UITextTooltip.Show(uiAction.transform.position, dtSkillPassive.GetPassiveExplain(_mainCard.GetCombinationPassiveSkillLevel()));
    }

    public void OnHoldMaterialCardPassiveName(UIAction uiAction)
    {
        // Holding before a material is picked does nothing.
        if (_materialCard == null)
        {
            return;
        }

        var dtSkillPassive = _materialCard.GetDTPassiveSkill();
        UITextTooltip.Show(uiAction.transform.position, dtSkillPassive.GetPassiveExplain(_materialCard.GetLevel()));
    }

    public void OnHoldOut()
    {
        UITextTooltip.Hide();
    }

    public void OnClickSelectMaterialCard()
    {
        _UICardCombinationMaterialSelectPopUp.Show(_mainCard);
    }

    public void OnClickCombination()
    {
        // Combination does nothing until a material is picked.
        if (_materialCard == null)
        {
            return;
        }

        var user = World.Inst.GetUser();
        SkillCard.eCheckCardCombination combinationErrorCode = _mainCard.CheckRequestCombination(_materialCard);

        // NotEnoughGold shows the fund-shortage message; any other code that is not None returns
        // silently, with no message.
        switch (combinationErrorCode)
        {
            case SkillCard.eCheckCardCombination.None:
                break;
            case SkillCard.eCheckCardCombination.NotEnoughGold:
                SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackfund");
                return;
            default:
                return;
        }

        _mainCard.RequestCombination(_materialCard);
        // The complete pop-up receives both cards before _materialCard is cleared below.
        _UICardCombinationCompletePopUp.Show(_mainCard, _materialCard);

        SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();

        _OwnerPanel.UpdateByCombinationCard(_mainCard);
        // Cleared after the owner panel update, so the next combination needs a fresh pick.
        _materialCard = null;
    }
}
