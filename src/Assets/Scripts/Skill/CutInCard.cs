/*
 * Fills a cut-in card's meshes and name label from a skill-card record. While the object exists it
 * marks the stage manager as in a cut-in: true on Awake, false on OnDestroy.
 */
using UnityEngine;

public class CutInCard : MonoBehaviour
{
    public MeshRenderer _ElementRenderer;
    public MeshRenderer _CardRenderer;
    public MeshRenderer _CardFrameRenderer;
    public TextMesh _NameText;

    void Awake()
    {
        if (null != StageManager.Inst)
        {
            StageManager.Inst.SetCurInState(true);
        }
    }

    /// <summary>
    /// Each part is optional. A null renderer or text is skipped, and a texture that fails to load
    /// leaves that material's current main texture as it was.
    /// </summary>
    public void SetCard(DTSkillCard dtSkillCard)
    {
        // SkillCard 이미지
        if (null != _CardRenderer)
        {
            Texture2D texture = GameManager.Inst.LoadSkillCardTexure(dtSkillCard.CardImage);
            if (texture)
            {
                // Reading Renderer.material gives this renderer its own material instance, so
                // other renderers that share the material are not retextured.
                _CardRenderer.material.SetTexture("_MainTex", texture);
            }
        }

        // Attribute 이미지
        if (null != _ElementRenderer)
        {
            Texture2D texture = GameManager.Inst.LoadSkillCardAttributeTexure(dtSkillCard.Attribute);
            if (texture)
            {
                _ElementRenderer.material.SetTexture("_MainTex", texture);
            }
        }

        // 프레임 이미지
        if (null != _CardFrameRenderer)
        {
            Texture2D texture = ContentsHelper.LoadSkillCardFrameTexure(dtSkillCard.CardRankType);
            if (texture)
            {
                _CardFrameRenderer.material.SetTexture("_MainTex", texture);
            }
        }

        // 이름
        if (null != _NameText)
        {
            _NameText.text = dtSkillCard.CardName;
        }
    }

    void OnDestroy()
    {
        if (null != StageManager.Inst)
        {
            StageManager.Inst.SetCurInState(false);
        }
    }
}
