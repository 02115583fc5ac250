/*
 * Pages through a fixed list of tip objects, showing only the current one along with its 1-based
 * page number and the total. Each Show starts again at the first tip.
 */
using UnityEngine;

public class UIBattleMenuTipTab : UIBase
{
	public GameObject[] _TipList;
	public UILabel _CurPageLabel;
	public UILabel _MaxPageLabel;

	private int _curTipIndex;

	public void Show()
	{
		gameObject.SetActive(true);

		_curTipIndex = 0;
		updateTip();
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public void OnClickTipNext()
	{
		if (_curTipIndex < _TipList.Length - 1)
		{
			++_curTipIndex;
			updateTip();
		}
	}

	public void OnClickTipPrev()
	{
		if (0 < _curTipIndex)
		{
			--_curTipIndex;
			updateTip();
		}
	}

	private void updateTip()
	{
		if (_TipList == null)
			return;
		// An empty list fails this check at index 0, so no tip is shown and the labels keep their
		// old text.
		if (_TipList.Length <= _curTipIndex)
			return;

		for (int i = 0; i < _TipList.Length; ++i)
		{
			_TipList[i].SetActive(i == _curTipIndex);
		}

		_CurPageLabel.text = (_curTipIndex + 1).ToString();
		_MaxPageLabel.text = _TipList.Length.ToString();
	}
}
