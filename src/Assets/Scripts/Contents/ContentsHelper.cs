/*
 * Translates game enums into the resource names, textures and localized text the UI needs. Each
 * lookup is a switch over one enum. Icon and frame lookups return string.Empty for values they do
 * not list, texture loads return null, and the skill target icon falls back to "icn_one". Text
 * lookups go through DataManager.GetGameText with a key built here. The language helpers pick a
 * starting language from the device setting and give each language its display name.
 */
using UnityEngine;

public class ContentsHelper
{
    /// <summary>
    /// These limits are public static and not readonly, so any code can change them at runtime and
    /// every reader then sees the new value.
    /// </summary>
    public static int MAX_UNIT_PROPERTY_GROUP_COUNT     = 3;                /// <summary> 유닛 특성 그룹 최대치 </summary>
    public static int MAX_UNIT_PROPERTY_COUNT           = 8;                /// <summary> 유닛 특성 각각의 최대치 </summary>
    public static int MAX_UNIT_PROPERTY_LEVEL           = 10;               /// <summary> 유닛 특성 레벨 최대치 </summary>
    public static int FORMATION_UNIT_COUNT              = 4;                /// <summary> 진형에 편성 가능 한 유닛 수 </summary>
    public static int STORY_STAGE_LAST_ID               = 60;               /// <summary> 스토리 스테이지 마지막 ID </summary>
    public static int CLEAR_STAGE_REWARD_LUA            = 200;               /// <summary> 던전 최초 클리어 보상 LUA </summary>

    /// <summary> Attribute 아이콘 이름 </summary>
    public static string GetAttributeIcon(eAttribute attribute)
    {
        switch (attribute)
        {
            case eAttribute.Fire: return "icn_fire";
            case eAttribute.Water: return "icn_water";
            // Wood maps to "icn_tree", so these sprite names cannot be derived from the enum
            // member names.
            case eAttribute.Wood: return "icn_tree";
            case eAttribute.Metal: return "icn_metal";
            case eAttribute.Earth: return "icn_earth";
        }

        return string.Empty;
    }

    /// <summary> 공격 방식 아이콘 이름 </summary>
    public static string GetAttackStyleIcon(eAttackStyle attackStyle)
    {
        switch (attackStyle)
        {
            case eAttackStyle.Melee: return "IC_MELEE";
            case eAttackStyle.Range: return "IC_RANGE";
        }

        return string.Empty;
    }

    /// <summary> 스킬 타입 아이콘 이름 </summary>
    public static string GetSkillTypeIcon(eSkillType skillType)
    {
        switch (skillType)
        {
            // NormalAttack falls through to SkillAttack, so both attack kinds share the same label
            // sprite.
            case eSkillType.NormalAttack:
            case eSkillType.SkillAttack: return "txt_attack";
            case eSkillType.Buff: return "txt_buff";
            case eSkillType.DeBuff: return "txt_debuff";
            case eSkillType.Heal: return "txt_heal";
        }

        return string.Empty;
    }

    /// <summary> 무기 등급 아이콘 이름 </summary>
    public static string GetGearRankIcon(eGearRank rank)
    {
        switch (rank)
        {
            // Ranks map in order to numbered sprites 1 to 5; for example Master gives
            // "txt_rome_4".
            case eGearRank.Normal: return "txt_rome_1";
            case eGearRank.Special: return "txt_rome_2";
            case eGearRank.Rare: return "txt_rome_3";
            case eGearRank.Master: return "txt_rome_4";
            case eGearRank.Legend: return "txt_rome_5";
        }

        return string.Empty;
    }

    /// <summary> 카드 테두리 이름 </summary>
    public static string GetCardFrame(eRank rank)
    {
        switch (rank)
        {
            case eRank.Normal: return "cardframe_normal";
            case eRank.Special: return "cardframe_special";
            case eRank.Rare: return "cardframe_rare";
        }

        return string.Empty;
    }

    /// <summary> 스킬 공격 대상 아이콘 이름 </summary>
    public static string GetSkillTargetAreaIcon(eTargetType skillTargetType, int ownerPos)
    {
        // Picks an icon by target type and, for several types, by the owner's formation slot.
        // Slots 0 to 3 match FORMATION_UNIT_COUNT of 4, and a slot outside that range takes each
        // case's default.
        switch (skillTargetType)
        {
            case eTargetType.Self:
                // Each slot has its own sprite; for example Self at slot 2 gives "icn_one_4", and
                // any slot outside 0 to 3 gives "icn_one".
                switch (ownerPos)
                {
                    case 0: return "icn_one";
                    case 1: return "icn_one_2";
                    case 2: return "icn_one_4";
                    case 3: return "icn_one_3";
                }
                return "icn_one";

            case eTargetType.Foe_One:
                // Even slots give "icn_one_4" and odd slots give "icn_one_3"; out-of-range slots
                // get the even-slot icon.
                switch (ownerPos)
                {
                    case 0:
                    case 2: return "icn_one_4";
                    case 1:
                    case 3: return "icn_one_3";
                }
                return "icn_one_4";

            case eTargetType.Foe_Range_One:
                // Uses the same even/odd split as Foe_One, but with "icn_one" and "icn_one_2".
                switch (ownerPos)
                {
                    case 0:
                    case 2: return "icn_one";
                    case 1:
                    case 3: return "icn_one_2";
                }
                return "icn_one";

            case eTargetType.Self_Row:
            case eTargetType.Foe_Row:
                // Slots 0 and 2 and any negative slot take "icn_line"; slots 1 and 3 and any slot
                // above 3 take "icn_line_2".
                if (ownerPos == 0 || ownerPos == 2 || ownerPos < 0)
                    return "icn_line";
                else
                    return "icn_line_2";

            case eTargetType.Self_Line:
                // Slots 0 and 1 and any negative slot count as the front line; slot 3, for
                // example, gives "icn_Back".
                if (ownerPos <= 1)
                    return "icn_front";
                else
                    return "icn_Back";

            case eTargetType.Foe_Front:
                return "icn_Back";

            case eTargetType.Foe_Back:
                return "icn_front";

            case eTargetType.Ally_All:
            case eTargetType.Foe_All:
                return "icn_All";
        }

        // Target types not listed above fall back to the single-target icon.
        return "icn_one";
    }


    /// <summary> 카드 테두리 텍스쳐 이름 </summary>
    public static Texture2D LoadSkillCardFrameTexure(eRank rank)
    {
        switch (rank)
        {
            // Resources.Load returns null for a missing asset and the as-cast yields null for a
            // non-texture, so callers must handle null here as well as for unlisted ranks.
            case eRank.Normal: return Resources.Load("Textures/cardframe/cardframe_normal") as Texture2D;
            case eRank.Special: return Resources.Load("Textures/cardframe/cardframe_special") as Texture2D;
            case eRank.Rare: return Resources.Load("Textures/cardframe/cardframe_rare") as Texture2D;
        }

        return null;
    }

    /// <summary> 유닛 이미지 텍스쳐 </summary>
    public static Texture2D LoadUnitUITexure(string shortImageName)
    {
        // The name is appended unchanged to "Textures/unit/"; for example "hero01" loads
        // "Textures/unit/hero01", and a missing asset gives null.
        return Resources.Load(string.Format("Textures/unit/{0}", shortImageName)) as Texture2D;
    }

    /// <summary> 스탯 이름 </summary>
    public static string GetStatName(eStat stat)
    {
        // The key is "stat_" plus the enum member name in lower case, so a member named Attack
        // would look up "stat_attack", and renaming a member changes its key.
        return DataManager.GetGameText(string.Format("stat_{0}", stat.ToString().ToLower()));
    }

    /// <summary> PassiveModifier 이름 </summary>
    public static string GetPassiveModifierName(ePassiveModifierType passiveType)
    {
        // Each modifier uses a fixed "txt_Passive_" key; types not listed return an empty string
        // without calling GetGameText.
        switch (passiveType)
        {
            case ePassiveModifierType.DoubleAttack: return DataManager.GetGameText("txt_Passive_DoubleAttack");
            case ePassiveModifierType.Penetrate: return DataManager.GetGameText("txt_Passive_Penetrate");
            case ePassiveModifierType.Absorb: return DataManager.GetGameText("txt_Passive_Absorb");
            case ePassiveModifierType.Counter: return DataManager.GetGameText("txt_Passive_Counter");
            case ePassiveModifierType.Thorn: return DataManager.GetGameText("txt_Passive_Thorn");
            case ePassiveModifierType.Smite: return DataManager.GetGameText("txt_Passive_Smite");
            case ePassiveModifierType.Inhale: return DataManager.GetGameText("txt_Passive_Inhale");
            case ePassiveModifierType.Protection: return DataManager.GetGameText("txt_Passive_Protection");
            case ePassiveModifierType.Immunity: return DataManager.GetGameText("txt_Passive_Immunity");
            case ePassiveModifierType.Reflect: return DataManager.GetGameText("txt_Passive_Reflect");
            case ePassiveModifierType.FirstAttack: return DataManager.GetGameText("txt_Passive_FirstAttack");

            case ePassiveModifierType.Command: return DataManager.GetGameText("txt_Passive_Command");
            case ePassiveModifierType.Defend: return DataManager.GetGameText("txt_Passive_Defend");
            case ePassiveModifierType.Remove: return DataManager.GetGameText("txt_Passive_Remove");
            case ePassiveModifierType.Alert: return DataManager.GetGameText("txt_Passive_Alert");

            case ePassiveModifierType.Search: return DataManager.GetGameText("txt_Passive_Search");
            case ePassiveModifierType.Alchemy: return DataManager.GetGameText("txt_Passive_Alchemy");
            case ePassiveModifierType.Control: return DataManager.GetGameText("txt_Passive_Control");
            case ePassiveModifierType.Enhance: return DataManager.GetGameText("txt_Passive_Enhance");
        }

        return string.Empty;
    }

    public static eLanguageType GetDefaultGameLanguage()
    {
        // Both Chinese and ChineseSimplified give simplified Chinese; every language not listed,
        // including English, falls back to EN.
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Korean: return eLanguageType.KR;
            case SystemLanguage.Japanese: return eLanguageType.JA;
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified: return eLanguageType.CH_S;
            case SystemLanguage.ChineseTraditional: return eLanguageType.CH_T;
        }

        return eLanguageType.EN;
    }

    public static string GetGameLanguageName(eLanguageType lanType)
    {
        // Each name is written in its own language, so it reads the same whatever language is
        // active; an unknown value gives "#Invalid" rather than an empty string.
        switch (lanType)
        {
            case eLanguageType.KR: return "한국어";
            case eLanguageType.EN: return "English";
            case eLanguageType.JA: return "日本語";
            case eLanguageType.CH_S: return "簡體";
            case eLanguageType.CH_T: return "繁体";
        }

        return "#Invalid";
    }
}
