/*
 * Shows the result of a gear enchant. Awake binds a fixed set of child widgets once, and Show
 * fills them from the gear's current stats and the bonus from its last enchant. Show then plays an
 * entry clip chosen by how many stat slots are in use. The OK and Cancel buttons send a confirm or
 * cancel request on the gear, tell the owning enchant popup which one was picked so it can play
 * its effect and refresh, and then deactivate this popup. Show must be given the gear before
 * either button is used, since both handlers call into it.
 */
using UnityEngine;

public class UIGearEnchantCompletePopUp : UIBase
{
    /// <summary>
    /// Parent enchant popup; its OnHidePopUp is called with true after OK and with false after
    /// Cancel.
    /// </summary>
    public UIGearEnchantPopUp _OwnerPopup;
    
    /// <summary>
    /// Root whose children named GearCard and Stat are searched by bindGearHolder.
    /// </summary>
    public Transform _GearHolderNode;

    private GearHolder _enchantGearHolder;

    private Gear _enchantGear;

    /// <summary>
    /// Animation on this same GameObject; updateGearHolder plays one of three completion clips on
    /// it by name.
    /// </summary>
    private Animation _anim;

	private void Awake()
	{
        // Awake runs on first activation, so if the object starts inactive this binding happens
        // inside Show's SetActive(true), before updateGearHolder reads the holder.
        bindGearHolder(_GearHolderNode, ref _enchantGearHolder);

        _anim = GetComponent<Animation>();
	}

    /// <summary>
    /// GearHolder is a struct, so it is passed by ref; without ref the found widgets would be
    /// written to a copy and the field would stay empty. Every named child must exist, because each
    /// FindChild result is dereferenced at once.
    /// </summary>
    private void bindGearHolder(Transform holderNode, ref GearHolder gearHolder)
    {
        // 이름으로 찾아 보는 방법.
        gearHolder.gearIconHolder = holderNode.FindChild("GearCard").gameObject;
        Transform gearIconHolderTransform = gearHolder.gearIconHolder.transform;
        gearHolder.gearIcon = gearIconHolderTransform.FindChild("GearCard").gameObject.GetComponent<UISprite>();
        gearHolder.rankIcon = gearIconHolderTransform.FindChild("GradeIcon").gameObject.GetComponent<UISprite>();
        gearHolder.enchantCountLabel = gearIconHolderTransform.FindChild("upgradecount").gameObject.GetComponent<UILabel>();

        gearHolder.statHolder = holderNode.FindChild("Stat").gameObject;
        Transform statHolderTransform = gearHolder.statHolder.transform;
        // Slot 0 is the main stat and slots 1 to 3 are the sub stats; the same index is used in
        // all three arrays and in GetAddStatType.
        gearHolder.statNameLabelList = new UILabel[4];
        gearHolder.statNameLabelList[0] = statHolderTransform.FindChild("MainStatName").GetComponent<UILabel>();
        gearHolder.statNameLabelList[1] = statHolderTransform.FindChild("SubStatName1").GetComponent<UILabel>();
        gearHolder.statNameLabelList[2] = statHolderTransform.FindChild("SubStatName2").GetComponent<UILabel>();
        gearHolder.statNameLabelList[3] = statHolderTransform.FindChild("SubStatName3").GetComponent<UILabel>();
        gearHolder.statValueLabelList = new UILabel[4];
        gearHolder.statValueLabelList[0] = statHolderTransform.FindChild("MainStatValue").GetComponent<UILabel>();
        gearHolder.statValueLabelList[1] = statHolderTransform.FindChild("SubStatValue1").GetComponent<UILabel>();
        gearHolder.statValueLabelList[2] = statHolderTransform.FindChild("SubStatValue2").GetComponent<UILabel>();
        gearHolder.statValueLabelList[3] = statHolderTransform.FindChild("SubStatValue3").GetComponent<UILabel>();
        gearHolder.statBonusLabelList = new UILabel[4];
        gearHolder.statBonusLabelList[0] = statHolderTransform.FindChild("MainStatRiseValue").GetComponent<UILabel>();
        gearHolder.statBonusLabelList[1] = statHolderTransform.FindChild("SubStatRiseValue1").GetComponent<UILabel>();
        gearHolder.statBonusLabelList[2] = statHolderTransform.FindChild("SubStatRiseValue2").GetComponent<UILabel>();
        gearHolder.statBonusLabelList[3] = statHolderTransform.FindChild("SubStatRiseValue3").GetComponent<UILabel>();
    }

    public void Show(Gear enchantGear)
    {
        // Activating first lets Awake bind the holder before it is filled.
        gameObject.SetActive(true);
        _enchantGear = enchantGear;


        updateGearHolder();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// With no gear, or no last enchant bonus, the widgets keep their previous contents and no clip
    /// is played.
    /// </summary>
    private void updateGearHolder()
    {
        if (_enchantGear == null)
        {
            return;
        }

        Gear.BonusStatByEnchant statByEnchant = _enchantGear.GetLastBonusStatByEnchant();
        if (statByEnchant == null)
        {
            return;
        }

        // Gear Holder 업데이트
        _enchantGearHolder.gearIconHolder.SetActive(true);

        DTGear dtGear = _enchantGear.GetDTGear();
        _enchantGearHolder.gearIcon.spriteName = dtGear.Icon;
        _enchantGearHolder.rankIcon.spriteName = ContentsHelper.GetGearRankIcon(dtGear.Rank);
		_enchantGearHolder.enchantCountLabel.text = string.Format("+{0}", _enchantGear.GetEnchantCount());

        // 장비 스텟 업데이트
        _enchantGearHolder.statHolder.SetActive(true);
        // Counts the slots that hold a stat; the count later selects the animation clip.
        int addStatCount = 0;
        for (int i = 0; i < _enchantGearHolder.statNameLabelList.Length; ++i)
        {
            eStat stat = _enchantGear.GetAddStatType(i);
            // For an unused slot, the labels are disabled and the bonus object is hidden, so a row
            // left over from a gear with more stats is not shown.
            if (stat == eStat.NONE)
            {
                _enchantGearHolder.statNameLabelList[i].enabled = false;
                _enchantGearHolder.statValueLabelList[i].enabled = false;
                _enchantGearHolder.statBonusLabelList[i].gameObject.SetActive(false);
            }
            else
            {
                _enchantGearHolder.statNameLabelList[i].enabled = true;
                _enchantGearHolder.statValueLabelList[i].enabled = true;
                _enchantGearHolder.statBonusLabelList[i].gameObject.SetActive(true);

                _enchantGearHolder.statNameLabelList[i].text = ContentsHelper.GetStatName(stat);

                // The main stat is shown as a whole number, and the int cast drops the fraction:
                // 45.9 shows as +45, and a bonus of 3.7 shows as (+3).
                if (i == 0)
                {
                    _enchantGearHolder.statValueLabelList[i].text = string.Format("+{0}", (int)_enchantGear.GetAddStatValue(i));
                    _enchantGearHolder.statBonusLabelList[i].text = string.Format("(+{0})", (int)statByEnchant.AddStatValueList[i]);
                }
                else
                {
                    // Sub stats are stored as fractions and shown as a percent with one decimal:
                    // 0.1234 becomes +12.3%, and a bonus of 0.005 becomes (+0.5%).
                    _enchantGearHolder.statValueLabelList[i].text = string.Format("+{0:F1}%", _enchantGear.GetAddStatValue(i) * 100m);
                    // 강화로 증가한 능력치는 소수점 자릿수가 적어도 xx.x으로 나오도록
                    _enchantGearHolder.statBonusLabelList[i].text = string.Format("(+{0:F1}%)", statByEnchant.AddStatValueList[i] * 100m);
                }

                ++addStatCount;
            }
        }

        // Two, three or four used slots pick clips 1 to 3; zero or one used slot plays no clip.
        switch (addStatCount)
        {
            case 2:
                _anim.Play("UpgradeCompletePopUp1");
                break;
            case 3:
                _anim.Play("UpgradeCompletePopUp2");
                break;
            case 4:
                _anim.Play("UpgradeCompletePopUp3");
                break;
        }
	}

	/// <summary>
	/// The cancel request is issued before the owner refreshes, so the owner's redraw runs after
	/// that call has returned.
	/// </summary>
	public void OnClickCancel()
	{
		SoundManager.Inst.PlaySound("UI_GearCancel");
		
		_enchantGear.RequestEnchantCancel();
        
        _OwnerPopup.OnHidePopUp(false);

        Hide();

	}

	/// <summary>
	/// Same order as cancel, but with the confirm request, and true is passed so the owner plays
	/// its success effect.
	/// </summary>
	public void OnClickOk()
	{
		SoundManager.Inst.PlaySound("UI_GearOk");

		_enchantGear.RequestEnchantConfirm();

        _OwnerPopup.OnHidePopUp(true);
		
        Hide();
	}

    /// <summary>
    /// Widget references for one gear card and its four stat rows, filled by bindGearHolder.
    /// </summary>
    public struct GearHolder
    {
        public GameObject gearIconHolder;
        public UISprite gearIcon;
        public UISprite rankIcon;
        public UILabel enchantCountLabel;
        public GameObject statHolder;
        public UILabel[] statNameLabelList;
        public UILabel[] statValueLabelList;
        public UILabel[] statBonusLabelList;
    }
}
