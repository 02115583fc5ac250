/*
 * Lists up to five passive-modifier names for a short time, each counting down on its own.
 * ShowPassiveInfo puts a type into a slot or renews its time. Update ages the slots every 0.1
 * seconds and frees expired ones. Both methods keep the list sorted with active entries first,
 * least time left at the top, and labels are rewritten to mirror the list slot by slot. Initialize
 * must run before the first Update, since Update reads slot 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// UIPassive
/// </summary>

public class UIPassive : MonoBehaviour
{

    public static int MAX_PASSIVE_COUNT = 5;

    public class  PassiveInfo
    {
        public ePassiveModifierType passiveType;

        public float showLeftTime;
    }

    public Transform        _PassiveNode;

    /// <summary>
    /// After updatePassiveLabelList, label i always shows slot i of _passiveInfoList.
    /// </summary>
    private UILabel[]       _passiveLabelList                       = new UILabel[MAX_PASSIVE_COUNT];

    private List<PassiveInfo> _passiveInfoList                   = new List<PassiveInfo>();

    private float           _updateLeftTime;

    private float           UPDATE_TIME                             = 0.1f;

    private float           PASSIVE_SHOW_TIME                       = 1.5f;

    public void Initialize()
    {
        _passiveInfoList.Clear();

        for (int i = 0; i < MAX_PASSIVE_COUNT;  i++)
        {
            _passiveLabelList[i] = _PassiveNode.FindChild(string.Format("PassiveTitle{0}", i + 1)).GetComponent<UILabel>();

            PassiveInfo newInfo = new PassiveInfo();
            newInfo.passiveType = ePassiveModifierType.None;
            newInfo.showLeftTime = 0.0f;

            _passiveInfoList.Add(newInfo);
        }
    }

    void Update()
    {
        // Active entries sort first, so an empty slot 0 means nothing is shown and the countdown
        // can pause.
        if (_passiveInfoList[0].passiveType == ePassiveModifierType.None)
        {
            return;
        }

        _updateLeftTime -= Time.deltaTime;
        if (0.0f < _updateLeftTime)
        {
            return;
        }

        _updateLeftTime = UPDATE_TIME;

        bool refreshFlag = false;

        for (int i = 0; i < MAX_PASSIVE_COUNT; i++)
        {
            if (_passiveInfoList[i].passiveType != ePassiveModifierType.None)
            {
                // Each tick subtracts the fixed step rather than deltaTime, so the 1.5-second show
                // time lasts 15 ticks.
                _passiveInfoList[i].showLeftTime -= UPDATE_TIME;

                if (0.0f >= _passiveInfoList[i].showLeftTime)
                {
                    refreshFlag = true;
                    _passiveInfoList[i].passiveType = ePassiveModifierType.None;
                }
            }
        }

        if (true == refreshFlag)
        {
            _passiveInfoList.Sort(SortPassiveInfo);
            updatePassiveLabelList();
        }
    }

    public void ShowAllPassiveInfo(BattleActor actor)
    {
        // Each passive of the actor goes through ShowPassiveInfo; with more than five distinct
        // types, the extra ones are not shown.
        List<PassiveModifier> passiveList = actor.GetPassiveModifierList();

        for (int i = 0; i < passiveList.Count; i++)
        {
            ShowPassiveInfo(passiveList[i].GetPassiveModifierType());
        }
    }

    public void ShowPassiveInfo(ePassiveModifierType passiveType)
    {
        bool isFind = false;
        for (int i = 0; i < _passiveInfoList.Count; i++ )
        {
            if (_passiveInfoList[i].passiveType == passiveType)
            {
                isFind = true;
                // A type already on screen just gets its full time again instead of a second slot.
                _passiveInfoList[i].showLeftTime = PASSIVE_SHOW_TIME;
                break;
            }
        }

        if (false == isFind)
        {
            // Takes the first free slot; if all five are in use, the new type is dropped.
            for (int i = 0; i < _passiveInfoList.Count; i++)
            {
                if (_passiveInfoList[i].passiveType == ePassiveModifierType.None)
                {
                    _passiveInfoList[i].passiveType = passiveType;
                    _passiveInfoList[i].showLeftTime = PASSIVE_SHOW_TIME;
                    break;
                }
            }
        }

        _passiveInfoList.Sort(SortPassiveInfo);

        updatePassiveLabelList();
    }

    public int SortPassiveInfo(PassiveInfo lhs, PassiveInfo rhs)
    {
        if (lhs.passiveType != ePassiveModifierType.None && rhs.passiveType == ePassiveModifierType.None)
        {
            return -1;
        }
        else if (lhs.passiveType == ePassiveModifierType.None && rhs.passiveType != ePassiveModifierType.None)
        {
            return 1;
        }
        else if (lhs.passiveType == ePassiveModifierType.None && rhs.passiveType == ePassiveModifierType.None)
        {
            return 0;
        }
        else
        {
            // Among active entries, the one with least time left comes first, e.g. a type with 0.7
            // left sits above one just shown with 1.5.
            if (lhs.showLeftTime < rhs.showLeftTime)
            {
                return -1;
            }
            else if (lhs.showLeftTime > rhs.showLeftTime)
            {
                return 1;
            }

            return 0;
        }
    }

    void updatePassiveLabelList()
    {
        for (int i = 0; i < MAX_PASSIVE_COUNT; i++)
        {
            if (_passiveInfoList[i].passiveType == ePassiveModifierType.None)
            {
                _passiveLabelList[i].gameObject.SetActive(false);
            }
            else
            {
                _passiveLabelList[i].gameObject.SetActive(true);
                _passiveLabelList[i].text = ContentsHelper.GetPassiveModifierName(_passiveInfoList[i].passiveType);
            }
        }
    }
}
