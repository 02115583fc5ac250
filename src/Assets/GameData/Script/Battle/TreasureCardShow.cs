/*
 * Loads a skill card record by ID and puts its image, attribute and rank-frame textures and its
 * name on whichever renderers and text mesh are assigned; each one left unassigned is skipped.
 */
using UnityEngine;

public class TreasureCardShow : MonoBehaviour
{
    public MeshRenderer _ElementRenderer;
    public MeshRenderer _CardRenderer;
    public MeshRenderer _CardFrameRenderer;
    public TextMesh _NameText;

    public void SetCard(int cardDataId)
    {
        DTSkillCard dtCard = DataManager.GetDTSkillCard(cardDataId);

        if (null != _CardRenderer)
        {
            Texture2D cardTexture = SBehaviourSingleton<GameManager>.Inst.LoadSkillCardTexure(dtCard.CardImage);
            // A missing texture leaves the material unchanged; reading Renderer.material gives
            // this renderer its own material instance, so other cards sharing the material are not
            // altered.
            if (cardTexture)
            {
                _CardRenderer.material.SetTexture("_MainTex", cardTexture);
            }
        }

        if (null != _ElementRenderer)
        {
            Texture2D cardElementTexture = SBehaviourSingleton<GameManager>.Inst.LoadSkillCardAttributeTexure(dtCard.Attribute);
            if (cardElementTexture)
            {
                _ElementRenderer.material.SetTexture("_MainTex", cardElementTexture);
            }
        }

        if (null != _CardFrameRenderer)
        {
            Texture2D cardFrameTexture = ContentsHelper.LoadSkillCardFrameTexure(dtCard.CardRankType);
            if (cardFrameTexture)
            {
                _CardFrameRenderer.material.SetTexture("_MainTex", cardFrameTexture);
            }
        }

        if (null != _NameText)
        {
            _NameText.text = dtCard.CardName;
        }
    }
}
