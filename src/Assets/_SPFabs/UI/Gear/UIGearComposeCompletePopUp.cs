/*
 * Shows the result of a compose that has already been requested. Show stores the composed gear,
 * the material item id and the gear's data id, rank and enchant count from before the compose. It
 * then fills the before and after icons and the stat labels, and plays the open animation. The
 * stat labels are found by child name once in Awake and kept in a ResultInfoHolder. Confirming
 * sends the confirm request and tells the owning compose popup to close with a promotion effect.
 * Cancelling sends the cancel request, waits for the cancel animation, then has the owner clear
 * its selected material.
 */
using UnityEngine;
using System.Collections;


public class UIGearComposeCompletePopUp : UIBase
{
	/// <summary>
	/// Owning compose popup, called back through CancelCompose after a cancel and through
	/// OnHideComposeConfirmPopUp after a confirm.
	/// </summary>
	public UIGearComposePopUp _OwnerPopup;
	public Transform	_GearHolderNode;
	/// <summary>
	/// Colour for the two compose bonus stat rows; the regular stat rows are reset to white on
	/// every refresh.
	/// </summary>
	public Color	_BonusColor;

	public UISprite 	_ResultGearIcon;
	public UISprite 	_ResultComposeItemIcon;
	public UISprite 	_ResultRankIcon;
	public UILabel 		_ResultEnchantCountLabel;

	public UISprite 	_PrevGearIcon;
	public UISprite 	_PrevRankIcon;
	public UILabel 		_PrevEnchantCountLabel;

	public Transform 	_OkEffectNode;
	public Transform 	_CancelEffectNode;


	/// <summary>
	/// Label references for the stat panel: four rows for the gear's main stat and three sub stats,
	/// two rows for the stats granted by the compose data, and one label for the main stat
	/// increase.
	/// </summary>
	public struct ResultInfoHolder
	{
		public GameObject	statHolder;
		public UILabel[]	statNameLabelList;
		public UILabel[]	statValueLabelList;

		public UILabel[]	composeStatNameLabelList;
		public UILabel[]	composeStatValueLabelList;

		public UILabel mainStatBonusLabel;
	}
	
	private ResultInfoHolder _composeInfoHolder;
	
	private Gear _composeGear;
	private int _composeItemId;

	private Animation	_anim;

	/// <summary>
	/// These three values are a snapshot taken by the caller before the compose request, so the
	/// "previous" side does not read from the already updated gear.
	/// </summary>
	private int		_prevGearDataId;
	private eGearRank	_prevGearRank;
	private int		_prevGearEnchatCount;

	void Awake()
	{
		_anim = GetComponent<Animation>();
		// The label arrays must be bound here before any Show call, because updateGearHolder
		// indexes into them without checks.
		bindGearHolder(_GearHolderNode, ref _composeInfoHolder);
	}
	
	/// <summary>
	/// Every child name below must exist under holderNode/Stat in the prefab, because each lookup
	/// result is used directly.
	/// </summary>
	void bindGearHolder(Transform holderNode, ref ResultInfoHolder infoHolder)
	{
		infoHolder.statHolder = holderNode.FindChild("Stat").gameObject;
		Transform statNode = infoHolder.statHolder.transform;

		infoHolder.statNameLabelList		= new UILabel[4];
		infoHolder.statNameLabelList[0]	= statNode.FindChild("MainStatName").GetComponent<UILabel>();
		infoHolder.statNameLabelList[1]	= statNode.FindChild("SubStatName1").GetComponent<UILabel>();
		infoHolder.statNameLabelList[2]	= statNode.FindChild("SubStatName2").GetComponent<UILabel>();
		infoHolder.statNameLabelList[3]	= statNode.FindChild("SubStatName3").GetComponent<UILabel>();

		infoHolder.statValueLabelList		= new UILabel[4];
		infoHolder.statValueLabelList[0]	= statNode.FindChild("MainStatValue").GetComponent<UILabel>();
		infoHolder.statValueLabelList[1]	= statNode.FindChild("SubStatValue1").GetComponent<UILabel>();
		infoHolder.statValueLabelList[2]	= statNode.FindChild("SubStatValue2").GetComponent<UILabel>();
		infoHolder.statValueLabelList[3]	= statNode.FindChild("SubStatValue3").GetComponent<UILabel>();

		
		infoHolder.composeStatNameLabelList	= new UILabel[2];
		infoHolder.composeStatNameLabelList[0]= statNode.FindChild("ComposeMainStatName1").GetComponent<UILabel>();
		infoHolder.composeStatNameLabelList[1]= statNode.FindChild("ComposeMainStatName2").GetComponent<UILabel>();

		infoHolder.composeStatValueLabelList	= new UILabel[2];
		infoHolder.composeStatValueLabelList[0]= statNode.FindChild("ComposeMainStatValue1").GetComponent<UILabel>();
		infoHolder.composeStatValueLabelList[1]= statNode.FindChild("ComposeMainStatValue2").GetComponent<UILabel>();

		infoHolder.mainStatBonusLabel 		= statNode.FindChild("MainStatRiseValue").GetComponent<UILabel>();
	}

	/// <summary>
	/// The object is activated first so the Animation component can play, and all fields are stored
	/// before updateGearHolder reads them.
	/// </summary>
	public void Show(Gear composeGear, int composeItemID, int prevGearDataId, eGearRank prevGearRank, int prevGearEnchantCount)
	{
		gameObject.SetActive(true);
		_composeGear 		 = composeGear;
		_composeItemId 		 = composeItemID;

		_prevGearDataId 	 = prevGearDataId;
		_prevGearRank		 = prevGearRank;
		_prevGearEnchatCount = prevGearEnchantCount;

		updateGearHolder();

		_anim.Play("ComposeCompletePopUp_open");
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	void updateGearHolder()
	{
		// With no gear or no last compose bonus record, nothing is refreshed, and labels from an
		// earlier showing stay as they were.
		if(_composeGear == null)
			return;

		Gear.BonusStatInfoByCompose bonusStatInfo = _composeGear.GetLastBonusStatInfoByCompose();

		if(bonusStatInfo == null)
			return;

		DTGear 			prevDTGear = DataManager.GetDTGear(_prevGearDataId);
		DTGear 			dtGear	= _composeGear.GetDTGear();
		DTItem			dtItem	= DataManager.GetDTItem(_composeItemId);

		// The result side reads the gear's current data, while the previous side below uses only
		// the snapshot values passed to Show.
		_ResultGearIcon.spriteName 		= dtGear.Icon;
		_ResultComposeItemIcon.spriteName   = dtItem.Icon;
		_ResultRankIcon.spriteName 		= ContentsHelper.GetGearRankIcon(dtGear.Rank);
		_ResultEnchantCountLabel.text 		= string.Format("+{0}", _composeGear.GetEnchantCount());

		_PrevGearIcon.spriteName 		= prevDTGear.Icon;
		_PrevRankIcon.spriteName		= ContentsHelper.GetGearRankIcon(_prevGearRank);
		_PrevEnchantCountLabel.text 		= string.Format("+{0}", _prevGearEnchatCount);

		_composeInfoHolder.statHolder.SetActive(true);
		
		for(int i = 0; i < _composeInfoHolder.statNameLabelList.Length; i++)
		{
			// Index 0 is the main stat and indexes 1 to 3 are sub stats; a NONE type hides that
			// row.
			eStat eAddStatType = _composeGear.GetAddStatType(i);
			if(eAddStatType == eStat.NONE)
			{
				_composeInfoHolder.statNameLabelList[i].enabled	= false;
				_composeInfoHolder.statValueLabelList[i].enabled	= false;
			}
			else
			{
				_composeInfoHolder.statNameLabelList[i].enabled	= true;
				_composeInfoHolder.statValueLabelList[i].enabled	= true;

				_composeInfoHolder.statNameLabelList[i].color 		= Color.white;
				_composeInfoHolder.statValueLabelList[i].color		= Color.white;

				_composeInfoHolder.statNameLabelList[i].text		= ContentsHelper.GetStatName(eAddStatType);

				if(i == 0)//MAIN만 INT
				{
					_composeInfoHolder.statValueLabelList[i].text	= string.Format("+{0}",(int)_composeGear.GetAddStatValue(i));
				}
				else
				{
					// Sub stat values are fractions: 0.125 is shown as "+12.5%". The main stat is
					// cast to int instead, so 37.9 shows as "+37".
					_composeInfoHolder.statValueLabelList[i].text	= string.Format("+{0:F1}%",_composeGear.GetAddStatValue(i)*100);
				}
			}
		}
		
		//이전에 들어 있었던 상태로 일단 보여준다.
		DTGearCompose dtPrevGearCompose = _composeGear.GetEquipDTGearCompose();
		
		// This early hide and the region below agree: with no compose data, both bonus rows end up
		// disabled either way.
		if(dtPrevGearCompose == null)
		{
			_composeInfoHolder.composeStatNameLabelList[0].enabled 	= false;
			_composeInfoHolder.composeStatNameLabelList[1].enabled 	= false;

			_composeInfoHolder.composeStatValueLabelList[0].enabled	= false;
			_composeInfoHolder.composeStatValueLabelList[1].enabled	= false;
		}



#region MAIN Stat
		// A bonus row appears only when its stat is set and its value is positive; MainStat1 set
		// with a value of 0 stays hidden.
		if(dtPrevGearCompose != null && dtPrevGearCompose.MainStat1 != eStat.NONE && 0 < dtPrevGearCompose.MainStatValue1 )
		{
			_composeInfoHolder.composeStatNameLabelList[0].enabled	= true;
			_composeInfoHolder.composeStatValueLabelList[0].enabled	= true;
			
			_composeInfoHolder.composeStatNameLabelList[0].color		= _BonusColor;
			_composeInfoHolder.composeStatValueLabelList[0].color		= _BonusColor;
			
			_composeInfoHolder.composeStatNameLabelList[0].text		= ContentsHelper.GetStatName(dtPrevGearCompose.MainStat1);
			_composeInfoHolder.composeStatValueLabelList[0].text		= string.Format("+{0}",dtPrevGearCompose.MainStatValue1);
		}
		else
		{
			_composeInfoHolder.composeStatNameLabelList[0].enabled	= false;
			_composeInfoHolder.composeStatValueLabelList[0].enabled	= false;
		}

		if(dtPrevGearCompose != null && dtPrevGearCompose.MainStat2 != eStat.NONE && 0 < dtPrevGearCompose.MainStatValue2 )
		{
			_composeInfoHolder.composeStatNameLabelList[1].enabled	= true;
			_composeInfoHolder.composeStatValueLabelList[1].enabled	= true;
			
			_composeInfoHolder.composeStatNameLabelList[1].color		= _BonusColor;
			_composeInfoHolder.composeStatValueLabelList[1].color		= _BonusColor;
			
			
			_composeInfoHolder.composeStatNameLabelList[1].text		= ContentsHelper.GetStatName(dtPrevGearCompose.MainStat2);
			_composeInfoHolder.composeStatValueLabelList[1].text		= string.Format("+{0}",dtPrevGearCompose.MainStatValue2);
		}
		else
		{
			_composeInfoHolder.composeStatNameLabelList[1].enabled	= false;
			_composeInfoHolder.composeStatValueLabelList[1].enabled	= false;
		}
#endregion
		// Only a positive increase is shown, wrapped in parentheses, so a bonus of 15 reads
		// "(+15)".
		if(bonusStatInfo.BonusMainStatValue <= 0)
		{
			_composeInfoHolder.mainStatBonusLabel.enabled = false;
		}
		else
		{
			_composeInfoHolder.mainStatBonusLabel.enabled = true;
			_composeInfoHolder.mainStatBonusLabel.text 	 = string.Format("(+{0})",bonusStatInfo.BonusMainStatValue);
		}
	}

	public void OnClickCancel()
	{
		StartCoroutine(playCancelCompose());
	}

	/// <summary>
	/// The cancel request goes out at once. The owner reset and Hide wait for the clip's length,
	/// and Hide comes last because deactivating this GameObject stops the coroutine running on it.
	/// </summary>
	IEnumerator playCancelCompose()
	{
		SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_GearCancel");

		_composeGear.RequestComposeCancel();


		_anim.Play("ComposeCompletePopUp_cancel");
		yield return new WaitForSeconds(_anim["ComposeCompletePopUp_cancel"].length);

		_OwnerPopup.CancelCompose();
		Hide();
	}
	
	/// <summary>
	/// Unlike cancel, there is no wait: the popup hides at once, and the owner is told with
	/// isPromotion true, which starts its close animation and the promotion effect.
	/// </summary>
	public void OnClickOk()
	{
		SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_GearOk");

		_composeGear.RequestComposeConfirm();

		Hide();

		// The gear type is read from the gear's data after the confirm request has been sent.
		_OwnerPopup.OnHideComposeConfirmPopUp(true, _composeGear.GetDTGear().GearType);
	}
}
