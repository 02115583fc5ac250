/*
 * Android implementation of IGAWorksManager that forwards each call to the IGAWorks Android
 * plugin, IgaworksUnityPluginAOS. _Awake initializes the plugin and starts the application, and
 * _Start opens a session. Init runs its body once, guarded by _isInit: it sets the device's unique
 * identifier as the user id and prepares LiveOps popups. The base class's pause handling ends and
 * restarts sessions.
 */
using UnityEngine;
using IgaworksUnityAOS;

public class IGAWorksAndroid : IGAWorksManager
{
	private bool _isInit = false;

	public IGAWorksAndroid() : base()
	{
	}
	public override void _Awake()
	{
		IgaworksUnityPluginAOS.InitPlugin();
		IgaworksUnityPluginAOS.Common.startApplication();
	}
	public override void _Start()
	{
		StartSession();
	}
	public override void Init()
	{
		if (_isInit)
			return;
		string deviceID = SystemInfo.deviceUniqueIdentifier;
		IgaworksUnityPluginAOS.Common.setUserId(deviceID);
		
		IgaworksUnityPluginAOS.LiveOps.initialize();
		IgaworksUnityPluginAOS.LiveOps.requestPopupResource();

		_isInit = true;
	}
	public override void StartSession()
	{
		IgaworksUnityPluginAOS.Common.startSession();
	}
	public override void EndSession()
	{
		IgaworksUnityPluginAOS.Common.endSession();
	}
	public override void LiveOpsResume()
	{
		IgaworksUnityPluginAOS.LiveOps.resume();
	}

	public override void SetNormalClientPush(long sec, string msg, int evtID, bool isShow)
	{
	}
	public override void EnablePush(bool isEnable)
	{
		IgaworksUnityPluginAOS.LiveOps.enableService(isEnable);
	}
	public override void ShowPopup(string popupKey)
	{
		IgaworksUnityPluginAOS.LiveOps.showPopUp(popupKey);
	}

	public override void ShowPromotionAD(string adKey)
	{
		IgaworksUnityPluginAOS.Promotion.showAD(adKey);
	}

	public override void FirstExperience(string key)
	{
		IgaworksUnityPluginAOS.Adbrix.firstTimeExperience(key);
	}
	/// <summary>
	/// A null param uses the single-argument retention call; any other value, an empty string
	/// included, is sent along with the key.
	/// </summary>
	public override void Log(string key, string param)
	{
		if (param != null)
			IgaworksUnityPluginAOS.Adbrix.retention(key, param);
		else
			IgaworksUnityPluginAOS.Adbrix.retention(key);
	}
	public override void PurchaseInApp(string orderID, string productID, string productName, double price, int quantity, string category)
	{
		// The currency is fixed to Korean won for every purchase report.
		IgaworksUnityPluginAOS.Adbrix.purchase(orderID, productID, productName, price, quantity, IgaworksUnityPluginAOS.Adbrix.Currency.KR_KRW, category);
	}
}
