/*
 * A popup menu panel that offers leaderboard and achievement screens plus confirmed cloud save and
 * load. Open registers the event handler, shows the Google title, hides the save popup and starts
 * a login, if needed, with input blocked. A confirmed save or load shows the popup with its button
 * hidden and input blocked. ProcessUIEventHandler later unblocks input and shows the result text
 * with the button. Close removes the handler that Open added.
 */
using UnityEngine;
using Stores;


public class UIGoogleMenuPanel : UIBasePanel
{
	public GameObject _SavePopupNode;
	public GameObject _SavePopupBtnNode;
	public UILabel    _SaveDescLabel;
	public GameObject _GoogleTitle;
	public GameObject _GameCenterTitle;
	
	#region OVERRIDEN FUNCTIONS
	/// <summary>
	/// Open this instance.
	/// </summary>
	public override void Open()
	{
		// The handler is registered before Login is called, so the LoginOk or LoginFail event that
		// ends the input block reaches this panel.
		EventManager.Inst.AddUIEventHandler(ProcessUIEventHandler);
		
		_GoogleTitle.SetActive(true);
		_GameCenterTitle.SetActive(false);
		
		_SavePopupNode.SetActive(false);
		
		if (!LoginManager.Inst.IsLogin())
		{
			// Input stays blocked until ProcessUIEventHandler receives LoginOk or LoginFail.
			InputManager.Inst.SetBlockInput(true);
			
			LoginManager.Inst.Login();
		}
		
	}
	/// <summary>
	/// Close this instance.
	/// </summary>
	public override void Close()
	{
		EventManager.Inst.RemoveUIEventHandler(ProcessUIEventHandler);
	}
	
	
	#endregion // OVERRIDEN FUNCTIONS
	
	
	#region OnClickXXX
	
	public void OnClickLeaderBoard(){
		
		Social.ShowLeaderboardUI();
	}
	
	public void OnClickAchievement(){

		Social.ShowAchievementsUI();
	}
	
	public void OnClickSaveCloud(){
		
		UIManager.Inst.OpenUIConfirm (global::eConfirmType.OkCancel, "txt_SaveCloudPopup", delegate () {
			// The popup appears only when SaveToCloud returns true; on false the panel stays as it
			// was and input is not blocked.
			if (LoginManager.Inst.SaveToCloud())
			{
				this._SavePopupNode.SetActive(true);
				
				// The popup's button stays hidden until a result event shows it again, so the
				// popup can't be closed while the save is pending.
				this._SavePopupBtnNode.SetActive(false);
				this._SaveDescLabel.text = DataManager.GetGameText("txt_SaveCloudTry");
				
				InputManager.Inst.SetBlockInput(true);
			}
		});
	}
	
	public void OnClickLoadCloud(){
		UIManager.Inst.OpenUIConfirm (global::eConfirmType.OkCancel, "txt_LoadCloudPopup", delegate () {
			if (LoginManager.Inst.LoadFromCloud())
			{
				this._SavePopupNode.SetActive(true);
				
				this._SavePopupBtnNode.SetActive(false);
				this._SaveDescLabel.text = DataManager.GetGameText("txt_LoadCloudTry");
				
				InputManager.Inst.SetBlockInput(true);
			}
		});
	}
	
	
	public void OnClickCloseSaveCloudPopup(){
		
		_SavePopupNode.SetActive(false);
	}
	
	#endregion // OnClickXXX
	
	
	
	public void ProcessUIEventHandler(UIEvent uiEvent)
	{
		switch(uiEvent.cmd)
		{
		
		case UIEventCmd.LoginOk:
			InputManager.Inst.SetBlockInput(false);
			break;
			
		// A failed login unblocks input, shows a message and closes this panel.
		case UIEventCmd.LoginFail:
			InputManager.Inst.SetBlockInput(false);
			UIManager.Inst.OpenUIConfirm (eConfirmType.Confirm, "txt_loginfail_googleplay", null);
			UIManager.Inst.ClosePopUpPanel (this);
			break;
			
			
		case UIEventCmd.SaveFileFromCloudOk:
			
			InputManager.Inst.SetBlockInput(false);
			
			// Showing the button again lets OnClickCloseSaveCloudPopup dismiss the finished popup.
			_SavePopupBtnNode.SetActive(true);
			_SaveDescLabel.text = DataManager.GetGameText("txt_SaveCloudOk");
			
			break;
		
		case UIEventCmd.SaveFileFromCloudFail:
			
			// "failed in saving to the cloud."
			InputManager.Inst.SetBlockInput(false);
			
			
			_SavePopupBtnNode.SetActive(true);
			_SaveDescLabel.text = DataManager.GetGameText("txt_SaveCloudFail");
			
			break;
		
		case UIEventCmd.LoadFileFromCloudOk:
			
			// "data restored from cloud."
			InputManager.Inst.SetBlockInput(false);
			_SavePopupBtnNode.SetActive(true);
			_SaveDescLabel.text = DataManager.GetGameText("txt_LoadCloudOk");
			
			break;
		
		case UIEventCmd.LoadFileFromCloudFail:

			// "failed in restoring from the cloud."
			InputManager.Inst.SetBlockInput(false);
			_SavePopupBtnNode.SetActive(true);
			_SaveDescLabel.text = DataManager.GetGameText("txt_LoadCloudFail");
			
			break;
			
		} // switch(uiEvent.cmd)
		
	} // ProcessUIEventHandler()
	
	
	#region OnClickXXX
	public void OnClickClose()
	{
		UIManager.Inst.ClosePopUpPanel(this);
	}
	
	#endregion
}
