/*
 * One row of a level table, keyed by its level, holding the experience needed at that level.
 */
using UnityEngine;

[System.Serializable]
public class DTUserExp : Data
{
	////////////////////////////////////
	#region 외부에서 참조 되는 속성, 데이터 필드		(External Serialized Field)

	public int Level;			//회원 레벨
	public int NeedExp;			//달성해야하는 최대 경험치

	#endregion
	////////////////////////////////////
	#region Override 함수		(Override Function)
	
	public override int GetKey()
	{
		// The level is the key, so each level should appear only once in the table.
		return Level;
	}
	
	// 여기는 일반 데이터가 들어 온다.
	public override void Parse()
	{
		Level		= Data.IntParse("Level");
		NeedExp		= Data.IntParse("NeedExp");	
	}

	public override void ParseLocalText()
	{
	}

	#endregion
}
