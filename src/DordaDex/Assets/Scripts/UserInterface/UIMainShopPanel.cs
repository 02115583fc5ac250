/*
 * Runs the shop screen, which has four tabs, only one visible at a time, plus three purchase
 * confirmation dialogs. Open resets the screen to the Gatcha tab, hides every dialog and the
 * purchase-finished banner, and subscribes to UI events; Close unsubscribes. A successful purchase
 * event picks one follow-up display, and the escape key cancels the first visible confirmation
 * dialog.
 */
using UnityEngine;


public class UIMainShopPanel : UIBasePanel
{
	public enum TabType
	{
		Gatcha,
		Package,
		Expend,
		Charge,
	}

	public UIShopGatchaTab _GatchaTab;
	public UIShopPackageTab _PackageTab;
	public UIShopExpendTab _ExpendTab;
	public UIShopChargeTab _ChargeTab;

	public UIShopBuyConfirm _UIShopBuyConfirm;
	public UIGatchaBuyConfirm _UIGatchaBuyConfirm;
	public UIExpendBuyConfirm _UIExpendBuyConfirm;


	public GameObject _GatchaOnIcon;
	public GameObject _PackageOnIcon;
	public GameObject _ExpendOnIcon;
	public GameObject _ChargeOnIcon;

	public GameObject _BuyFinishNode;

	TabType _tabType;

	void Awake()
	{
	}

	public override void Open()
	{
		SSingleton<EventManager>.Inst.AddUIEventHandler(ProcessUIEventHandler);
		_tabType = TabType.Gatcha;

		_UIShopBuyConfirm.Hide();
		_UIGatchaBuyConfirm.Hide();
		_UIExpendBuyConfirm.Hide();

		updateTab();
		_BuyFinishNode.SetActive(false);
	}

	public override void Close()
	{
		SSingleton<EventManager>.Inst.RemoveUIEventHandler(ProcessUIEventHandler);
	}

	/// <summary>
	/// Hides every tab and icon and then shows the pair for _tabType, so exactly one tab is visible
	/// after each call.
	/// </summary>
	void updateTab()
	{
		_GatchaOnIcon.SetActive(false);
		_PackageOnIcon.SetActive(false);
		_ExpendOnIcon.SetActive(false);
		_ChargeOnIcon.SetActive(false);

		_GatchaTab.Hide();
		_PackageTab.Hide();
		_ExpendTab.Hide();
		_ChargeTab.Hide();

		switch (_tabType)
		{
			case TabType.Gatcha:
				_GatchaOnIcon.SetActive(true);
				_GatchaTab.Show();
				break;
			case TabType.Package:
				_PackageOnIcon.SetActive(true);
				_PackageTab.Show();
				break;
			case TabType.Expend:
				_ExpendOnIcon.SetActive(true);
				_ExpendTab.Show();
				break;
			case TabType.Charge:
				_ChargeOnIcon.SetActive(true);
				_ChargeTab.Show();
				break;
		}
	}

	/// <summary>
	/// The same-tab check avoids hiding and reshowing a tab that is already open.
	/// </summary>
	public void OnClickGatchaTab()
	{
		if (_tabType == TabType.Gatcha)
			return;

		_tabType = TabType.Gatcha;
		updateTab();
	}

	public void OnClickPackageTab()
	{
		if (_tabType == TabType.Package)
			return;

		_tabType = TabType.Package;
		updateTab();
	}

	public void OnClickExpendTab()
	{
		if (_tabType == TabType.Expend)
			return;

		_tabType = TabType.Expend;
		updateTab();
	}

	public void OnClickChargeTab()
	{
		if (_tabType == TabType.Charge)
			return;

		_tabType = TabType.Charge;
		updateTab();
	}


	/// <summary>
	/// Turning the node off and then on makes Unity fire OnDisable and OnEnable again, even when
	/// the banner is already visible from an earlier purchase.
	/// </summary>
	public void ShowBuyFinishLabel()
	{
		_BuyFinishNode.SetActive(false);
		_BuyFinishNode.SetActive(true);
	}

	/// <summary>
	/// On a successful purchase, the main bar is refreshed first and then a single result is shown.
	/// A dequeued unit id above 0 takes priority, then any package cards, and otherwise the finish
	/// banner. Only one unit is dequeued per event. The card list is cleared after the card panel
	/// is opened, and a failed purchase does nothing here.
	/// </summary>
	public void ProcessUIEventHandler(UIEvent uiEvent)
	{
		switch (uiEvent.cmd)
		{
			case UIEventCmd.BuyGoods:
				SBehaviourSingleton<GameSceneManager>.Inst._UIMainPanel.UpdateUserInfo();

				int unitDataId = World.Inst.GetUser().DequeueAcquireNewUnit();
				int acquirePackgeCardCount = World.Inst.GetUser().GetAcquirePakageCardList().Count;

				if (0 < unitDataId)
				{
					SBehaviourSingleton<UIManager>.Inst.OpenEventPanel<UIGetUnitPanel>(unitDataId);
				}
				else if (0 < acquirePackgeCardCount)
				{
					SBehaviourSingleton<UIManager>.Inst.OpenRootEventPanel<UIGetCardPanel>();
				}
				else
				{
					ShowBuyFinishLabel();
				}
				
				_PackageTab.UpdateGoodsList();
				World.Inst.GetUser().ClearAcquirePakageCardList();
				break;
			case UIEventCmd.BuyGoodsFail:
				break;
		}
	}	

    /// <summary>
    /// The dialogs are checked in a fixed order and only the first visible one is cancelled;
    /// returning true tells the caller the escape key was handled.
    /// </summary>
    public override bool ProcessEscapeEvent()
    {
		if (_UIShopBuyConfirm.gameObject.activeSelf)
		{
			_UIShopBuyConfirm.OnClickCancel();
			return true;
		}

		if (_UIGatchaBuyConfirm.gameObject.activeSelf)
		{
			_UIGatchaBuyConfirm.OnClickCancel();
			return true;
		}

		if (_UIExpendBuyConfirm.gameObject.activeSelf)
		{
			_UIExpendBuyConfirm.OnClickCancel();
			return true;
		}
        return false;
    }
}
