/*
 * Shows up to three buff and three debuff icons, each with a whole-second countdown, for one
 * battle actor or for a group of actors. Start binds the fixed UI slots to child widgets. Update
 * then refreshes them every 0.1 seconds from whichever owner was set, and the single actor wins
 * when both are set. Each slot index maps to a fixed modifier type through the two lookup methods,
 * so the slot order on screen follows those switch statements. In group mode a slot lights if any
 * living member has that modifier, and its label shows the summed remaining lifetimes.
 */
using UnityEngine;

/// <summary>
/// UIBuff
/// </summary>

public class UIBuff : MonoBehaviour {

	/// <summary>
	/// Slot count for each row. Start creates this many buff and debuff slots and expects matching
	/// children numbered 1 through this value.
	/// </summary>
	public static int MAX_ICON_COUNT = 3;

    /// <summary>
    /// One on-screen slot; the icon and its duration label are always enabled or disabled together.
    /// </summary>
    public struct BuffIcon
    {
        public UISprite icon;
        public UILabel  durationLabel;
    }

    public Transform        _BuffIconNode;
    
    /// <summary>
    /// Single-owner source; when it is set, Update ignores _ownerActorList.
    /// </summary>
    private BattleActor     _ownerActor;

    /// <summary>
    /// Group source; null or dead entries are skipped when the slots are merged.
    /// </summary>
    private BattleActor[]   _ownerActorList;

    private BuffIcon[]      _buffIconList;

    private BuffIcon[]      _debuffIconList;

    /// <summary>
    /// Countdown to the next refresh; starting at zero makes the first Update after an owner is set
    /// refresh at once.
    /// </summary>
    private float           _updateLeftTime;

    public void SetOwnerActor(BattleActor battleActor)
    {
        _ownerActor = battleActor;
    }

    public void SetOwnerActorList(BattleActor[] battleActorList)
    {
        _ownerActorList = battleActorList;
    }

    void Start()
    {
        _buffIconList = new BuffIcon[MAX_ICON_COUNT];
        _debuffIconList = new BuffIcon[MAX_ICON_COUNT];

        for (int i = 0;  i < MAX_ICON_COUNT; i++)
        {
            // Slot i binds to children named with i + 1, e.g. slot 0 uses BuffIcon_1 and
            // BuffDuration_1.
            _buffIconList[i].icon = _BuffIconNode.FindChild(string.Format("BuffIcon_{0}", i + 1)).GetComponent<UISprite>();
            _buffIconList[i].durationLabel = _BuffIconNode.FindChild(string.Format("BuffDuration_{0}", i + 1)).GetComponent<UILabel>();
            _debuffIconList[i].icon = _BuffIconNode.FindChild(string.Format("DebuffIcon_{0}", i + 1)).GetComponent<UISprite>();
            _debuffIconList[i].durationLabel = _BuffIconNode.FindChild(string.Format("DebuffDuration_{0}", i + 1)).GetComponent<UILabel>();
        }
    }

    void updateOwnerBuffIcon()
    {
        for (int i = 0; i < _buffIconList.Length; i++ )
        {
            Modifier mod = _ownerActor.GetModifier(getBuffModifierTypeByUIIndex(i));

            if (null != mod)
            {
                _buffIconList[i].icon.enabled = true;
                _buffIconList[i].durationLabel.enabled = true;
                // F0 formats the remaining lifetime with no decimals, so 2.6 shows as 3.
                _buffIconList[i].durationLabel.text = string.Format("{0:F0}", mod._LifeTime);
            }
            else
            {
                _buffIconList[i].icon.enabled = false;
                _buffIconList[i].durationLabel.enabled = false;
            }
        }

        for (int i = 0; i < _debuffIconList.Length; i++)
        {
            Modifier mod = _ownerActor.GetModifier(getDebuffModifierTypeByUIIndex(i));

            if (null != mod)
            {
                _debuffIconList[i].icon.enabled = true;
                _debuffIconList[i].durationLabel.enabled = true;
                _debuffIconList[i].durationLabel.text = string.Format("{0:F0}", mod._LifeTime);
            }
            else
            {
                _debuffIconList[i].icon.enabled = false;
                _debuffIconList[i].durationLabel.enabled = false;
            }
        }
    }

    void updateOwnerListBuffIcon()
    {
        for (int j = 0; j < _buffIconList.Length; j++)
        {
            bool isFind = false;
            float remainDurationTime = 0.0f;

            // Sums across members, e.g. two living allies with ATUP at 3.4 and 2.2 seconds light
            // slot 1 with 5.6, shown as 6.
            for (int i = 0; i < _ownerActorList.Length; i++)
            {
                if (null == _ownerActorList[i])
                {
                    continue;
                }

                // A dead actor's leftover modifiers do not count toward the group icon.
                if (_ownerActorList[i].IsDead())
                {
                    continue;
                }

                Modifier mod = _ownerActorList[i].GetModifier(getBuffModifierTypeByUIIndex(j));

                if (null != mod)
                {
                    isFind = true;
                    remainDurationTime += mod._LifeTime;
                }
                else
                {

                }
            }

            if (isFind)
            {
                _buffIconList[j].icon.enabled = true;
                _buffIconList[j].durationLabel.enabled = true;
                _buffIconList[j].durationLabel.text = string.Format("{0:F0}", remainDurationTime);
            }
            else
            {
                _buffIconList[j].icon.enabled = false;
                _buffIconList[j].durationLabel.enabled = false;
            }
        }

        for (int j = 0; j < _debuffIconList.Length; j++)
        {
            bool isFind = false;
            float remainDurationTime = 0.0f;

            for (int i = 0; i < _ownerActorList.Length; i++)
            {
                if (null == _ownerActorList[i])
                {
                    continue;
                }

                if (_ownerActorList[i].IsDead())
                {
                    continue;
                }

                Modifier mod = _ownerActorList[i].GetModifier(getDebuffModifierTypeByUIIndex(j));

                if (null != mod)
                {
                    isFind = true;
                    remainDurationTime += mod._LifeTime;
                }
                else
                {

                }
            }

            if (isFind)
            {
                _debuffIconList[j].icon.enabled = true;
                _debuffIconList[j].durationLabel.enabled = true;
                _debuffIconList[j].durationLabel.text = string.Format("{0:F0}", remainDurationTime);
            }
            else
            {
                _debuffIconList[j].icon.enabled = false;
                _debuffIconList[j].durationLabel.enabled = false;
            }
        }
    }

    void Update() 
    {
        // Nothing is shown until SetOwnerActor or SetOwnerActorList has been called.
        if (null == _ownerActor && null == _ownerActorList)
        {
            return;
        }

        _updateLeftTime -= Time.deltaTime;
        if (0.0f < _updateLeftTime)
        {
            return;
        }
        // Limits refreshes to at most ten per second; any leftover negative time is discarded
        // rather than carried over.
        _updateLeftTime = 0.1f;

        if (null != _ownerActor)
        {
            updateOwnerBuffIcon();
        }
        else if (null != _ownerActorList)
        {
            updateOwnerListBuffIcon();
        }
	}

    /// <summary>
    /// Slot 0 is ATDFUP, 1 is ATUP and 2 is DFUP. Any other index falls back to ATDFUP, so raising
    /// MAX_ICON_COUNT without adding cases repeats that type.
    /// </summary>
    eModifierType getBuffModifierTypeByUIIndex(int uiIndex)
    {
        switch (uiIndex)
        {
            case 0:
                return eModifierType.ATDFUP;
            case 1:
                return eModifierType.ATUP;
            case 2:
                return eModifierType.DFUP;
        }

        return eModifierType.ATDFUP;
    }

    /// <summary>
    /// Debuff counterpart of the buff mapping, in the same order: ATDFDOWN, ATDOWN, DFDOWN, with
    /// ATDFDOWN as the fallback.
    /// </summary>
    eModifierType getDebuffModifierTypeByUIIndex(int uiIndex)
    {
        switch (uiIndex)
        {
            case 0:
                return eModifierType.ATDFDOWN;
            case 1:
                return eModifierType.ATDOWN;
            case 2:
                return eModifierType.DFDOWN;
        }

        return eModifierType.ATDFDOWN;
    }
}
