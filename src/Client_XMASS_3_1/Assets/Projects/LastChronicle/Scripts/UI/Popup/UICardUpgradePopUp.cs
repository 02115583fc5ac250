/*
 * Popup with an awake tab and a combination tab for one selected card. Show opens on the awake tab
 * every time and plays the open animation and a sound; tab clicks swap the shown tab and ignore
 * the tab already open, hiding that tab's own button and showing the other. Closing plays the
 * close animation and waits its length before hiding.
 */
using System.Collections;
using UnityEngine;

public class UICardUpgradePopUp : UIBase
{
	public enum TabType
	{
		/// <summary>
		/// Awake starts at 1, so Combination is 2.
		/// </summary>
		Awake = 1,
		Combination
	}
	
	public UIMainCardPanel	_OwnerPanel;
	public Animation		_PopUpAnim;
	public UICardAwakeTab	_UICardAwakeTab;
	public UICardCombinationTab	_UICardCombinationTab;
	public GameObject		_UICardAwakeTabBtn;
	public GameObject		_UICardCombinationTabBtn;

	TabType			_curTab;
	SkillCard		_selectedCard;
	
	public void Show(SkillCard card)
	{
		gameObject.SetActive(true);
		_selectedCard = card;

		_curTab = TabType.Awake;
		_UICardAwakeTabBtn.SetActive(false);
		_UICardCombinationTabBtn.SetActive(true);
		_UICardAwakeTab.Show(_selectedCard);
		_UICardCombinationTab.Hide();

		_PopUpAnim.Play("card_upgrade_open");

		SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_Panel");
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void SetSelectCard(SkillCard card)
	{
		// Only stores the card; the open tab is not redrawn, and the new card is used the next
		// time a tab is shown.
		_selectedCard = card;
	}

	public void OnClickAwakeTab()
	{
		if (_curTab == TabType.Awake)
		{
			return;
		}

		_curTab = TabType.Awake;
		_UICardAwakeTabBtn.SetActive(false);
		_UICardCombinationTabBtn.SetActive(true);
		_UICardAwakeTab.Show(_selectedCard);
		_UICardCombinationTab.Hide();
	}
	
	public void OnClickCombinationTab()
	{
		if (_curTab == TabType.Combination)
		{
			return;
		}

		_curTab = TabType.Combination;
		_UICardAwakeTabBtn.SetActive(true);
		_UICardCombinationTabBtn.SetActive(false);
		_UICardAwakeTab.Hide();
		_UICardCombinationTab.Show(_selectedCard);
	}

	public void OnClickHide()
	{
		// Started by name, so StopCoroutine with the same name can stop it.
		StartCoroutine("ClosePopUp");
	}

	public IEnumerator ClosePopUp()
	{
		// Without an animation the popup hides at once.
		if (_PopUpAnim != null)
		{
			_PopUpAnim.Play("card_upgrade_close");
			yield return new WaitForSeconds(_PopUpAnim["card_upgrade_close"].length);
		}

		Hide();
	}
}
