/*
 * Shows a single shared tooltip for a piece of gear, taken from the object pool on the first Show
 * and returned to the pool on Hide. Awake finds the child widgets by name and stores them in two
 * holder structs. Show places the tooltip beside the owner widget and keeps it on screen. It then
 * fills the gear block (icon, rank, enchant count, up to four stats) and the compose item block
 * from the stored gear. Hide returns the object and clears the static instance, so the next Show
 * pops a fresh one.
 */
using UnityEngine;

public class UIGearTooltip : MonoBehaviour {
	public UISprite		_Bg;
	
	public Transform		_ComposeItemHolderNode;
	
	// internal
	private PoolObject		_poolObject;
	
	/// <summary>
	/// Cached widget references for the gear section, filled once in Awake so that updates never
	/// search the hierarchy again.
	/// </summary>
	private GearHolder		_gearHolder;
	
	/// <summary>
	/// Cached widget references for the compose item section, found under _ComposeItemHolderNode
	/// rather than under this transform.
	/// </summary>
	private ComposeItemHolder	_composeItemHolder;
	
	/// <summary>
	/// The gear being shown, set by Show; while it is null both update methods return without
	/// touching the widgets.
	/// </summary>
	private Gear				_gear;
	
	//------------------------------------------------------------------------//
	public struct ComposeItemHolder
	{
		public UISprite	itemIcon;
		/// <summary>
		/// Two slots, one per compose stat (MainStat1 and MainStat2).
		/// </summary>
		public UILabel[]	statNameLabelList;
		public UILabel[]	statValueLabelList;
	}
	
	public struct GearHolder
	{
		public GameObject	gearIconHolder;
		public UISprite		gearIcon;
		public UISprite		rankIcon;
		public UILabel		enchantCountLabel;
		
		public GameObject	statHolder;
		/// <summary>
		/// Four slots: index 0 is the main stat and 1 to 3 are sub stats, matching the stat index
		/// passed to Gear.GetAddStatType.
		/// </summary>
		public UILabel[]	statNameLabelList;
		public UILabel[]	statValueLabelList;
	}
	
	//------------------------------------------------------------------------//
	private static UIGearTooltip	_instance = null;
	private void Awake()
	{
		_poolObject = GetComponent<PoolObject>();
		
		// The struct is passed by ref so the bindings land in the field itself and not in a copy.
		bindGearHolder( transform, ref _gearHolder );
		
		bindComposeItemHolder(_ComposeItemHolderNode, ref _composeItemHolder);
		
		_gear = null;
	}
	
	private void bindGearHolder( Transform holderNode, ref GearHolder gearHolder )
	{
		gearHolder.gearIconHolder = holderNode.FindChild( "GearInfo" ).gameObject;
		Transform gearInfoNode = gearHolder.gearIconHolder.transform;
		gearHolder.gearIcon = gearInfoNode.FindChild( "GearCard" ).gameObject.GetComponent<UISprite>();
		gearHolder.rankIcon = gearInfoNode.FindChild( "GradeIcon" ).gameObject.GetComponent<UISprite>();
		gearHolder.enchantCountLabel = gearInfoNode.FindChild( "upgradecount" ).gameObject.GetComponent<UILabel>();
		
		
		gearHolder.statHolder = holderNode.FindChild( "Stat" ).gameObject;
		Transform statNode = gearHolder.statHolder.transform;
		
		// The array order must match the gear stat indices, because updateGearHolder formats index
		// 0 differently from the others.
		gearHolder.statNameLabelList = new UILabel[4];
		gearHolder.statNameLabelList[0] = statNode.FindChild( "MainStatName" ).GetComponent<UILabel>();
		gearHolder.statNameLabelList[1] = statNode.FindChild( "SubStatName1" ).GetComponent<UILabel>();
		gearHolder.statNameLabelList[2] = statNode.FindChild( "SubStatName2" ).GetComponent<UILabel>();
		gearHolder.statNameLabelList[3] = statNode.FindChild( "SubStatName3" ).GetComponent<UILabel>();
		
		gearHolder.statValueLabelList = new UILabel[4];
		gearHolder.statValueLabelList[0] = statNode.FindChild( "MainStatValue" ).GetComponent<UILabel>();
		gearHolder.statValueLabelList[1] = statNode.FindChild( "SubStatValue1" ).GetComponent<UILabel>();
		gearHolder.statValueLabelList[2] = statNode.FindChild( "SubStatValue2" ).GetComponent<UILabel>();
		gearHolder.statValueLabelList[3] = statNode.FindChild( "SubStatValue3" ).GetComponent<UILabel>();
	}
	
	private void bindComposeItemHolder( Transform holderNode, ref ComposeItemHolder itemHolder )
	{
		itemHolder.itemIcon = holderNode.FindChild( "MonPiece" ).GetComponent<UISprite>();
		
		itemHolder.statNameLabelList = new UILabel[2];
		itemHolder.statNameLabelList[0] = holderNode.FindChild( "MainStatName1" ).GetComponent<UILabel>();
		itemHolder.statNameLabelList[1] = holderNode.FindChild( "MainStatName2" ).GetComponent<UILabel>();
		
		itemHolder.statValueLabelList = new UILabel[2];
		itemHolder.statValueLabelList[0] = holderNode.FindChild( "MainStatValue1" ).GetComponent<UILabel>();
		itemHolder.statValueLabelList[1] = holderNode.FindChild( "MainStatValue2" ).GetComponent<UILabel>();
	}
	
	public static void Show( UIWidget ownerWidget, Gear gear )
	{
		if ( null == _instance )
		{
			// The tooltip is parented under the UI root, so localPosition below is measured in UI
			// root space.
			_instance = SBehaviourSingleton<PoolManager>.Inst.Pop( "prefabs/ui/UIGearTooltip", SBehaviourSingleton<UIManager>.Inst.UI_Root ).GetComponent<UIGearTooltip>();
			_instance._poolObject = _instance.GetComponent<PoolObject>();
		}
		
		_instance._gear = gear;
		
		// Snaps the tooltip onto the owner widget first, so that localPosition.x tells which half
		// of the screen the owner is in.
		_instance.transform.position = ownerWidget.transform.position;
		
		// An owner on the left half, or exactly at the centre, gets the tooltip on its right; an
		// owner on the right half gets it on its left.
		bool isRight = true;
		if ( 0.0f < _instance.transform.localPosition.x )
			isRight = false;
		
		Debug.LogFormat( "Test {0} {1} {2}", _instance.transform.localPosition.x, _instance._Bg.width, ownerWidget.width );
		
		Vector3 localPosition = _instance.transform.localPosition;
		if ( true == isRight )
		{
			// Shifts by half the background width plus half the owner width plus a 10 gap, so the
			// edges do not overlap. Example: owner at x -100, background 300, owner 80 gives -100
			// + 150 + 40 + 10 = 100.
			localPosition.x = _instance.transform.localPosition.x + _instance._Bg.width / 2.0f + ownerWidget.width / 2.0f + 10.0f;
		}
		else
		{
			localPosition.x = _instance.transform.localPosition.x - _instance._Bg.width / 2.0f - ownerWidget.width / 2.0f - 10.0f;
		}
		
		// These are the tooltip's horizontal extents including the 10 margin. With a screen width
		// of 720 (half 360) and the example above, minX -60 and maxX 260 both fit, so no clamp is
		// applied.
		float minX = localPosition.x - _instance._Bg.width / 2.0f - 10.0f;
		float maxX = localPosition.x + _instance._Bg.width / 2.0f + 10.0f;
		if ( minX < -GameScreen.WIDTH / 2.0f )
		{
			// Pins the left edge 10 units inside the left screen border. Only one side is clamped,
			// so a tooltip wider than the screen stays aligned to the left.
			localPosition.x = -GameScreen.WIDTH / 2.0f + _instance._Bg.width / 2.0f + 10.0f;
		}
		else if ( GameScreen.WIDTH / 2.0f < maxX )
		{
			localPosition.x = GameScreen.WIDTH / 2.0f - _instance._Bg.width / 2.0f - 10.0f;
		}
		
		_instance.transform.localPosition = localPosition;
		
		// The widgets are filled after positioning. Both update calls depend on _gear, which was
		// set above.
		_instance.updateGearHolder();
		
		_instance.updateGearComposeItemHolder();
	}
	
	public static void Show( Vector3 pos, Gear gear )
	{
	}
	
	private void updateGearHolder()
	{
		if ( null == _gear )
			return;
		
		_gearHolder.gearIconHolder.SetActive( true );
		
		DTGear dt = _gear.GetDTGear();
		_gearHolder.gearIcon.spriteName = dt.Icon;
		_gearHolder.rankIcon.spriteName = ContentsHelper.GetGearRankIcon( dt.Rank );
		_gearHolder.enchantCountLabel.text = string.Format( "+{0}", _gear.GetEnchantCount() );
		
		_gearHolder.statHolder.SetActive( true );
		
		// Each of the four slots is hidden when its stat type is NONE, so a gear with fewer stats
		// leaves no stale text behind.
		for ( int i=0; i<_gearHolder.statNameLabelList.Length; ++i )
		{
			eStat type = _gear.GetAddStatType(i);
			
			if ( eStat.NONE == type )
			{
				_gearHolder.statNameLabelList[i].enabled = false;
				_gearHolder.statValueLabelList[i].enabled = false;
				continue;
			}
			else
			{
				_gearHolder.statNameLabelList[i].enabled = true;
				_gearHolder.statValueLabelList[i].enabled = true;
			}
			
			_gearHolder.statNameLabelList[i].text = ContentsHelper.GetStatName( type );
			// The main stat is shown as a truncated integer: 12.7 becomes "+12". Sub stats are
			// fractions shown as percentages with one decimal: 0.125 becomes "+12.5%".
			if ( 0 == i )
				_gearHolder.statValueLabelList[i].text = string.Format( "+{0}", (int)_gear.GetAddStatValue(i) );
			else
				_gearHolder.statValueLabelList[i].text = string.Format( "+{0:F1}%", _gear.GetAddStatValue(i) * 100 );
		}
	}
	
	void updateGearComposeItemHolder()
	{
		if ( null == _gear )
			return;
		
		int composeItemID = _gear.GetEquipComposeItemID();
		// A non-positive ID means nothing is composed. The icon is hidden and both stat rows are
		// cleared.
		if ( composeItemID <= 0 )
		{
			_composeItemHolder.itemIcon.enabled = false;
			_composeItemHolder.statNameLabelList[0].text = string.Empty;
			_composeItemHolder.statValueLabelList[0].text = string.Empty;
			_composeItemHolder.statNameLabelList[1].text = string.Empty;
			_composeItemHolder.statValueLabelList[1].text = string.Empty;
			return;
		}
		
		DTItem dtItem = DataManager.GetDTItem( composeItemID );
		DTGearCompose dt = DataManager.GetDTGearCompose( dtItem.GearCompose );
		
		_composeItemHolder.itemIcon.enabled = true;
		_composeItemHolder.itemIcon.spriteName = dtItem.Icon;
		
		// A row is filled only when it has a real stat and a positive value. Otherwise it is
		// blanked, so text from a previous gear is not left behind.
		if (    eStat.NONE != dt.MainStat1
			&&	0 < dt.MainStatValue1 )
		{
			_composeItemHolder.statNameLabelList[0].text = ContentsHelper.GetStatName( dt.MainStat1 );
			_composeItemHolder.statValueLabelList[0].text = string.Format( "+{0}", dt.MainStatValue1 );
		}
		else
		{
			_composeItemHolder.statNameLabelList[0].text = string.Empty;
			_composeItemHolder.statValueLabelList[0].text = string.Empty;
		}
		
		if (    eStat.NONE != dt.MainStat2
			&&	0 < dt.MainStatValue2 )
		{
			_composeItemHolder.statNameLabelList[1].text = ContentsHelper.GetStatName( dt.MainStat2 );
			_composeItemHolder.statValueLabelList[1].text = string.Format( "+{0}", dt.MainStatValue2 );
		}
		else
		{
			_composeItemHolder.statNameLabelList[1].text = string.Empty;
			_composeItemHolder.statValueLabelList[1].text = string.Empty;
		}
	}
	
	public static void Hide()
	{
		if ( null != _instance )
			_instance._poolObject.Return();
		_instance = null;
	}
}
