/*
 * Pages through help tip objects: Open starts at the first tip, and next and prev move one step,
 * stopping at either end. updateTip activates only the current tip and shows the 1-based page and
 * the total, e.g. index 1 of 3 tips reads 2 and 3.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHelpPanel : UIBasePanel
{
    public GameObject[] _TipList;
    public UILabel _CurPageLabel;
    public UILabel _MaxPageLabel;

    int _curTipIndex = 0;

    public override void Open()
    {
        gameObject.SetActive(true);
        _curTipIndex = 0;
        updateTip();
    }

    public override void Close()
    {
    }

    public void OnClickTipNext()
    {
        if (_curTipIndex < _TipList.Length - 1)
        {
            _curTipIndex++;
            updateTip();
        }
    }

    public void OnClickTipPrev()
    {
        if (0 < _curTipIndex)
        {
            _curTipIndex--;
            updateTip();
        }
    }

    void updateTip()
    {
        if (_TipList == null)
        {
            return;
        }

        // An empty list returns here, leaving the page labels unchanged.
        if (_TipList.Length <= _curTipIndex)
        {
            return;
        }

        for (int i = 0; i < _TipList.Length; i++)
        {
            _TipList[i].SetActive(i == _curTipIndex);
        }

        _CurPageLabel.text = (_curTipIndex + 1).ToString();
        _MaxPageLabel.text = _TipList.Length.ToString();
    }
}
