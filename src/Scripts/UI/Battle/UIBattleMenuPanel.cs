/*
 * Pauses the game while the battle menu is open: Open saves Time.timeScale and sets it to 0, and
 * Close puts the saved value back before asking the UI manager to close the popup. Exactly one of
 * the tip and combo tabs is shown at a time, and each tab's "off" node is active whenever its tab
 * is hidden. Exit asks for confirmation first.
 */
using UnityEngine;

public class UIBattleMenuPanel : UIBasePanel
{
	public enum TabType
	{
		TipTab		= 1,
		ComboTab	= 2,
	}

	public UIBattleMenuTipTab		_UIBattleMenuTipTab;
	public UIBattleMenuComboTab		_UIBattleMenuComboTab;
	public GameObject				_TipTabOffNode;
	public GameObject				_ComboTabOffNode;

	private float		_gameTimeScale;

	private TabType _tabType = TabType.TipTab;

	override public void Open()
	{
		_gameTimeScale = Time.timeScale;
		Time.timeScale = 0;

		// Every open starts on the tip tab, whatever tab was active before.
		_tabType = TabType.TipTab;
		_UIBattleMenuTipTab.Show();
		_TipTabOffNode.SetActive(false);
		_UIBattleMenuComboTab.Hide();
		_ComboTabOffNode.SetActive(true);
	}

	override public void Close()
	{
		Time.timeScale = _gameTimeScale;

		SBehaviourSingleton<UIManager>.Inst.ClosePopUpPanel(this);
	}

	public void OnClickTabTip()
	{
		// Re-clicking the active tab does nothing, so the tip page is not reset.
		if (_tabType == TabType.TipTab)
			return;

		_tabType = TabType.TipTab;
		_UIBattleMenuTipTab.Show();
		_TipTabOffNode.SetActive(false);
		_UIBattleMenuComboTab.Hide();
		_ComboTabOffNode.SetActive(true);
	}

	public void OnClickTabCombo()
	{
		if (_tabType == TabType.ComboTab)
			return;

		_tabType = TabType.ComboTab;
		_UIBattleMenuTipTab.Hide();
		_TipTabOffNode.SetActive(true);
		_UIBattleMenuComboTab.Show();
		_ComboTabOffNode.SetActive(false);
	}

	public void OnClickClose()
	{
		Close();
	}

	public void OnClickExit()
	{
		SBehaviourSingleton<UIManager>.Inst.OpenUIConfirm(eConfirmType.OkCancel, "txt_stagequit", delegate()
		{
			// Close runs first so the saved time scale is back before the stage exits.
			Close();
			SBehaviourSingleton<StageManager>.Inst.ExitStage();
		});
	}
}
