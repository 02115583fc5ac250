/*
 * Lists compose materials for one chosen gear. Awake binds twelve fixed slots named MonPiece1 to
 * MonPiece12, and Show stores the gear and fills the slots from the item table. OnClickSelect
 * passes the clicked slot's item id back to the owning compose popup. An item qualifies when it is
 * a piece, shares the gear's attribute and has a positive compose data id.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIGearComposeMaterialSelectPopUp : UIBase 
{
	public UIGearComposePopUp	_Owner;

	public struct ComposeMaterialHolder
	{
		public GameObject 		holder;
		
		public UISprite 		itemIcon;
		public UILabel  		itemCountLabel;
		
		public UILabel[]		statNameLabelList;
		public UILabel[]		statValueLabelList;		

		/// <summary>
		/// Item id last written into this slot. It is 0 until the slot is first filled, and a slot
		/// hidden later keeps its old id.
		/// </summary>
		public int				itemID;
	}
	private ComposeMaterialHolder[] _composeMaterialHolderList;

	private Gear _selectedGear;

	/// <summary>
	/// Slot count bound in Awake; the prefab needs this many MonPiece children, and qualifying
	/// items beyond the twelfth are not shown.
	/// </summary>
	public const int MAX_COMPOSE_ITEM_COUNT = 12;

	void Awake()
	{
		_composeMaterialHolderList = new ComposeMaterialHolder[MAX_COMPOSE_ITEM_COUNT];
	
		for(int i = 0; i < MAX_COMPOSE_ITEM_COUNT; ++i)
		{
			// Child names are 1-based: slot 0 binds MonPiece1 and slot 11 binds MonPiece12.
			_composeMaterialHolderList[i].holder		= transform.FindChild(string.Format("MonPiece{0}",i+1)).gameObject;
			Transform holderNode 						= _composeMaterialHolderList[i].holder.transform;

			_composeMaterialHolderList[i].itemIcon 		= holderNode.FindChild("MonPiece").GetComponent<UISprite>();

			_composeMaterialHolderList[i].itemCountLabel 	= holderNode.FindChild("PieceCount").GetComponent<UILabel>();


			Transform statNode = holderNode.FindChild("Stat").transform;
			
			_composeMaterialHolderList[i].statNameLabelList	= new UILabel[2];
			_composeMaterialHolderList[i].statNameLabelList[0]= statNode.FindChild("MainStatName1").GetComponent<UILabel>();
			_composeMaterialHolderList[i].statNameLabelList[1]= statNode.FindChild("MainStatName2").GetComponent<UILabel>();

			_composeMaterialHolderList[i].statValueLabelList	= new UILabel[2];
			_composeMaterialHolderList[i].statValueLabelList[0]= statNode.FindChild("MainStatValue1").GetComponent<UILabel>();
			_composeMaterialHolderList[i].statValueLabelList[1]= statNode.FindChild("MainStatValue2").GetComponent<UILabel>();

			_composeMaterialHolderList[i].itemID = 0;
		}
	}
	
	public void Show(Gear gear)
	{
		gameObject.SetActive(true);
		
		_selectedGear = gear;
		
		updateComposeMaterialList();
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
	
	void updateComposeMaterialList()
	{
		User user = World.Inst.GetUser();

		var itemTable = DataManager.GetDTItemList();

		
		//여러 개 이니까 리스트로 뽑아 낸다. 
		List<DTItem> itemList = new List<DTItem>();

		itemList.Clear();
		// No sorting is applied, so the table's enumeration order decides which slot each
		// qualifying item lands in.
		foreach(KeyValuePair<int, DTItem> pair in itemTable)
		{
			// 기어 속성과 일치해야하며,
			if(pair.Value.ItemType == eItemType.Piece 
			   && pair.Value.Attribute == _selectedGear.GetDTGear().Attribute
			   && 0 < pair.Value.GearCompose
			   )
			{
				itemList.Add(pair.Value);
			}
		}

		//공간 만큼만 돌고.. 
		for(int i = 0; i < _composeMaterialHolderList.Length; ++i)
		{
			//공간에 비해 아이템이 더 작을 수 있기에 숨김
			if(itemList.Count <= i)
			{
				_composeMaterialHolderList[i].holder.SetActive(false);
			}
			else
			{
				var pair = itemList[i];

				// Slot i always shows the i-th qualifying item, even when an earlier one was
				// hidden. With three matches where the second has no compose data, slot 1 is
				// hidden and slot 2 shows the third item.
				DTGearCompose dtGearCompose = DataManager.GetDTGearCompose(pair.GearCompose);

				if(dtGearCompose == null)
				{
					_composeMaterialHolderList[i].holder.SetActive(false);
				}
				else
				{
					_composeMaterialHolderList[i].holder.SetActive(true);
					
					_composeMaterialHolderList[i].itemID	= pair.ID;
					
					int itemCount = user.GetItemCount(pair.ID);
					
					_composeMaterialHolderList[i].itemIcon.spriteName 		= pair.Icon;
					
					// Unowned items stay listed but are greyed and show a count of 0;
					// OnClickSelect refuses them.
					if( itemCount <= 0 )
					{
						_composeMaterialHolderList[i].itemIcon.color	= Color.gray;
					}
					else
					{
						_composeMaterialHolderList[i].itemIcon.color	= Color.white;
					}

					_composeMaterialHolderList[i].itemCountLabel.text   		= itemCount.ToString();

					// A stat row is filled only for a set stat with a positive value; otherwise
					// its text is cleared so the previous item's stat does not linger.
					if(dtGearCompose.MainStat1 != eStat.NONE && 0 < dtGearCompose.MainStatValue1)
					{
						_composeMaterialHolderList[i].statNameLabelList[0].text		= ContentsHelper.GetStatName(dtGearCompose.MainStat1);
						_composeMaterialHolderList[i].statValueLabelList[0].text		= string.Format("+{0}",dtGearCompose.MainStatValue1);
					}
					else
					{
						_composeMaterialHolderList[i].statNameLabelList[0].text		= string.Empty;
						_composeMaterialHolderList[i].statValueLabelList[0].text		= string.Empty;
					}

					if(dtGearCompose.MainStat2 != eStat.NONE && 0 < dtGearCompose.MainStatValue2)
					{
						_composeMaterialHolderList[i].statNameLabelList[1].text		= ContentsHelper.GetStatName(dtGearCompose.MainStat2);
						_composeMaterialHolderList[i].statValueLabelList[1].text		= string.Format("+{0}",dtGearCompose.MainStatValue2);
					}
					else
					{
						_composeMaterialHolderList[i].statNameLabelList[1].text		= string.Empty;
						_composeMaterialHolderList[i].statValueLabelList[1].text		= string.Empty;
					}


				}
			}
		}




	}

	public void OnClickCancel()
	{
		Hide();
	}
	
	/// <summary>
	/// Finds the slot whose holder is the clicked object. If nothing matches, or the item is not
	/// owned, the popup stays open; otherwise the owner receives the id and this popup hides.
	/// </summary>
	public void OnClickSelect(UIAction uiAction)
	{
		if(null == uiAction) return;

		User user = World.Inst.GetUser();

		for(int i = 0; i < _composeMaterialHolderList.Length; ++i)
		{			
			if(_composeMaterialHolderList[i].holder.gameObject == uiAction.gameObject)
			{
				//소유갯수가 0개인 아이템은 선택 불가능
				if(user.GetItemCount(_composeMaterialHolderList[i].itemID) <= 0)
				{
					return;
				}

				_Owner.SelectComposeMaterial(_composeMaterialHolderList[i].itemID);
				Hide();
				break;
			}
		}
	}
}
