/*
 * Main compose screen for one gear. Show resets the chosen material and fills the gear card,
 * stats, material slot and gold cost. The select popup supplies the material through
 * SelectComposeMaterial. OnClickCompose checks the request, records the gear's id, rank and
 * enchant count, sends the compose request and, on success, opens the complete popup with those
 * values. The complete popup later calls CancelCompose or OnHideComposeConfirmPopUp, and the
 * latter starts the close coroutine and refreshes the owning panel.
 */
using UnityEngine;
using System.Collections;

public class UIGearComposePopUp : UIBase 
{	
	public UIMainGearPanel		_OwnerPanel;
	public Animation			_PopUpAnim;

	/// <summary>
	/// Gear card icon, rank and enchant label, plus four stat rows: one main stat and three sub
	/// stats.
	/// </summary>
	public struct GearHolder
	{
		public GameObject	gearIconHolder;
		public UISprite 	gearIcon;
		public UISprite 	rankIcon;
		public UILabel 		enchantCountLabel;
		
		public GameObject	statHolder;
		public UILabel[]	statNameLabelList;
		public UILabel[]	statValueLabelList;
	};
	
	/// <summary>
	/// Material slot: its icon and two rows for the stats its compose data grants.
	/// </summary>
	public struct ComposeItemHolder
	{
		public UISprite 	itemIcon;
		
		public UILabel[]	statNameLabelList;
		public UILabel[]	statValueLabelList;
	};

	public Transform	_GearHolderNode;
	public Transform	_ComposeItemHolderNode;

	public UIGearComposeMaterialSelectPopUp	_UIGearComposeMaterialSelectPopUp;

	public UIGearComposeCompletePopUp			_CompletePopUp;


	public UISprite 	_ComposeBtnIcon;
	public UILabel		_ComposeCostLabel;

	private Gear 					_selectedGear;

	private GearHolder			_selectedGearHolder;
	private ComposeItemHolder 	_selectedComposeItemHolder;

	/// <summary>
	/// A value of 0 or less means no material is chosen. It is set by SelectComposeMaterial and
	/// cleared by Show and CancelCompose.
	/// </summary>
	private int					_selectedGearComposeMaterialID;

	void Awake()
	{		
		bindGearHolder(_GearHolderNode, ref _selectedGearHolder);
		bindComposeItemHolder(_ComposeItemHolderNode, ref _selectedComposeItemHolder);
	}

	void bindGearHolder(Transform holderNode, ref GearHolder gearHolder)
	{
		gearHolder.gearIconHolder = holderNode.FindChild("GearCard").gameObject;
		Transform iconHolderNode 	= gearHolder.gearIconHolder.transform;

		gearHolder.gearIcon 		= iconHolderNode.FindChild("GearCard").gameObject.GetComponent<UISprite>();
		gearHolder.rankIcon 		= iconHolderNode.FindChild("GradeIcon").gameObject.GetComponent<UISprite>();
		gearHolder.enchantCountLabel	= iconHolderNode.FindChild("upgradecount").gameObject.GetComponent<UILabel>();

		gearHolder.statHolder = holderNode.FindChild("Stat").gameObject;
		Transform statNode = gearHolder.statHolder.transform;

		gearHolder.statNameLabelList		= new UILabel[4];
		gearHolder.statNameLabelList[0]	= statNode.FindChild("MainStatName").GetComponent<UILabel>();
		gearHolder.statNameLabelList[1]	= statNode.FindChild("SubStatName1").GetComponent<UILabel>();
		gearHolder.statNameLabelList[2]	= statNode.FindChild("SubStatName2").GetComponent<UILabel>();
		gearHolder.statNameLabelList[3]	= statNode.FindChild("SubStatName3").GetComponent<UILabel>();

		gearHolder.statValueLabelList		= new UILabel[4];
		gearHolder.statValueLabelList[0]	= statNode.FindChild("MainStatValue").GetComponent<UILabel>();
		gearHolder.statValueLabelList[1]	= statNode.FindChild("SubStatValue1").GetComponent<UILabel>();
		gearHolder.statValueLabelList[2]	= statNode.FindChild("SubStatValue2").GetComponent<UILabel>();
		gearHolder.statValueLabelList[3]	= statNode.FindChild("SubStatValue3").GetComponent<UILabel>();
		

	}

	/// <summary>
	/// The icon sits under a nested MonPiece/MonPiece path, unlike the gear card lookups above.
	/// </summary>
	void bindComposeItemHolder(Transform holderNode, ref ComposeItemHolder itemHolder)
	{
		//아이콘
		itemHolder.itemIcon = holderNode.FindChild("MonPiece").FindChild("MonPiece").GetComponent<UISprite>();

		//기어 컴포즈 옵션 
		Transform statNode = holderNode.FindChild("Stat").transform;
		
		itemHolder.statNameLabelList		= new UILabel[2];
		itemHolder.statNameLabelList[0]		= statNode.FindChild("MainStatName1").GetComponent<UILabel>();
		itemHolder.statNameLabelList[1]		= statNode.FindChild("MainStatName2").GetComponent<UILabel>();
		
		itemHolder.statValueLabelList		= new UILabel[2];
		itemHolder.statValueLabelList[0]	= statNode.FindChild("MainStatValue1").GetComponent<UILabel>();
		itemHolder.statValueLabelList[1]	= statNode.FindChild("MainStatValue2").GetComponent<UILabel>();
	}

	/// <summary>
	/// Hides any complete popup left open and clears the material before refreshing, so a selection
	/// from an earlier opening does not carry over.
	/// </summary>
	public void Show(Gear selectedGear)
	{
		gameObject.SetActive(true);
		_CompletePopUp.Hide();

		_PopUpAnim.Play("gear_compose_open");
		SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_Panel");

		_selectedGear 		 = selectedGear;

		_selectedGearComposeMaterialID	= 0;

		updateGearHolder();

		updateComposeHolder();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void UpdateContents()
	{
		updateGearHolder();
		updateComposeHolder();
	}

	/// <summary>
	/// Called by the complete popup after a cancel; clearing the id makes the player pick a
	/// material again.
	/// </summary>
	public void CancelCompose()
	{
		_selectedGearComposeMaterialID = 0;
		UpdateContents();
	}

	/// <summary>
	/// StartCoroutine by name needs ClosePopUp to stay an IEnumerator method on this component. The
	/// owner panel refresh runs right away, not after the close animation.
	/// </summary>
	public void OnHideComposeConfirmPopUp(bool isPromotion, eGearType gearType)
	{
		StartCoroutine("ClosePopUp");

		_OwnerPanel.UpdateContents();
		
		if(isPromotion)
		{
			_OwnerPanel.PlayPromotionGearEffect(gearType);
		}
	}

	/// <summary>
	/// With no animation assigned, the popup hides on the same frame; otherwise it waits for the
	/// close clip's length.
	/// </summary>
	public IEnumerator ClosePopUp()
	{
		if(_PopUpAnim != null)
		{
			_PopUpAnim.Play("gear_compose_close");
			yield return new WaitForSeconds(_PopUpAnim["gear_compose_close"].length);
		}
		
		Hide();
	}

	/// <summary>
	/// Rows whose stat type is NONE are disabled. Index 0 is shown as a truncated integer and
	/// indexes 1 to 3 as percentages with one decimal, so 0.05 reads "+5.0%".
	/// </summary>
	void updateGearHolder()
	{
		if(_selectedGear == null)
			return;

		_selectedGearHolder.gearIconHolder.SetActive(true);

		DTGear dtGear		= _selectedGear.GetDTGear();

		_selectedGearHolder.gearIcon.spriteName = dtGear.Icon;
		_selectedGearHolder.rankIcon.spriteName	= ContentsHelper.GetGearRankIcon(dtGear.Rank);
		_selectedGearHolder.enchantCountLabel.text	= string.Format("+{0}", _selectedGear.GetEnchantCount());
		
		_selectedGearHolder.statHolder.SetActive(true);
		
		for(int i = 0; i < _selectedGearHolder.statNameLabelList.Length; i++)
		{
			eStat eAddStatType = _selectedGear.GetAddStatType(i);
			
			if(eAddStatType == eStat.NONE)
			{
				_selectedGearHolder.statNameLabelList[i].enabled = false;
				_selectedGearHolder.statValueLabelList[i].enabled = false;
			}
			else
			{
				_selectedGearHolder.statNameLabelList[i].enabled = true;
				_selectedGearHolder.statValueLabelList[i].enabled = true;
				
				_selectedGearHolder.statNameLabelList[i].text	= ContentsHelper.GetStatName(eAddStatType);
				
				if(i == 0)//MAIN만 INT
				{
					_selectedGearHolder.statValueLabelList[i].text	= string.Format("+{0}",(int)_selectedGear.GetAddStatValue(i));
				}
				else
				{
					_selectedGearHolder.statValueLabelList[i].text	= string.Format("+{0:F1}%",_selectedGear.GetAddStatValue(i)*100);
				}
			}
		}
	}

	void updateComposeHolder()
	{
		DTGear dtGear		= _selectedGear.GetDTGear();
		User user = World.Inst.GetUser();

		// For gear that cannot be composed, the material slot and cost are left exactly as they
		// were.
		if(!_selectedGear.CanCompose())
			return;




		// With no material, the icon is hidden, the stat texts are cleared, the button is greyed
		// and the cost reads "0".
		if(_selectedGearComposeMaterialID <= 0)
		{
			_selectedComposeItemHolder.itemIcon.enabled	= false;
				
			_selectedComposeItemHolder.statNameLabelList[0].text	= string.Empty;
			_selectedComposeItemHolder.statNameLabelList[1].text	= string.Empty;
			
			_selectedComposeItemHolder.statValueLabelList[0].text	= string.Empty;
			_selectedComposeItemHolder.statValueLabelList[1].text	= string.Empty;


			_ComposeBtnIcon.color = Color.gray;
			_ComposeCostLabel.text = "0";

			return;
		}



		DTItem dtItem 			= DataManager.GetDTItem(_selectedGearComposeMaterialID);
		DTGearCompose dtGearCompose	= DataManager.GetDTGearCompose(dtItem.GearCompose);

		_selectedComposeItemHolder.itemIcon.enabled	= true;
		_selectedComposeItemHolder.itemIcon.spriteName = dtItem.Icon;


		if(dtGearCompose.MainStat1 != eStat.NONE && 0 < dtGearCompose.MainStatValue1 )
		{
			_selectedComposeItemHolder.statNameLabelList[0].text	= ContentsHelper.GetStatName(dtGearCompose.MainStat1);
			_selectedComposeItemHolder.statValueLabelList[0].text	= string.Format("+{0}",dtGearCompose.MainStatValue1);
		}
		else
		{
			_selectedComposeItemHolder.statNameLabelList[0].text	= string.Empty;
			_selectedComposeItemHolder.statValueLabelList[0].text	= string.Empty;
		}

		if(dtGearCompose.MainStat2 != eStat.NONE && 0 < dtGearCompose.MainStatValue2 )
		{
			_selectedComposeItemHolder.statNameLabelList[1].text	= ContentsHelper.GetStatName(dtGearCompose.MainStat2);
			_selectedComposeItemHolder.statValueLabelList[1].text	= string.Format("+{0}",dtGearCompose.MainStatValue2);
		}
		else
		{
			_selectedComposeItemHolder.statNameLabelList[1].text	= string.Empty;
			_selectedComposeItemHolder.statValueLabelList[1].text	= string.Empty;
		}
	
		// Holding 900 gold against a NeedGold of 1000 turns the cost red and the button grey. This
		// is only visual, because OnClickCompose checks again.
		if(user.Gold < dtGearCompose.NeedGold)
		{
			_ComposeCostLabel.color = Color.red;
			_ComposeBtnIcon.color = Color.gray;
		}
		else
		{
			_ComposeCostLabel.color = Color.white;
			_ComposeBtnIcon.color = Color.white;
		}

		_ComposeCostLabel.text = string.Format("{0}", dtGearCompose.NeedGold);
	}

	public void SelectComposeMaterial(int itemID)
	{
		_selectedGearComposeMaterialID = itemID; 

		updateComposeHolder();
	}

	public void OnClickHide()
	{
		StartCoroutine("ClosePopUp");
		_OwnerPanel.UpdateContents();
	}

	public void OnClickSelectComposeItem()
	{		
		_UIGearComposeMaterialSelectPopUp.Show(_selectedGear);
	}

	//compose : gear + 강화 원료
	public void OnClickCompose()
	{
		User user = World.Inst.GetUser();

		if(!_selectedGear.CanCompose())
			return;
			
		if(_selectedGearComposeMaterialID <= 0)
			return;

		// Only None lets the compose go ahead. NotEnoughGold opens a confirm dialog with the
		// "txt_lackfund" text key, and any other result returns silently.
		switch(_selectedGear.CheckRequestCompose(_selectedGearComposeMaterialID))
		{
		case Gear.eCheckGearCompose.NotEnoughGold:
			SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.Confirm, "txt_lackfund", null);
			return;
		case Gear.eCheckGearCompose.None:
			break;
		default:
			return;
		}

		// Recorded before RequestCompose so the complete popup can show the gear as it was before
		// the compose.
		int ownerGearId = _selectedGear.GetDataID();
		eGearRank ownerGearRank =  _selectedGear.GetDTGear().Rank;
		int ownerEnchantCount = _selectedGear.GetEnchantCount();

		// If the request returns false, no sound plays and no popup or refresh happens.
		if(_selectedGear.RequestCompose(_selectedGearComposeMaterialID))
		{
			SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_GearOk");
			_CompletePopUp.Show(_selectedGear, _selectedGearComposeMaterialID, ownerGearId, ownerGearRank, ownerEnchantCount);

			// Refreshes this screen, the owning panel and the main panel's user info, since the
			// compose changes the gear and may change gold.
			UpdateContents();
			_OwnerPanel.UpdateContents();

			SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();
		}
	}
}
