// 전투 관련 enum.

// 속성 (sbyte 키에 쓰인다)
public enum eAttribute
{
	None = 0,
	Fire,
	Water,
	Wood,
	Metal,
	Earth,
}

// 능력치 (HP ~ Curse 앞까지 연속, 세이브에 int 로 저장)
public enum eStat
{
	NONE = 0,
	None = NONE,
	HP,
	ATT,
	DEF,
	DEX,
	AGI,
	LUK,
	CRI,
	BLO,
	GUA,
	ELE,
	RES,
	Curse,
}

public enum eSkillType
{
	NormalAttack,
	SkillAttack,
	Buff,
	DeBuff,
	Heal,
}

public enum eTargetType
{
	Self,
	Foe_One,
	Foe_Range_One,
	Self_Row,
	Foe_Row,
	Self_Line,
	Foe_Front,
	Foe_Back,
	Ally_All,
	Foe_All,
}

public enum eModifierType
{
	None = 0,
	Burn,
	Bleed,
	Confusion,
	Stone,
	Freeze,
	Cure,
	ATDFUP,
	ATUP,
	DFUP,
	ATDFDOWN,
	ATDOWN,
	DFDOWN,
}

public enum ePassiveModifierType
{
	None = 0,
	DoubleAttack,
	Penetrate,
	Absorb,
	Counter,
	Thorn,
	Smite,
	Inhale,
	Protection,
	Immunity,
	Reflect,
	FirstAttack,
	Command,
	Defend,
	Remove,
	Alert,
	Search,
	Alchemy,
	Control,
	Enhance,
	AllPassive,
}

public enum eDamageAttributeType
{
	Default_Damage,
	SameAttritbute_Damage,
	Positive_Damage,
	Negative_Damage,
}

public enum eNormalAttackType
{
	None = 0,
	Counter,
	DoubleAttack,
}

public enum eActorState
{
	None = 0,
	ReserveDead,
	Dead,
}

public enum eAttackStyle
{
	Melee,
	Range,
}

public enum eMonsterSizeType
{
	S,
	M,
	L,
	XL,
}

public enum eSkillSlotType
{
	None = 0,
	Default,
	Slot1,
	Slot2,
}

// 콤보 키에 한 자리 숫자로 들어간다 (0~9)
public enum eComboAttribute
{
	None = 0,
	All,
	Fire,
	Water,
	Wood,
	Metal,
	Earth,
}

// 콤보 키에 한 자리 숫자로 들어간다 (0~9)
public enum eComboSkillType
{
	None = 0,
	All,
	SkillAttack,
	Buff,
	DeBuff,
	Heal,
}

public enum eComboEffect
{
	None = 0,
	PowerUp,
	SpecialEffect,
	KeepTimeUp,
	NextUp,
}

// 렌더러 sortingOrder 값 (None 이면 건드리지 않는다)
public enum eRenderQueue
{
	None = 0,
	EFFECT = 30,
}
