/*
 * Lists up to eight property IDs under one group ID, read from the columns Property1 through
 * Property8.
 */
using UnityEngine;

[System.Serializable]
public class DTUnitPropertyGroup : Data
{
	public const int MAX_PROPERTY_COUNT = 8;		//타입 개수가 최대 8개

	////////////////////////////////////
	#region 외부에서 참조 되는 속성, 데이터 필드		(External Serialized Field)
	
	public int ID;
	public int[] PropertyList = new int[MAX_PROPERTY_COUNT];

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
		ID 				= Data.IntParse("ID");
		for (int index = 0; index < MAX_PROPERTY_COUNT; ++index)
		{
			// Column names count from one, so index 0 reads Property1 and index 7 reads Property8,
			// and every slot is overwritten on each Parse.
			PropertyList[index]	= Data.IntParse(string.Format("Property{0}", index + 1));
		}
	}

	public override void ParseLocalText()
	{
	}
	
	#endregion
}
