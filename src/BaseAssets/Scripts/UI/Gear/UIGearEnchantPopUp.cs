/*
 * Drives the gear enchant popup. Show stores the chosen gear and fills three sections: the gear
 * card with its stats, the five essence costs, and the Lua and gold options with their costs and
 * bonus ranges. Any cost the user cannot pay is shown in red. The enchant buttons pre-check the
 * request, report a shortage through a confirm dialog, and on success open the completion popup.
 * That popup calls OnHidePopUp back, which plays a pooled effect and redraws everything.
 */
using UnityEngine;
using System.Collections;

public class UIGearEnchantPopUp : UIBase
{
    /// <summary>
    /// Main gear panel; UpdateContents is called on it when the popup closes and after each
    /// completion popup result.
    /// </summary>
    public UIMainGearPanel _OwnerPanel;
    public UIGearEnchantCompletePopUp _EnchantCompletePopUp;
    
    public Transform _GearHolderNode;
    public Animation _PopUpAnim;

    /// <summary>
    /// One label per essence type; updateConsumeEssence writes the needed amount and tints it by
    /// what the user holds.
    /// </summary>
    public UILabel _ConsumeEssenceFireLabel = null;
	public UILabel _ConsumeEssenceWaterLabel = null;
	public UILabel _ConsumeEssenceWoodLabel = null;
	public UILabel _ConsumeEssenceMetalLabel = null;
	public UILabel _ConsumeEssenceEarthLabel = null;

	/// <summary>
	/// Parent node under which the pooled OK and cancel effects are spawned.
	/// </summary>
	public Transform _EffectNode = null;

	//루아 강화 물품 보유 체크
	public GameObject _LuaEnchantEnableNode = null;
	public GameObject _LuaEnchantDisableNode = null;
	public UILabel _LuaEnchantCostLabel = null;
	public UILabel _LuaEnchantMainBonusLabel = null;
	public UILabel _LuaEnchatSubBonusLabel = null;

	/// <summary>
	/// Gold counterparts of the Lua nodes and labels above; updateEnchantHolder switches both pairs
	/// between enable and disable together.
	/// </summary>
	public GameObject _GoldEnchantEnableNode = null;
	public GameObject _GoldEnchantDisableNode = null;
	public UILabel _GoldEnchantCostLabel = null;
	public UILabel _GoldEnchantMainBonusLabel = null;
	public UILabel _GoldEnchatSubBonusLabel = null;

    private GearHolder _selectedGearHolder;

    private Gear _selectedGear;

	/// <summary>
	/// Currently live pooled effects, or null; they are kept so each one can be returned to the
	/// pool before a new one is popped or when the popup hides.
	/// </summary>
	private PoolObject _OkEffect = null;
	private PoolObject _CancelEffect = null;

	private void Awake()
	{
        // Binds once; the struct is passed by ref so the field itself receives the widgets.
        bindGearHolder(_GearHolderNode, ref _selectedGearHolder);
	}

    // Holder 묶기.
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
    }

    /// <summary>
    /// The completion popup is hidden first so a result from an earlier enchant is not left over
    /// the new gear. The gear is stored before the three update methods that read it.
    /// </summary>
    public void Show(Gear selectedGear)
    {
        gameObject.SetActive(true);
        _PopUpAnim.Play("gear_upgrade_open");
        SoundManager.Inst.PlaySound("UI_Panel");

        // 강화 완료 팝업 숨겨 놓기.
        _EnchantCompletePopUp.Hide();

        _selectedGear = selectedGear;

        updateGearHolder();

        // updateConsumeEssence and updateEnchantHolder call into _selectedGear directly, so a
        // non-null gear is a precondition of Show.
        updateConsumeEssence();

        updateEnchantHolder();
    }

    /// <summary>
    /// Both effects are returned to the pool before deactivating, so no pooled effect stays
    /// attached to a hidden popup.
    /// </summary>
    public void Hide()
    {
		hideEnchantCancelEffect();
		hideEnchantOKEffect();

        gameObject.SetActive(false);
    }

    /// <summary>
    /// Redraws the card and stat rows. Slot 0 shows the main stat as a whole number, and slots 1 to
    /// 3 show fractions as a percent with one decimal, for example 0.25 as +25.0%.
    /// </summary>
    private void updateGearHolder()
    {
        if (_selectedGear == null)
        {
            return;
        }

        // Gear Holder 업데이트
        _selectedGearHolder.gearIconHolder.SetActive(true);

        DTGear dtGear = _selectedGear.GetDTGear();
        _selectedGearHolder.gearIcon.spriteName = dtGear.Icon;
        _selectedGearHolder.rankIcon.spriteName = ContentsHelper.GetGearRankIcon(dtGear.Rank);
		_selectedGearHolder.enchantCountLabel.text = string.Format("+{0}", _selectedGear.GetEnchantCount());

        // 장비 스텟 업데이트
        _selectedGearHolder.statHolder.SetActive(true);
        for (int i = 0; i < _selectedGearHolder.statNameLabelList.Length; ++i)
        {
            eStat stat = _selectedGear.GetAddStatType(i);
            // A slot with no stat only has its labels disabled; text from an earlier gear stays in
            // them but is not drawn.
            if (stat == eStat.NONE)
            {
                _selectedGearHolder.statNameLabelList[i].enabled = false;
                _selectedGearHolder.statValueLabelList[i].enabled = false;
            }
            else
            {
                _selectedGearHolder.statNameLabelList[i].enabled = true;
                _selectedGearHolder.statValueLabelList[i].enabled = true;

                _selectedGearHolder.statNameLabelList[i].text = ContentsHelper.GetStatName(stat);
                if (i == 0)
                {
                    _selectedGearHolder.statValueLabelList[i].text = string.Format("+{0}", (int)_selectedGear.GetAddStatValue(i));
                }
                else
                {
                    _selectedGearHolder.statValueLabelList[i].text = string.Format("+{0:F1}%", _selectedGear.GetAddStatValue(i) * 100m);
                }
            }
        }
    }

	private void updateConsumeEssence()
	{
        DTGear dtGear = _selectedGear.GetDTGear();
		// The cost row is looked up by the gear's rank, its attribute and its current enchant
		// count; it is fetched even at max enchant, where its values are not shown.
		DTGearEnchant dtGearEnchant = DataManager.GetDTGearEnchant(dtGear.Rank, dtGear.Attribute, _selectedGear.GetEnchantCount());
		
        User user = World.Inst.GetUser();

        // 컬러 초기화 - 흰색.
        _ConsumeEssenceFireLabel.color = Color.white;
        _ConsumeEssenceWaterLabel.color = Color.white;
        _ConsumeEssenceWoodLabel.color = Color.white;
        _ConsumeEssenceMetalLabel.color = Color.white;
        _ConsumeEssenceEarthLabel.color = Color.white;

        // At max enchant all five labels show 0 and stay white.
        if (_selectedGear.IsMaxEnchant() == true)
        {
            // 최대 강화 수치면 필요 재화가 0이다.
            _ConsumeEssenceFireLabel.text = "0";
            _ConsumeEssenceWaterLabel.text = "0";
            _ConsumeEssenceWoodLabel.text = "0";
            _ConsumeEssenceMetalLabel.text = "0";
            _ConsumeEssenceEarthLabel.text = "0";
        }
        else
        {
            // 필요 재화 표시
            _ConsumeEssenceFireLabel.text = string.Format("{0}", dtGearEnchant.NeedFireEssence);
            _ConsumeEssenceWaterLabel.text = string.Format("{0}", dtGearEnchant.NeedWaterEssence);
            _ConsumeEssenceWoodLabel.text = string.Format("{0}", dtGearEnchant.NeedWoodEssence);
            _ConsumeEssenceMetalLabel.text = string.Format("{0}", dtGearEnchant.NeedMetalEssence);
            _ConsumeEssenceEarthLabel.text = string.Format("{0}", dtGearEnchant.NeedEarthEssence);

            // 컬러 초기화 - 흰색.
            _ConsumeEssenceFireLabel.color = Color.white;
            _ConsumeEssenceWaterLabel.color = Color.white;
            _ConsumeEssenceWoodLabel.color = Color.white;
            _ConsumeEssenceMetalLabel.color = Color.white;
            _ConsumeEssenceEarthLabel.color = Color.white;

            // 가진 재화가 적용. 필요 재화보다 낮을 경우, 붉은 색으로 표시.
            if (user.EssenceFire < dtGearEnchant.NeedFireEssence)
            {
                _ConsumeEssenceFireLabel.color = Color.red;
            }

            if (user.EssenceWater < dtGearEnchant.NeedWaterEssence)
            {
                _ConsumeEssenceWaterLabel.color = Color.red;
            }

            if (user.EssenceWood < dtGearEnchant.NeedWoodEssence)
            {
                _ConsumeEssenceWoodLabel.color = Color.red;
            }

            if (user.EssenceMetal < dtGearEnchant.NeedMetalEssence)
            {
                _ConsumeEssenceMetalLabel.color = Color.red;
            }

            if (user.EssenceEarth < dtGearEnchant.NeedEarthEssence)
            {
                _ConsumeEssenceEarthLabel.color = Color.red;
            }
        }
	}

    /// <summary>
    /// Fills the Lua and gold option panels, or swaps both to their disabled nodes once the gear is
    /// at max enchant.
    /// </summary>
    private void updateEnchantHolder()
    {

        // 실제로 강화에 필요한 재료 가져오기.
        DTGear dtGear = _selectedGear.GetDTGear();
		DTGearEnchant dtGearEnchant = DataManager.GetDTGearEnchant(dtGear.Rank, dtGear.Attribute, _selectedGear.GetEnchantCount());
        User user = World.Inst.GetUser();

		if (_selectedGear.IsMaxEnchant() == false)
		{
			_LuaEnchantEnableNode.SetActive(true);
			_LuaEnchantDisableNode.SetActive(false);
			// 루아 강화 표시.
			_LuaEnchantCostLabel.text = string.Format("{0}", dtGearEnchant.NeedLua);
			// The Lua main range takes its minimum from the Lua-specific field, but its maximum
			// from the field shared with the gold line below.
			_LuaEnchantMainBonusLabel.text = string.Format("+{0}~{1}", dtGear.MainStatLuaEnchantMinValue, dtGear.MainStatEnchantMaxValue);
			// Sub ranges are fractions scaled to a percent with one decimal: 0.02 and 0.05 show as
			// +2.0~5.0%.
			_LuaEnchatSubBonusLabel.text = string.Format("+{0:F1}~{1:F1}%", dtGear.SubStatLuaEnchantMinValue * 100f, dtGear.SubStatEnchantMaxValue * 100f);

			// The cost is red only when the user holds less Lua than needed; the else branch
			// resets it to white because the label keeps its color between refreshes.
			if (user.Lua < dtGearEnchant.NeedLua)
			{
				_LuaEnchantCostLabel.color = Color.red;
			}
			else
			{
				_LuaEnchantCostLabel.color = Color.white;
			}

			// 금화 강화 표시.
			_GoldEnchantEnableNode.SetActive(true);
			_GoldEnchantDisableNode.SetActive(false);
			_GoldEnchantCostLabel.text = string.Format("{0}", dtGearEnchant.NeedGold);
			_GoldEnchantMainBonusLabel.text = string.Format("+{0}~{1}", dtGear.MainStatEnchantMinValue, dtGear.MainStatEnchantMaxValue);
			_GoldEnchatSubBonusLabel.text = string.Format("+{0:F1}~{1:F1}%", dtGear.SubStatEnchantMinValue * 100f, dtGear.SubStatEnchantMaxValue * 100f);

			if (user.Gold < dtGearEnchant.NeedGold)
			{
				_GoldEnchantCostLabel.color = Color.red;
			}
			else
			{
				_GoldEnchantCostLabel.color = Color.white;
			}
		}
		else
		{
			_LuaEnchantEnableNode.SetActive(false);
			_LuaEnchantDisableNode.SetActive(true);
			_GoldEnchantEnableNode.SetActive(false);
			_GoldEnchantDisableNode.SetActive(true);
		}
    }

	public void OnClickHide()
	{
		// The close coroutine is started by name, so ClosePopUp must keep that name; the owner
		// panel is refreshed at once, not after the close animation ends.
		StartCoroutine("ClosePopUp");
        _OwnerPanel.UpdateContents();
	}

	public void OnClickLuaEnchant()
	{
        // Lua path: blocked at max enchant, then a pre-check whose result picks the message; None
        // is the only result that goes on to the request.
        if (_selectedGear.IsMaxEnchant() == true)
        {
            return;
        }

        switch (_selectedGear.CheckRequestEnchant(true))
        {
            case Gear.eCheckGearEnchat.None:
                break;

            // Both currency shortages share one message key, and an essence shortage has its own;
            // any other result returns without a message.
            case Gear.eCheckGearEnchat.NotEnoughGold:
            case Gear.eCheckGearEnchat.NotEnoughLua:
                UIManager.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackfund");
                return;

            case Gear.eCheckGearEnchat.NotEnoughEssence:
                UIManager.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackelement");
                return;

            default:
                return;
        }

        // Only a true result plays the sound, refreshes the displayed user info and opens the
        // completion popup on the same gear; false does nothing further.
        if (_selectedGear.RequestEnchant(true) == true)
        {
			SoundManager.Inst.PlaySound("UI_GearOk");
			
			GameSceneManager.Inst._UIMainPanel.UpdateUserInfo();

            _EnchantCompletePopUp.Show(_selectedGear);
        }
	}

	/// <summary>
	/// Gold path: the same flow as OnClickLuaEnchant, with false passed to both the check and the
	/// request.
	/// </summary>
	public void OnClickEnchant()
	{
        switch (_selectedGear.CheckRequestEnchant(false))
        {
            case Gear.eCheckGearEnchat.None:
                break;

            case Gear.eCheckGearEnchat.NotEnoughGold:
            case Gear.eCheckGearEnchat.NotEnoughLua:
                UIManager.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackfund");
                return;

            case Gear.eCheckGearEnchat.NotEnoughEssence:
                UIManager.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackelement");
                return;

            default:
                return;
        }

        if (_selectedGear.RequestEnchant(false) == true)
        {
			SoundManager.Inst.PlaySound("UI_GearOk");
			
			GameSceneManager.Inst._UIMainPanel.UpdateUserInfo();
            
            _EnchantCompletePopUp.Show(_selectedGear);
        }
	}

    /// <summary>
    /// Callback from the completion popup: true after OK and false after Cancel. After the effect
    /// starts, all three sections and the owner panel are redrawn, so they show the gear as it is
    /// after the request.
    /// </summary>
    public void OnHidePopUp(bool isEnchant)
    {
		if (isEnchant == true)
		{
			showEnchantOKEffect();
		}
		else
		{
			showEnchantCancelEffect();
		}

        updateGearHolder();
        updateConsumeEssence();
        updateEnchantHolder();
        _OwnerPanel.UpdateContents();
    }

	/// <summary>
	/// With no animation it hides right away. Otherwise it waits the close clip's length in scaled
	/// time, so the wait stretches with Time.timeScale before Hide runs.
	/// </summary>
	public IEnumerator ClosePopUp()
	{
		
		if (_PopUpAnim != null)
		{
			_PopUpAnim.Play("gear_upgrade_close");
			yield return new WaitForSeconds(_PopUpAnim["gear_upgrade_close"].length);
		}

		Hide();
	}

	#region 성공 이펙트
	/// <summary>
	/// The field is nulled after returning it, so a later call does not return the same pooled
	/// object twice.
	/// </summary>
	private void hideEnchantOKEffect()
	{
		if (_OkEffect != null)
		{
			_OkEffect.Return();
			_OkEffect = null;
		}
	}

	/// <summary>
	/// Any live OK effect is returned first, so at most one exists at a time.
	/// </summary>
	private void showEnchantOKEffect()
	{
		hideEnchantOKEffect();

		_OkEffect = PoolManager.Inst.Pop("prefabs/ui/effect/gear_enchant_ok", _EffectNode);
	}
	#endregion

	#region 강화 취소 이펙트
	private void hideEnchantCancelEffect()
	{
		if (_CancelEffect != null)
		{
			_CancelEffect.Return();
			_CancelEffect = null;
		}
	}

	/// <summary>
	/// Same one-at-a-time rule as the OK effect, using the cancel prefab.
	/// </summary>
	private void showEnchantCancelEffect()
	{
		hideEnchantCancelEffect();

		_CancelEffect = PoolManager.Inst.Pop("prefabs/ui/effect/gear_enchant_cancel", _EffectNode);
	}
	#endregion

    /// <summary>
    /// Same layout as the completion popup's holder but without bonus labels, since this view shows
    /// only current stats.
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
    }
}
