/*
 * Shows a pop-up comparing account stats before and after a level-up: the level itself, max
 * stamina, max formation level and max gear inventory slots. Show writes both level numbers, then
 * works out each cap from the static User formulas for the previous and the new level. The new
 * value is shown only when that cap went up. Hide and OnClickClose both just deactivate the
 * pop-up.
 */
using UnityEngine;

public class UIAccountLevelupPopUp : UIBase 
{
    public UILabel _PrevLevelLabel;
    public UILabel _CurLevelLabel;

    public UILabel _PrevMaxStaminaLabel;
    public UILabel _CurMaxStaminaLabel;

    public UILabel _PrevMaxFormationLevellLabel;
    public UILabel _CurMaxFormationLevelLabel;

    public UILabel _PrevMaxInvenSlotLabel;
    public UILabel _CurMaxInvenSlotLabel;

    public void Show(int prevLevel, int curLevel)
    {
        gameObject.SetActive(true);

        User user = World.Inst.GetUser();

        _PrevLevelLabel.text = prevLevel.ToString();
        _CurLevelLabel.text = curLevel.ToString();


        // When the cap stays equal or drops, only the current-value label is hidden, and the
        // previous-value label keeps whatever text it last had.
        if(User.GetMaxStamina(prevLevel) < User.GetMaxStamina(curLevel))
        {
            _CurMaxStaminaLabel.gameObject.SetActive(true);
            _PrevMaxStaminaLabel.text = User.GetMaxStamina(prevLevel).ToString();
            _CurMaxStaminaLabel.text = User.GetMaxStamina(curLevel).ToString();
        }else
        {
            _CurMaxStaminaLabel.gameObject.SetActive(false);
        }


        if(User.GetMaxFormationLevel(prevLevel) < User.GetMaxFormationLevel(curLevel))
        {
            _CurMaxFormationLevelLabel.gameObject.SetActive(true);

            _PrevMaxFormationLevellLabel.text = User.GetMaxFormationLevel(prevLevel).ToString();
            _CurMaxFormationLevelLabel.text = User.GetMaxFormationLevel(curLevel).ToString();
        }else
        {
            _CurMaxFormationLevelLabel.gameObject.SetActive(false);
        }


        // Both sides pass the same GetAddGearInvenSlotCount value from the current user, so only
        // the level can change the result of this comparison.
        if(User.GetMaxGearInvenSlot(user.GetAddGearInvenSlotCount(), prevLevel) < User.GetMaxGearInvenSlot(user.GetAddGearInvenSlotCount(), curLevel))
        {
            _CurMaxInvenSlotLabel.gameObject.SetActive(true);

            _PrevMaxInvenSlotLabel.text = User.GetMaxGearInvenSlot(user.GetAddGearInvenSlotCount(), prevLevel).ToString();
            _CurMaxInvenSlotLabel.text = User.GetMaxGearInvenSlot(user.GetAddGearInvenSlotCount(), curLevel).ToString();
        }else
        {
            _CurMaxInvenSlotLabel.gameObject.SetActive(false);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);   
    }

    /// <summary>
    /// Close-button handler; it does exactly what Hide does.
    /// </summary>
    public void OnClickClose()
    {
        gameObject.SetActive(false);   
    }
}
