/*
 * Lists the user's skill cards that can serve as combination material for a given main card, and
 * passes the chosen one back to the owning combination tab. Show stores the main card and rebuilds
 * the list. Each rebuild destroys the previous item objects, then filters and sorts the user's
 * cards and creates one item per card under the grid. A click is matched back to its item, and the
 * item's card is handed to the tab.
 */
using System.Collections.Generic;
using UnityEngine;

public class UICardCombinationMaterialSelectPopUp : UIBase
{
    // UI Data
    public UICardCombinationTab _Owner;
    public GameObject _UICardItemRes;
    public UIScrollView _ScrollView;
    public UIGrid _Grid;

    List<UICardItem> _uiCardItemList = new List<UICardItem>();

    SkillCard _mainCard;

    public void Show(SkillCard mainCard)
    {
        gameObject.SetActive(true);

        _mainCard = mainCard;
        updateCardList();

        // Scroll position and grid layout are reset after the rebuild so the new items start at
        // the top.
        _ScrollView.ResetPosition();
        _Grid.repositionNow = true;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    void updateCardList()
    {
        if (null == _uiCardItemList)
        {
            return;
        }

        // Old items are destroyed and the list is cleared so repeated Show calls do not stack
        // duplicate entries.
        for (int i = 0; i < _uiCardItemList.Count; i++)
        {
            Destroy(_uiCardItemList[i].gameObject);
        }
        _uiCardItemList.Clear();

        User user = World.Inst.GetUser();
        List<SkillCard> skillCardList = user.GetSkillCardList();

        var cardList = new List<SkillCard>();

        cardList.Clear();

        for (int i = 0; i < skillCardList.Count; i++)
        {
            // Three kinds of card are skipped: cards with the same data id as the main card (the
            // main card itself included), cards of a different attribute, and cards whose data
            // does not allow use as combination material.
            if (_mainCard.GetDTSkillCard().ID == skillCardList[i].GetDTSkillCard().ID)
            {
                continue;
            }

            if (_mainCard.GetDTSkillCard().Attribute != skillCardList[i].GetDTSkillCard().Attribute)
            {
                continue;
            }

            if (skillCardList[i].GetDTSkillCard().UseCombinationMaterial == false)
            {
                continue;
            }

            cardList.Add(skillCardList[i]);
        }

        cardList.Sort(SortSkillCard);

        for (int i = 0; i < cardList.Count; i++)
        {
            UICardItem uiCardItem = NGUITools.AddChild(_Grid.gameObject, _UICardItemRes).GetComponent<UICardItem>();
            // Item names are zero-padded positions in sorted order: "01", "02" and so on.
            uiCardItem.name = string.Format("{0:D2}", i + 1);
            uiCardItem.gameObject.GetComponent<UIAction>().SetParentBase(this);
            uiCardItem.gameObject.GetComponent<UIAction>().panel = _ScrollView.panel;
            uiCardItem.SetCard(cardList[i]);
            _uiCardItemList.Add(uiCardItem);
        }
    }

    /// <summary>
    /// 취소를 선택한 경우
    /// </summary>
    public void OnClickCancel()
    {
        Hide();
    }

    /// <summary>
    /// 스킬 카드를 선택한 경우
    /// </summary>
    public void OnClickSelectCard(UIAction uiAction)
    {
        if (null == uiAction)
        {
            return;
        }

        User user = World.Inst.GetUser();

        for (int i = 0; i < _uiCardItemList.Count; i++)
        {
            if (_uiCardItemList[i].gameObject == uiAction.gameObject)
            {
                // Cards equipped to a unit (equip unit data id above 0) are ignored, and the
                // pop-up stays open.
                if (0 < _uiCardItemList[i]._SkillCard.GetEquipUnitDataId())
                {
                    return;
                }

                Hide();

                // The pop-up hides before handing the card to the owner tab, which then refreshes
                // its material and cost display.
                _Owner.SelectMaterialCard(_uiCardItemList[i]._SkillCard);
                break;
            }
        }
    }

    #region STATIC METHOD
    /// <summary>
    /// Sorts higher rank first, then lower data id first. Rank 3 id 20 comes before rank 2 id 5,
    /// and at equal rank id 5 comes before id 20; equal rank and id compare as 0.
    /// </summary>
    public int SortSkillCard(SkillCard lhs, SkillCard rhs)
    {
        //랭크
        if (lhs.GetDTSkillCard().CardRankType > rhs.GetDTSkillCard().CardRankType)
        {
            return -1;
        }
        else if (lhs.GetDTSkillCard().CardRankType < rhs.GetDTSkillCard().CardRankType)
        {
            return 1;
        }

        //DATAID
        if (lhs.GetDTSkillCard().ID < rhs.GetDTSkillCard().ID)
        {
            return -1;
        }
        else if (lhs.GetDTSkillCard().ID > rhs.GetDTSkillCard().ID)
        {
            return 1;
        }

        return 0;
    }
    #endregion STATIC METHOD
}
