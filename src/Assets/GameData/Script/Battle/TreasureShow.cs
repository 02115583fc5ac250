/*
 * Shows a treasure reward on a mesh by cropping an atlas texture to one sprite, then drives the
 * open and close animator triggers. OpenReward picks the sprite from the reward type: gear and
 * item icons come from their data records, gold and the Lua reward use fixed sprite names. A
 * separately stored treasure type is set and returned through its accessors.
 */
using UnityEngine;

public class TreasureShow : MonoBehaviour
{
    public MeshRenderer _TreasureRenderer;
    public UIAtlas _Atlas;
    public Animator _Animator;

    /// <summary>
    /// Only set and read through the two accessors below; the reward display does not depend on it.
    /// </summary>
    private eTreasureType _treasureType;

    public void SetTreasureType(eTreasureType treasureType)
    {
        _treasureType = treasureType;
    }

    public eTreasureType GetTreasureType()
    {
        return _treasureType;
    }

    public void OpenReward(RewardItemInfo rewardItemInfo)
    {
        // Other reward types leave the texture mapping unchanged but still fire the open trigger.
        switch (rewardItemInfo.rewardItemType)
        {
            case eRewardItemType.Gear:
                InitGear(rewardItemInfo.dataId);
                break;
            case eRewardItemType.Item:
                InitItem(rewardItemInfo.dataId);
                break;
            case eRewardItemType.Gold:
                InitGold();
                break;
            case eRewardItemType.Lua:
                InitLua();
                break;
        }

        _Animator.SetTrigger("open");
    }

    public void CloseReward()
    {
        _Animator.SetTrigger("close");
    }

    public void InitGear(int gearDataId)
    {
        DTGear dtGear = DataManager.GetDTGear(gearDataId);

        // Converts the sprite's pixel rectangle to UV scale and offset, treating sprite y as
        // measured from the top so it is flipped for UVs. Example: a 512x512 atlas with a 64x64
        // sprite at x 64, y 128 gives scale (0.125, 0.125) and offset (0.125, 1 - 0.25 - 0.125 =
        // 0.625).
        var sriteData = _Atlas.GetSprite(dtGear.Icon);
        var uvWidth = (float)sriteData.width / (float)_Atlas.texture.width;
        var uvHeight = (float)sriteData.height / (float)_Atlas.texture.height;
        var uvX = (float)sriteData.x / (float)_Atlas.texture.width;
        var uvY = 1.0f - (float)sriteData.y / (float)_Atlas.texture.height - uvHeight;
        _TreasureRenderer.material.mainTextureScale = new Vector2(uvWidth, uvHeight);
        _TreasureRenderer.material.mainTextureOffset = new Vector2(uvX, uvY);
    }

    public void InitItem(int itemDataId)
    {
        DTItem dtItem = DataManager.GetDTItem(itemDataId);

        var sriteData = _Atlas.GetSprite(dtItem.Icon);
        var uvWidth = (float)sriteData.width / (float)_Atlas.texture.width;
        var uvHeight = (float)sriteData.height / (float)_Atlas.texture.height;
        var uvX = (float)sriteData.x / (float)_Atlas.texture.width;
        var uvY = 1.0f - (float)sriteData.y / (float)_Atlas.texture.height - uvHeight;
        _TreasureRenderer.material.mainTextureScale = new Vector2(uvWidth, uvHeight);
        _TreasureRenderer.material.mainTextureOffset = new Vector2(uvX, uvY);
    }

    public void InitGold()
    {
        var sriteData = _Atlas.GetSprite("IC_Gold");
        var uvWidth = (float)sriteData.width / (float)_Atlas.texture.width;
        var uvHeight = (float)sriteData.height / (float)_Atlas.texture.height;
        var uvX = (float)sriteData.x / (float)_Atlas.texture.width;
        var uvY = 1.0f - (float)sriteData.y / (float)_Atlas.texture.height - uvHeight;
        _TreasureRenderer.material.mainTextureScale = new Vector2(uvWidth, uvHeight);
        _TreasureRenderer.material.mainTextureOffset = new Vector2(uvX, uvY);
    }

    public void InitLua()
    {
        var sriteData = _Atlas.GetSprite("IC_Crystal1");
        var uvWidth = (float)sriteData.width / (float)_Atlas.texture.width;
        var uvHeight = (float)sriteData.height / (float)_Atlas.texture.height;
        var uvX = (float)sriteData.x / (float)_Atlas.texture.width;
        var uvY = 1.0f - (float)sriteData.y / (float)_Atlas.texture.height - uvHeight;
        _TreasureRenderer.material.mainTextureScale = new Vector2(uvWidth, uvHeight);
        _TreasureRenderer.material.mainTextureOffset = new Vector2(uvX, uvY);
    }
}
