/*
 * Describes one passive unit property. Parse reads it by column name, and ParseLocalText then
 * swaps in localized name and explanation text for its ID, so it needs Parse to have run first.
 * GetPropertyExplain scales the per-level rates into that explanation.
 */
using UnityEngine;

[System.Serializable]
public class DTUnitProperty : Data
{
	////////////////////////////////////
	#region 외부에서 참조 되는 속성, 데이터 필드		(External Serialized Field)
	
	public int ID;
	public string Name;
	public string ProppertyExplain;
	public eStat PassiveStat;
	public float PassiveStatAddPercent;
	public ePassiveModifierType PassiveModifierType;
	public float PassiveModifierApplyAddPercent;
	#endregion
	////////////////////////////////////
	#region Override 함수		(Override Function)
	
	public override int GetKey()
	{
		return ID;
	}
	
	// 여기는 일반 데이터가 들어 온다.
	public override void Parse()
	{
		ID 								= Data.IntParse("ID");
		Name 							= Data.StringParse("PropertyName");
		ProppertyExplain				= Data.StringParse("PropertyExplain");
		PassiveStat 					= Data.EnumParse<eStat>("PassiveStat");					
		PassiveStatAddPercent 			= Data.FloatParse("StatAdd");					
		PassiveModifierType 			= Data.EnumParse<ePassiveModifierType>("PassiveEffect");					
		PassiveModifierApplyAddPercent 	= Data.FloatParse("RateAdd");					
	}

	public override void ParseLocalText()
	{
		Data.LocalTextParse(GetType(), ID, "PropertyName",		 ref Name);
		Data.LocalTextParse(GetType(), ID, "PropertyExplain",	 ref ProppertyExplain);
	}
	
	#endregion

	public string GetPropertyExplain(int skillLevel)
	{
		// A zero or negative level still shows the level-1 amounts.
		if (skillLevel <= 0)
		{
			skillLevel = 1;
		}

		// Rates are fractions per level, so level 3 with StatAdd 0.05 gives 3 * 0.05 * 100 = 15.
		float statPercent 		= skillLevel * PassiveStatAddPercent * 100.0f;
		float modifierPercent 	= skillLevel * PassiveModifierApplyAddPercent * 100.0f;

		// An explanation that is null or exactly "0" yields empty text instead of going to Format.
		if (ProppertyExplain == null || "0" == ProppertyExplain)
		{
			return string.Empty;
		}

		// The explanation's {0} gets the stat percent and {1} the modifier percent.
		return string.Format(ProppertyExplain, statPercent, modifierPercent);
	}
}
