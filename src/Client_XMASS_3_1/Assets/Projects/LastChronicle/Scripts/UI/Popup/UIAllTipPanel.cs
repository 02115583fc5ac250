/*
 * Shows a fixed list of 30 tips: Awake caches the labels named Tiptext1 to Tiptext30 under
 * _TipNode, and each Open refills them from tip rows 1 to 30. The node must contain all those
 * children.
 */
using UnityEngine;

public class UIAllTipPanel : UIBasePanel
{
	public const int	MAX_TIP_COUNT = 30;
	
	public GameObject	_TipNode;


	UILabel[]			_tipLabelList;

	private void Awake()
	{
		_tipLabelList = new UILabel[MAX_TIP_COUNT];
		for (int i = 0; i < MAX_TIP_COUNT; ++i)
		{
			_tipLabelList[i] = _TipNode.transform.FindChild (string.Format("Tiptext{0}", i + 1)).GetComponent<UILabel>();
		}
	}

	public override void Open()
	{
		// UI Update
		for (int i = 0; i < MAX_TIP_COUNT; ++i)
		{
			// Label i shows tip row i + 1, matching the 1-based child names.
			_tipLabelList[i].text = DataManager.GetDTTip(i + 1).Text;
		}
	}
	
	public override void Close()
	{
		
	}
	
	
	//===========================================================================================
	// Event
	//===========================================================================================	
	public void OnClickClose()
	{
		UIManager.Inst.ClosePopUpPanel(this);
	}
}
