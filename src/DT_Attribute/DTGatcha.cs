/*
 * Reads one gatcha row and renames several columns on the way: GatchaName, GatchCount, FixCard and
 * CostValue. Name and Desc are then localized by ID.
 */
using System;
using UnityEngine;
using Stores;
using UnityEngine.Purchasing;

[Serializable]
public class DTGatcha : Data
{
    public int ID;                          // 가챠 ID
    public eGatchaType Type;                // 가챠 타입
    public string Name;                     // 가챠 이름
    public int GatchaCount;                 // 가챠 횟수
    public float NormalRate;                // 일반 확률
    public float SpecialRate;               // 파오텀 확률
    public float RareRate;                  // 헤니르 확률
    public eGatchaRankType FixCardRank;     // 랭크고정
    public int GatchaCostValue;             // 1회 소모값
    public string Tooltip;                  // 툴팁 설명표
    public string Desc;                     // 자세히버튼 텍스트

    /// <summary>
    /// Keyed by gatcha type, not by ID, so two rows with the same GatchaType produce the same key.
    /// The localized-text lookup below still uses ID.
    /// </summary>
    public override int GetKey() { return (int)Type; }

    public override void Parse()
    {
        ID = IntParse("ID");
        Type = EnumParse<eGatchaType>("GatchaType");
        Name = StringParse("GatchaName");
        GatchaCount = IntParse("GatchCount");
        NormalRate = FloatParse("NormalRate");
        SpecialRate = FloatParse("SpecialRate");
        RareRate = FloatParse("RareRate");
        FixCardRank = EnumParse<eGatchaRankType>("FixCard");
        GatchaCostValue = IntParse("CostValue");
        Tooltip = StringParse("Tooltip");
        Desc = StringParse("Desc");
    }

    public override void ParseLocalText()
    {
        // Name is looked up under the GatchaName column, the same column Parse read it from.
        LocalTextParse(GetType(), ID, "GatchaName", ref Name);
        LocalTextParse(GetType(), ID, "Desc", ref Desc);
    }
}
