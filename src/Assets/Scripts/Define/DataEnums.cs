// 데이터 테이블, 아이템, 상점 관련 enum.

public enum eItemType
{
	HealPotion,
	CurePotion,
	RevivePotion,
	StaminaPotion,
	UnitEXP,
	Piece,
}

public enum eGearType
{
	Weapon,
	Summon,
	Rune,
	Pet,
}

// 오름차순 (sbyte 키에 쓰인다)
public enum eGearRank
{
	Normal,
	Special,
	Rare,
	Master,
	Legend,
}

// 카드 등급 (오름차순)
public enum eRank
{
	Normal,
	Special,
	Rare,
}

public enum eGatchaRankType
{
	/// <summary>
	/// None takes 0, so Normal..Rare are 1..3 here, one above the same names in eRank.
	/// </summary>
	None = 0,
	Normal,
	Special,
	Rare,
}

public enum eGatchaType
{
	Gatcha_Lua,
	Gatcha_Lua10,
	Gatcha_Gold,
	Gatcha_Gold10,
}

public enum eGoodsType
{
	Lua,
	Gold,
	Potion,
	Statue,
	Character,
	Card,
}

public enum eCheckBuyGoods
{
	None = 0,
	NotEnoughGold,
	NotEnoughLua,
	EtcError,
}

public enum eAchievementType
{
	Stage_Clear,
	Ruin_Clear,
	Maze_Clear,
	Unit_New,
	Unit_Lv,
	Unit_Lv_Sum,
	Gacha_Sum,
	Card_New,
	Card_Lv,
	Card_Lv_Sum,
	Find_Combo,
	Gear_Disassemble,
	Statue_Get,
	Potion_Get,
	Card_Awaken,
	Gear_New,
	Gear_Enchant,
	Gear_Promotion,
	Statue_Use,
	Potion_Use,
	Achievement_Clear,
}

public enum eUnitFormationType
{
	Front,
	Back,
}

public enum eLeaderboardType
{
	StoryClearDamage,
	MazeClearDamage,
	UnitPower,
	PartyPower,
}

public enum eSoundType
{
	BGM,
	Battle,
	Voice,
	UI,
}

public enum eStorySpeakerLocation
{
	Left,
	Right,
}

// 언어. 같은 언어의 옛 이름은 별칭이다. English ~ Italian 은 TextManager 가 LocalizeTextXML_GEN/<ToString()>/ 를 읽는 범위
// (ToString() 은 먼저 선언된 이름: EN, JA, CH_S, CH_T, Italian).
public enum eLanguageType
{
	/// <summary>
	/// Aliases share one value, so a switch may hold only one case for KR, Korean and KOREAN.
	/// </summary>
	KR = 0,
	Korean = KR,
	KOREAN = KR,
	EN = 1,
	English = EN,
	JA = 2,
	CH_S = 3,
	CH_T = 4,
	Italian = 5,
}
