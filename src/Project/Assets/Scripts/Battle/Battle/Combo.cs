/*
 * Records the attribute and skill type of each skill used in a chain and matches the chain against
 * combo table rows. InitCombo must run first: it empties the slots and indexes every DTCombo by a
 * key built from its four attribute/skill-type pairs. AddCombo fills the next slot and asks
 * GetCurDTCombo for a match. It wraps a hit in a ComboResult that carries any NextUp bonus from
 * the previous hit, and it records each hit on the user.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Result of a matched combo: the table row, how many steps were in the chain, and a bonus added to
/// each of its listed effect values.
/// </summary>
public class ComboResult
{
	public DTCombo _DtCombo;
	public int _ComboCount;
	public float _EffectUpValue;

	public ComboResult(DTCombo dtCombo,int comboCount, float effectUpValue)
	{
		_DtCombo = dtCombo;
		_ComboCount = comboCount;
		_EffectUpValue = effectUpValue;
	}

	/// <summary>
	/// Scans ComboEffectList for the first entry equal to comboEffect and returns the value at the
	/// same index of ComboEffectValueList plus _EffectUpValue, e.g. 0.2 + 0.1 = 0.3; an unlisted
	/// effect returns 0 with no bonus.
	/// </summary>
	public float GetComboEffectValue(eComboEffect comboEffect)
	{
		for( int i=0; i < _DtCombo.ComboEffectList.Length; i++ )
		{
			if( _DtCombo.ComboEffectList[i] == comboEffect )
			{
				return _DtCombo.ComboEffectValueList[i] + _EffectUpValue;
			}
		}

		return 0f;
	}
}

public class Combo
{
	//---------------------------------------------------------------
	//	Variable
	//---------------------------------------------------------------
	public struct ComboEffectInfo
	{
		public eComboEffect			comboEffect;			
		public float				comboEffectValue;
	}

	/// <summary>
	/// One recorded step; None in both fields marks an empty slot, and empty slots are part of
	/// every lookup key.
	/// </summary>
	public struct ComboInfo
	{
		public eComboAttribute		comboAttribute;				
		public eComboSkillType		comboSkillType;
	}

    Dictionary<string, DTCombo> _dtComboList = new Dictionary<string, DTCombo>();
	ComboInfo[] _comboInfoList = new ComboInfo[DTCombo.MAX_COMBO_COUNT];
	int			_curComboCount;
	/// <summary>
	/// NextUp bonus from the last matched combo, handed to the next match's ComboResult and cleared
	/// by any step that matches nothing.
	/// </summary>
	float		_nextUpEffectValue;

	//---------------------------------------------------------------
	//	Method
	//---------------------------------------------------------------	
	public void InitCombo()
	{
		for( int i=0; i < _comboInfoList.Length; i++ )
		{
			_comboInfoList[i].comboAttribute = eComboAttribute.None;
			_comboInfoList[i].comboSkillType = eComboSkillType.None;
		}

		_curComboCount = 0;
		_nextUpEffectValue = 0f;

        // Re-indexes the table by getComboKey on each call; Dictionary.Add throws if two rows
        // produce the same key.
        Dictionary<int, DTCombo> baseDTCombo = DataManager.GetDTComboList();
        _dtComboList.Clear();
        foreach(KeyValuePair<int, DTCombo> dtCombo in baseDTCombo)
        {
            _dtComboList.Add(getComboKey(dtCombo.Value), dtCombo.Value);
        }
	}

    /// <summary>
    /// The key is the four attribute/skill-type pairs as integers concatenated without separators;
    /// GetCurDTCombo builds the same layout from the recorded steps, so the two formats must stay
    /// identical.
    /// </summary>
    string getComboKey(DTCombo dtCombo)
    {
        return string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", (int)dtCombo.ComboAttributeList[0], (int)dtCombo.ComboSkillTypeList[0],
           (int)dtCombo.ComboAttributeList[1], (int)dtCombo.ComboSkillTypeList[1], 
           (int)dtCombo.ComboAttributeList[2], (int)dtCombo.ComboSkillTypeList[2],
           (int)dtCombo.ComboAttributeList[3], (int)dtCombo.ComboSkillTypeList[3]);
    }

	public DTCombo GetCurDTCombo()
	{
		eComboAttribute ca_1 = _comboInfoList[0].comboAttribute;
		eComboAttribute ca_2 = _comboInfoList[1].comboAttribute;
		eComboAttribute ca_3 = _comboInfoList[2].comboAttribute;
		eComboAttribute ca_4 = _comboInfoList[3].comboAttribute;

		eComboSkillType cst_1 = _comboInfoList[0].comboSkillType;
		eComboSkillType cst_2 = _comboInfoList[1].comboSkillType;
		eComboSkillType cst_3 = _comboInfoList[2].comboSkillType;
		eComboSkillType cst_4 = _comboInfoList[3].comboSkillType;

        string key = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", (int)ca_1, (int)cst_1, (int)ca_2, (int)cst_2, (int)ca_3, (int)cst_3, (int)ca_4, (int)cst_4);

        if (_dtComboList.ContainsKey(key))
        {
            return _dtComboList[key];
        }

        // Second pass: every recorded attribute becomes All while empty slots stay None, so rows
        // written with All match any element but still need the same chain length.
        if( ca_1 != eComboAttribute.None ) 
			ca_1 = eComboAttribute.All;
		if( ca_2 != eComboAttribute.None ) 
			ca_2 = eComboAttribute.All;
		if( ca_3 != eComboAttribute.None ) 
			ca_3 = eComboAttribute.All;
		if( ca_4 != eComboAttribute.None ) 
			ca_4 = eComboAttribute.All;

        key = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", (int)ca_1, (int)cst_1, (int)ca_2, (int)cst_2, (int)ca_3, (int)cst_3, (int)ca_4, (int)cst_4);
        if (_dtComboList.ContainsKey(key))
        {
            return _dtComboList[key];
        }

		// Third pass generalizes skill types on top of the already generalized attributes;
		// specific attributes combined with All skill types are never tried.
		if( cst_1 != eComboSkillType.None )
			cst_1 = eComboSkillType.All;
		if( cst_2 != eComboSkillType.None )
			cst_2 = eComboSkillType.All;
		if( cst_3 != eComboSkillType.None )
			cst_3 = eComboSkillType.All;
		if( cst_4 != eComboSkillType.None )
			cst_4 = eComboSkillType.All;
 
         key = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}", (int)ca_1, (int)cst_1, (int)ca_2, (int)cst_2, (int)ca_3, (int)cst_3, (int)ca_4, (int)cst_4);
         if (_dtComboList.ContainsKey(key))
         {
             return _dtComboList[key];
         }

         return null;
    }

	public void ResetCombo()
	{
		for( int i=0; i < _comboInfoList.Length; i++ )
		{
			_comboInfoList[i].comboAttribute = eComboAttribute.None;
			_comboInfoList[i].comboSkillType = eComboSkillType.None;
		}
		
		_curComboCount = 0;
		_nextUpEffectValue = 0f;
	}

	public ComboResult AddCombo(eAttribute skillAttribute, eSkillType skillType)
	{
		// A call made with every slot full clears the chain and returns null without recording
		// this skill.
		if( DTCombo.MAX_COMBO_COUNT <= _curComboCount )
		{
			ResetCombo();
			return null;
		}

		_comboInfoList[_curComboCount].comboAttribute = getComboAttribute(skillAttribute);
		_comboInfoList[_curComboCount].comboSkillType = getComboSkillType(skillType);
		_curComboCount++;

		// A miss cancels the pending bonus but keeps the recorded steps, so a later step can still
		// complete a longer combo.
		DTCombo dtCombo = GetCurDTCombo();
		if( dtCombo == null )
		{
			_nextUpEffectValue = 0f;
			return null;
		}

		ComboResult result = new ComboResult(dtCombo, _curComboCount, _nextUpEffectValue);

		// Only the first two effect slots are checked, slot 0 first; e.g. NextUp 0.1 in slot 1
		// makes the next match's effect values 0.1 higher.
		if( dtCombo.ComboEffectList[0] == eComboEffect.NextUp )
		{
			_nextUpEffectValue = dtCombo.ComboEffectValueList[0];
		}
		else if( dtCombo.ComboEffectList[1] == eComboEffect.NextUp )
		{
			_nextUpEffectValue = dtCombo.ComboEffectValueList[1];
		}
		else
		{
			_nextUpEffectValue = 0f;
		}

		User user = World.Inst.GetUser();
		user.AddUseCombo(dtCombo.ID);

		return result;
	}

	/// <summary>
	/// Attributes outside the five listed become None, which makes the step look like an empty slot
	/// in lookup keys.
	/// </summary>
	eComboAttribute getComboAttribute(eAttribute skillAttribute)
	{
		switch( skillAttribute )
		{
		case eAttribute.Fire:
			{
				return eComboAttribute.Fire;
			}
		case eAttribute.Water:
			{
				return eComboAttribute.Water;
			}
		case eAttribute.Wood:
			{
				return eComboAttribute.Wood;
			}
		case eAttribute.Metal:
			{
				return eComboAttribute.Metal;
			}
		case eAttribute.Earth:
			{
				return eComboAttribute.Earth;
			}
		default:
			{
				return eComboAttribute.None;
			}
		}
	}

	eComboSkillType getComboSkillType(eSkillType skillType)
	{
		switch( skillType )
		{
		case eSkillType.SkillAttack:
			{
				return eComboSkillType.SkillAttack;
			}
		case eSkillType.Heal:
			{
				return eComboSkillType.Heal;
			}
		case eSkillType.Buff:
			{
				return eComboSkillType.Buff;
			}
		case eSkillType.DeBuff:
			{
				return eComboSkillType.DeBuff;
			}
		}

		return eComboSkillType.None;
	}
}
