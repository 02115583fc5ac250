/*
 * Pop-up shown after a combination. It displays the main card with its own passive and its
 * attached combination passive, next to the material card that was used, then plays the awaken
 * sound. Closing it also closes the owner panel's upgrade pop-up.
 */
using UnityEngine;

public class UICardCombinationCompletePopUp : UIBase
{
    // UI Data
    public UIMainCardPanel _OwnerPanel;
    public UITexture _MainCardTexture;
    public UILabel _MainCardLevelLabel;
    public UILabel _MainCardNameLabel;
    public UISprite _MainCardAttributeIcon;
    public UISprite _MainCardFrame;
    public UILabel _MainCardPassiveNameLabel;
    public UILabel _MainCardPassiveDescLabel;
    public UILabel _MainCardAttachedPassiveNameLabel;
    public UILabel _MainCardAttachedPassiveDescLabel;

    public UITexture _MaterialCardTexture;
    public UILabel _MaterialCardLevelLabel;
    public UILabel _MaterialCardNameLabel;
    public UISprite _MaterialCardAttributeIcon;
    public UISprite _MaterialCardFrame;

    public void Show(SkillCard mainCard, SkillCard materialCard)
    {
        gameObject.SetActive(true);

        var mainDtSkillCard = mainCard.GetDTSkillCard();

        _MainCardTexture.mainTexture = GameManager.Inst.LoadSkillCardTexure(mainDtSkillCard.CardImage);
        _MainCardFrame.spriteName = ContentsHelper.GetCardFrame(mainDtSkillCard.CardRankType);
        // The level shown is read from the card as passed in, after the combination request has
        // been made.
        _MainCardLevelLabel.text = string.Format("LV.{0}", mainCard.GetLevel());
        _MainCardNameLabel.text = mainDtSkillCard.CardName;
        _MainCardAttributeIcon.spriteName = ContentsHelper.GetAttributeIcon(mainDtSkillCard.Attribute);

        var mainDtPassiveSkill = mainCard.GetDTPassiveSkill();

        _MainCardPassiveNameLabel.text = mainDtPassiveSkill.Name;
        _MainCardPassiveDescLabel.text = mainDtPassiveSkill.GetPassiveExplain(mainCard.GetLevel());

        var mainDtAttachedPassiveSkill = mainCard.GetDTCombinationPassiveSkill();

        // When the main card has no combination passive, the attached-passive labels are not
        // touched and keep whatever text they last held.
        if (mainDtAttachedPassiveSkill != null)
        {
            _MainCardAttachedPassiveNameLabel.text = mainDtAttachedPassiveSkill.Name;
            // The attached passive is explained at the combination passive's own level rather than
            // the card level.
            _MainCardAttachedPassiveDescLabel.text = mainDtAttachedPassiveSkill.GetPassiveExplain(mainCard.GetCombinationPassiveSkillLevel());
        }

        var materialDtSkillCard = materialCard.GetDTSkillCard();

        _MaterialCardTexture.mainTexture = GameManager.Inst.LoadSkillCardTexure(materialDtSkillCard.CardImage);
        _MaterialCardFrame.spriteName = ContentsHelper.GetCardFrame(materialDtSkillCard.CardRankType);
        _MaterialCardLevelLabel.text = string.Format("LV.{0}", materialCard.GetLevel());
        _MaterialCardNameLabel.text = materialDtSkillCard.CardName;
        _MaterialCardAttributeIcon.spriteName = ContentsHelper.GetAttributeIcon(materialDtSkillCard.Attribute);

        SoundManager.Inst.PlaySound("UI_CardAwaken");
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnClickHide()
    {
        Hide();
        // Also closes the owner panel's upgrade pop-up, so dismissing the result leaves the whole
        // upgrade flow.
        _OwnerPanel._UiCardUpgradePopUp.Hide();
    }
}
