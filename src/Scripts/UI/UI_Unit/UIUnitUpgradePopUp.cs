/*
 * Hosts the unit upgrade popup with two tabs, level-up and property, and tracks which tab is
 * showing and for which unit. The property tab reports unit changes through SetSelectUnit, so a
 * later tab switch opens on that unit. Closing plays the close animation in a coroutine before
 * hiding the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIUnitUpgradePopUp : UIBase
{
	public UIFormationPanel			_OwnerPanel;
	public Animation				_PopUpAnim;

    public UIUnitLevelUpTab         _UIUnitLevelUpTab;
	public UIUnitPropertyTab		_UIUnitPropertyTab;

    public GameObject               _UIUnitLevelUpTabBtn;
    public GameObject               _UIUnitPropertyTabBtn;

    private TabType                 _curTab;
    private Unit                    _selectedUnit;

    public enum TabType
    {
        LevelUp = 1,
        Property = 2
    }

    // 레벨업 탭으로 진입할 경우
    public void Show( Unit unit )
    {
        // Always opens on the level-up tab. The button for the current tab is hidden and the other
        // one is shown.
        gameObject.SetActive( true );

        _selectedUnit = unit;
        _curTab = TabType.LevelUp;
        _UIUnitLevelUpTabBtn.SetActive(false);
        _UIUnitPropertyTabBtn.SetActive(true);

        _UIUnitLevelUpTab.Show( _selectedUnit );
		_UIUnitPropertyTab.Hide();

		_PopUpAnim.Play( "unit_upgrade_open" );

		SoundManager.Inst.PlaySound( "UI_Panel" );
    }

    // 특성 탭으로 바로 진입할 경우
    public void ShowProperty( Unit unit )
    {
        // Show must run first: it sets the level-up tab, so the same-tab guard in
        // OnClickPropertyTab lets the switch through.
        Show( unit );
        OnClickPropertyTab();
    }

    public void Hide()
    {
        gameObject.SetActive( false );
    }

    public void SetSelectUnit( Unit unit )
    {
        _selectedUnit = unit;
    }

    public void OnClickLevelUpTab()
    {
        if( _curTab == TabType.LevelUp )
        {
            return;
        }

        _curTab = TabType.LevelUp;
        _UIUnitLevelUpTabBtn.SetActive( false );
        _UIUnitPropertyTabBtn.SetActive( true );

        _UIUnitLevelUpTab.Show( _selectedUnit );
		_UIUnitPropertyTab.Hide();
	}

    public void OnClickPropertyTab()
    {
        if( _curTab == TabType.Property )
        {
            return;
        }

        _curTab = TabType.Property;
        _UIUnitLevelUpTabBtn.SetActive( true );
        _UIUnitPropertyTabBtn.SetActive( false );

        _UIUnitLevelUpTab.Hide();
        _UIUnitPropertyTab.Show( _selectedUnit );
    }

    public void OnClickHide()
    {
		// The coroutine is started by name, so ClosePopUp must keep that name. The owner panel is
		// updated at once, without waiting for the close animation.
		StartCoroutine( "ClosePopUp" );

		_OwnerPanel.UpdateContents();
	}

	public IEnumerator ClosePopUp()
	{
		if( _PopUpAnim != null )
		{
			_PopUpAnim.Play( "unit_upgrade_close" );
			// Waits for the length of the close clip before hiding; when there is no Animation,
			// the popup hides at once.
			yield return new WaitForSeconds( _PopUpAnim[ "unit_upgrade_close" ].length );
		}

		Hide();
	}
}
