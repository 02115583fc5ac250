/*
 * Holds public references to one gear item's icons, labels and state markers, with no logic of its
 * own.
 */
using UnityEngine;

public class UIGearItem : MonoBehaviour
{
    public UISprite _Icon;
    public UISprite _RankIcon;

    public UILabel _EnchantCountLabel;

    public UILabel _AttribueBonusLabel;

    public GameObject _EquipedImgHolder;

    public GameObject _OtherEquipedImgHolder;

    public GameObject _SelectedImgHolder;
    
    public GameObject _NewImgHolder;
}
