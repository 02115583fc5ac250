/*
 * Confirms a gatcha pull. Show fills the cost and description from the gatcha table and keeps the
 * caller's callback. Buy runs that callback and hides, and Cancel only hides.
 */
using System;
using UnityEngine;

public class UIGatchaBuyConfirm : UIBase
{
	public UILabel		_GoodsDescLabel;
	public UISprite		_CostTypeIcon;
	public UILabel		_CostValueLabel;

	Action				_onBuyAction;

	public void Show(eGatchaType gatchaType, Action buyAction)
	{
		gameObject.SetActive(true);

		DTGatcha gatcha												= DataManager.GetDTGatcha(gatchaType);

		_CostValueLabel.text										= gatcha.GatchaCostValue.ToString();
		// Any other gatcha type leaves the sprite set by an earlier Show.
		switch(gatchaType)
		{
		case eGatchaType.Gatcha_Lua:
		case eGatchaType.Gatcha_Lua10:
			_CostTypeIcon.spriteName								= "icn_lua";
			break;
		case eGatchaType.Gatcha_Gold:
		case eGatchaType.Gatcha_Gold10:
			_CostTypeIcon.spriteName								= "icn_gold";
			break;
		}
		_GoodsDescLabel.text										= gatcha.Desc;

		_onBuyAction												= buyAction;
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnClickBuy()
	{
		// The callback is optional, and the dialog hides whether or not one was given.
		if(null != _onBuyAction)
			_onBuyAction();

		Hide();
	}

	public void OnClickCancel()
	{
		Hide();
	}
}
