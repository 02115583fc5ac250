using System;

/// <summary>
/// One dungeon row: room counts by type, Hide tile chances and limits, and the ID pools for
/// monsters, traps, potions, gold, buffs and treasure.
/// </summary>
[Serializable]
public class DTDungeon : Data
{
    public int ID;                  // ID
    public string Name;             // 이름
    public string MapBG;            // 배경IMG
    public int RoomCount;           // 방갯수
    public int MonRoomCount;        // 몬스터 방 갯수
    public int GroupRoomCount;      // 그룹몬스터 방 갯수
    public int TrapRoomCount;       // 트랩 방 갯수
    public int PotionRoomCount;     // 포션 방 갯수
    public int GoldRoomCount;       // 골드 방 갯수
    public int BuffRoomCount;       // 버프 방 갯수
    public int TreasureRoomCount;   // 보물 상자 방 갯수
    public int LockRoomCount;       // 어둠 상자 방 갯수
    /// <summary>
    /// All Hide tile chances are stored as floats exactly as written in the table. Parse does not
    /// scale or check them.
    /// </summary>
    public float HiddenPercent;     // 던젼입장시 Hide 타일 이미지가 보일 퍼센트
    public float HiddenMonPercent;              // 던젼입장시 Hide 타일 몬스터 확률
    public float HiddenGroupPercent;            // 던젼입장시 Hide 타일 그룹몬스터 확률
    public int HiddenGroupMaxCount;             // 던젼입장시 Hide 타일 그룹몬스터 MaxCount
    public float HiddenTrapPercent;             // 던젼입장시 Hide 타일 트랩 확률
    public float HiddenPotionPercent;           // 던젼입장시 Hide 타일 포션 확률
    public float HiddenCardPercent;             // 던젼입장시 Hide 타일 카드 확률
    public float HiddenGoldPercent;             // 던젼입장시 Hide 타일 골드 확률
    public float HiddenBuffPercent;             // 던젼입장시 Hide 타일 버프 확률
    public int HiddenCardMaxCount;              // 던젼입장시 Hide 타일 카드  MaxCount
    public float HiddenTreasurePercent;         // 던젼입장시 Hide 타일 자동배치 보물 확률
    public int HiddenTreasureMaxCount;          // 던젼입장시 Hide 타일 자동배치 보물 MaxCount
    public int[] MonIDList;                     // 몬스터 ID
    public int MonMinLevel;                     // 몬스터 MinLevel
    public int MonMaxLevel;                     // 몬스터 MaxLevel
    public int BossMonID;                       // 보스 몬스터 ID
    public int BossMonLevel;                    // 보스 몬스터 레벨
    public int[] TrapIDList;                    // 트랩 ID
    public int[] PotionIDList;                  // 포션 ID
    public int[] GoldIDList;                    // 골드 ID
    public int[] BuffIDList;                    // 버프 ID
    /// <summary>
    /// Only gold and silver have a chance column. BronzeTreasureID is read without one.
    /// </summary>
    public float GoldTreasurePercent;           // 골드 보물상자 생성 확률
    public float SilverTreasurePercent;         // 실버보물상자 생성 확률
    public int GoldTreasureID;                  // 골드 보물 값
    public int SilverTreasureID;                // 실버 보물 값
    public int BronzeTreasureID;                // 브론즈 보물 값

    public string BossBG;                   // 보스방썸네일 배경
    public string BossSubBG;                // 보스방썸네일 서브배경

    public override int GetKey()
    {
        return ID;
    }

    public override void Parse()
    {
        ID = IntParse("ID");
        Name = StringParse("Name");
        MapBG = StringParse("MapBG");
        RoomCount = IntParse("RoomCount");
        // Column names differ from field names, e.g. MonRoom fills MonRoomCount. Renaming a field
        // does not change which column is read.
        MonRoomCount = IntParse("MonRoom");
        GroupRoomCount = IntParse("GroupRoom");
        TrapRoomCount = IntParse("TrapRoom");
        PotionRoomCount = IntParse("PotionRoom");
        GoldRoomCount = IntParse("GoldRoom");
        BuffRoomCount = IntParse("BuffRoom");
        TreasureRoomCount = IntParse("TreasureRoom");
        LockRoomCount = IntParse("LockRoom");
        HiddenPercent = FloatParse("HiddenPercent");
        HiddenMonPercent = FloatParse("HiddenMonPercent");
        HiddenGroupPercent = FloatParse("HiddenGroupPercent");
        // This reads column HiddenGroupMax, not HiddenGroupMaxCount.
        HiddenGroupMaxCount = IntParse("HiddenGroupMax");
        HiddenTrapPercent = FloatParse("HiddenTrapPercent");
        HiddenPotionPercent = FloatParse("HiddenPotionPercent");
        HiddenCardPercent = FloatParse("HiddenCardPercent");
        // The parse order differs from the field order. That has no effect, because every value is
        // looked up by column name.
        HiddenCardMaxCount = IntParse("HiddenCardMax");
        HiddenTreasurePercent = FloatParse("HiddenTreasurePercent");
        HiddenTreasureMaxCount = IntParse("HiddenTreasureMax");
        HiddenGoldPercent = FloatParse("HiddenGoldPercent");
        HiddenBuffPercent = FloatParse("HiddenBuffPercent");
        MonIDList = IntArrayParse("MonIDList");
        // Min and max level are stored as given. Parse does not compare them.
        MonMinLevel = IntParse("MonMinLevel");
        MonMaxLevel = IntParse("MonMaxLevel");
        BossMonID = IntParse("BossMonID");
        BossMonLevel = IntParse("BossMonLevel");
        TrapIDList = IntArrayParse("TrapIDList");
        PotionIDList = IntArrayParse("PotionIDList");
        GoldIDList = IntArrayParse("GoldIDList");
        BuffIDList = IntArrayParse("BuffIDList");
        GoldTreasurePercent = FloatParse("GoldTreasurePercent");
        SilverTreasurePercent = FloatParse("SilverTreasurePercent");
        GoldTreasureID = IntParse("GoldTreasureID");
        SilverTreasureID = IntParse("SilverTreasureID");
        BronzeTreasureID = IntParse("BronzeTreasureID");

        BossBG = StringParse("BossBG");
        BossSubBG = StringParse("BossSubBG");
    }

    /// <summary>
    /// Only Name is localized. MapBG, BossBG and BossSubBG are resource names and are kept as
    /// parsed.
    /// </summary>
    public override void ParseLocalText()
    {
        LocalTextParse(GetType(), ID, "Name", ref Name);
    }
}
