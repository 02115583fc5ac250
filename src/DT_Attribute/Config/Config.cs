/*
 * Holds game-wide tuning values as static fields that LoadConfig fills in one pass from a
 * ConfigLoader. LoadConfig unpacks the name/value table, then reads each field by its lowercase
 * key with the getter that matches the field's type. Until LoadConfig runs, every field keeps its
 * C# default: null arrays and strings, zero numbers. So it must run before anything reads these
 * values. A missing or unconvertible scalar key leaves its field at the getter's fallback with an
 * error logged. A malformed integer list throws instead.
 */
using UnityEngine;

public class Config
{
    /// <summary>
    /// Filled from a comma-separated config value and stays null when the key is absent. An element
    /// that is not an integer makes LoadConfig throw, so every field assigned after it keeps its
    /// previous value.
    /// </summary>
    public static int[] DEFAULT_UNIT_LIST;
    public static int[] DEFAULT_CARD_LIST;

    /// <summary>
    /// The story entries come in stage/unit pairs that share a numeric suffix, three pairs in all.
    /// Each member loads from the key spelled like its name in lowercase.
    /// </summary>
    public static int ACQUIRE_STROY_UNIT_STAGE_1;

    public static int ACQUIRE_STROY_UNIT_1;

    public static int ACQUIRE_STROY_UNIT_STAGE_2;

    public static int ACQUIRE_STROY_UNIT_2;

    public static int ACQUIRE_STROY_UNIT_STAGE_3;

    public static int ACQUIRE_STROY_UNIT_3;

    /// <summary>
    /// Each hard-story reward is a stage/goods/lua triple with the same numeric suffix, four
    /// triples in all. A missing key leaves that member at 0, which looks the same as a configured
    /// 0.
    /// </summary>
    public static int ACQUIRE_HARD_STROY_REWARD_STAGE_1;
    public static int ACQUIRE_HARD_STROY_REWARD_GOODS_1;
    public static int ACQUIRE_HARD_STROY_REWARD_LUA_1;

    public static int ACQUIRE_HARD_STROY_REWARD_STAGE_2;
    public static int ACQUIRE_HARD_STROY_REWARD_GOODS_2;
    public static int ACQUIRE_HARD_STROY_REWARD_LUA_2;

    public static int ACQUIRE_HARD_STROY_REWARD_STAGE_3;
    public static int ACQUIRE_HARD_STROY_REWARD_GOODS_3;
    public static int ACQUIRE_HARD_STROY_REWARD_LUA_3;

    public static int ACQUIRE_HARD_STROY_REWARD_STAGE_4;
    public static int ACQUIRE_HARD_STROY_REWARD_GOODS_4;
    public static int ACQUIRE_HARD_STROY_REWARD_LUA_4;

    /// <summary>
    /// The maze reward follows the same maze/goods/lua layout, with no suffix.
    /// </summary>
    public static int ACQUIRE_MAZE_REWARD_MAZE;
    public static int ACQUIRE_MAZE_REWARD_GOODS;
    public static int ACQUIRE_MAZE_REWARD_LUA;

    //진형 기본 코스트
    public static int FORMATION_GOLD_COST;

    //특수 상태 이상 들 %값, 왠만하면 건들지 말아주세요.
    public static int SKILL_EFFECT_BURN_DOT_PERCENT;
    /// <summary>
    /// These percent fields are read with GetIntValue. A fractional config value such as 12.5 fails
    /// integer parsing, is logged, and becomes 0.
    /// </summary>
    public static int SKILL_EFFECT_BURN_DECREASE_DEF_PERCENT;
    public static int SKILL_EFFECT_BLEED_DOT_PERCENT;
    public static int SKILL_EFFECT_CONFUSION_DOT_PERCENT;
    public static int SKILL_EFFECT_STONE_DOT_PERCENT;
    public static int SKILL_EFFECT_FREEZE_DOT_PERCENT;
    public static int SKILL_EFFECT_FREEZE_DECREASE_ATT_PERCENT;

    //특수 상태이상 FX 리소스 이름, 리소스가 없으면 좀 비워주세요.
    public static string SKILL_EFFECT_BURN_FX;
    /// <summary>
    /// The FX names are read with GetStringValue, so an absent key gives an empty string rather
    /// than null.
    /// </summary>
    public static string SKILL_EFFECT_BLEED_FX;
    public static string SKILL_EFFECT_CONFUSION_FX;
    public static string SKILL_EFFECT_STONE_FX;
    public static string SKILL_EFFECT_FREEZE_FX;
    public static string SKILL_EFFECT_CURE_FX;
    public static string SKILL_EFFECT_ATDFUP_FX;
    public static string SKILL_EFFECT_ATUP_FX;
    public static string SKILL_EFFECT_DFUP_FX;
    public static string SKILL_EFFECT_ATDFDOWN_FX;
    public static string SKILL_EFFECT_ATDOWN_FX;
    public static string SKILL_EFFECT_DFDOWN_FX;

    //EquipSkill P , 왠만하면 건들지 말아주세요.
    public static int P_SKILL_EFFECT_PENETRATE_POWER_PERCENT;
    /// <summary>
    /// The equipment-skill values are integers as well. A bad or missing key only logs and leaves
    /// 0; the following keys still load.
    /// </summary>
    public static int P_SKILL_EFFECT_ABSORB_POWER_PERCENT;
    public static int P_SKILL_EFFECT_COUNTER_POWER_PERCENT;
    public static int P_SKILL_EFFECT_THORN_POWER_PERCENT;
    public static int P_SKILL_EFFECT_INHALE_POWER_PERCENT;
    public static int P_SKILL_EFFECT_REFLECT_POWER_PERCENT;

    //공속 최소치
    public static float ATTACK_SPEED_MIN;
    //공속 최대치
    public static float ATTACK_SPEED_MAX;

    //데미지계산식 난수 상한, 0~1 사이
    public static float DAMAGE_RANDOM_UP;
    //데미지계산식 난수 하한, 0~1 사이
    public static float DAMAGE_RANDOM_DOWN;

    //어트리뷰션 스킬에서 Heal 만 따로 증폭해준다. (버프계산을 제외한 증폭)
    public static float ATTRIBUTE_SKILL_HEAL_UP;

    //몬스터가 스킬을 사용할 확률
    public static int MONSTER_USE_SKILL_PERCENT;

    /// <summary>
    /// The default and skip delays come in text/talk pairs. All four are floats read with the
    /// invariant culture, so the config must write decimals with a dot.
    /// </summary>
    public static float STORY_DEFALUT_TEXT_DELAY;
    public static float STORY_DEFALUT_TALK_DELAY;
    public static float STORY_SKIP_TEXT_DELAY;
    public static float STORY_SKIP_TALK_DELAY;

    //어둠 상자 개방 시 필요 루아
    public static int LOCK_ROOM_CONSUME_STAMINA;
    //보물_브론즈 개방 시 필요 루아
    public static int BRONZE_TREASUREBOX_CONSUME_STAMINA;
    //보물_실버 개방 시 필요 루아
    public static int SILVER_TREASUREBOX_CONSUME_STAMINA;
    //보물_골드 개방시 필요 루아
    public static int GOLD_TREASUREBOX_CONSUME_STAMINA;

    //카드 합성시 필요 루아
    public static int CARD_COMBINATION_COST;

    /// <summary>
    /// Instances carry no state, because every field is static and set by LoadConfig.
    /// </summary>
    public Config()
    {

    }

    /// <summary>
    /// Builds a new ConfigLoader on each call, so calling it again rereads the packed resource and
    /// overwrites every field. Fields are assigned top to bottom, so an exception partway leaves
    /// the earlier ones updated and the rest untouched.
    /// </summary>
    public static void LoadConfig()
    {
        var loader = new ConfigLoader();
        // Must come before any getter. Until it runs, the loader's table is null and every getter
        // quietly returns its fallback without logging.
        loader.DeserializeLoaderFile();

        // Example: a value of 101,102,103 yields {101, 102, 103}, and spaces around elements are
        // accepted.
        DEFAULT_UNIT_LIST = loader.GetIntArray("default_unit_list");
        DEFAULT_CARD_LIST = loader.GetIntArray("default_card_list");

        // Each key string is written out by hand. Renaming a field without changing its key keeps
        // loading the old key.
        ACQUIRE_STROY_UNIT_STAGE_1 = loader.GetIntValue("acquire_stroy_unit_stage_1");
        ACQUIRE_STROY_UNIT_1 = loader.GetIntValue("acquire_stroy_unit_1");

        ACQUIRE_STROY_UNIT_STAGE_2 = loader.GetIntValue("acquire_stroy_unit_stage_2");
        ACQUIRE_STROY_UNIT_2 = loader.GetIntValue("acquire_stroy_unit_2");

        ACQUIRE_STROY_UNIT_STAGE_3 = loader.GetIntValue("acquire_stroy_unit_stage_3");
        ACQUIRE_STROY_UNIT_3 = loader.GetIntValue("acquire_stroy_unit_3");

        ACQUIRE_HARD_STROY_REWARD_STAGE_1 = loader.GetIntValue("acquire_hard_stroy_reward_stage_1");
        ACQUIRE_HARD_STROY_REWARD_GOODS_1 = loader.GetIntValue("acquire_hard_stroy_reward_goods_1");
        ACQUIRE_HARD_STROY_REWARD_LUA_1 = loader.GetIntValue("acquire_hard_stroy_reward_lua_1");

        ACQUIRE_HARD_STROY_REWARD_STAGE_2 = loader.GetIntValue("acquire_hard_stroy_reward_stage_2");
        ACQUIRE_HARD_STROY_REWARD_GOODS_2 = loader.GetIntValue("acquire_hard_stroy_reward_goods_2");
        ACQUIRE_HARD_STROY_REWARD_LUA_2 = loader.GetIntValue("acquire_hard_stroy_reward_lua_2");

        ACQUIRE_HARD_STROY_REWARD_STAGE_3 = loader.GetIntValue("acquire_hard_stroy_reward_stage_3");
        ACQUIRE_HARD_STROY_REWARD_GOODS_3 = loader.GetIntValue("acquire_hard_stroy_reward_goods_3");
        ACQUIRE_HARD_STROY_REWARD_LUA_3 = loader.GetIntValue("acquire_hard_stroy_reward_lua_3");

        ACQUIRE_HARD_STROY_REWARD_STAGE_4 = loader.GetIntValue("acquire_hard_stroy_reward_stage_4");
        ACQUIRE_HARD_STROY_REWARD_GOODS_4 = loader.GetIntValue("acquire_hard_stroy_reward_goods_4");
        ACQUIRE_HARD_STROY_REWARD_LUA_4 = loader.GetIntValue("acquire_hard_stroy_reward_lua_4");

        ACQUIRE_MAZE_REWARD_MAZE = loader.GetIntValue("acquire_maze_reward_maze");
        ACQUIRE_MAZE_REWARD_GOODS = loader.GetIntValue("acquire_maze_reward_goods");
        ACQUIRE_MAZE_REWARD_LUA = loader.GetIntValue("acquire_maze_reward_lua");

        //진형 기본 코스트
        FORMATION_GOLD_COST = loader.GetIntValue("formation_gold_cost");

        //특수 상태 이상 들 %값, 왠만하면 건들지 말아주세요.
        SKILL_EFFECT_BURN_DOT_PERCENT = loader.GetIntValue("skill_effect_burn_dot_percent");
        // Burn and freeze each load a second percent besides the damage-over-time one: a defense
        // decrease for burn and an attack decrease for freeze.
        SKILL_EFFECT_BURN_DECREASE_DEF_PERCENT = loader.GetIntValue("skill_effect_burn_decrease_def_percent");
        SKILL_EFFECT_BLEED_DOT_PERCENT = loader.GetIntValue("skill_effect_bleed_dot_percent");
        SKILL_EFFECT_CONFUSION_DOT_PERCENT = loader.GetIntValue("skill_effect_confusion_dot_percent");
        SKILL_EFFECT_STONE_DOT_PERCENT = loader.GetIntValue("skill_effect_stone_dot_percent");
        SKILL_EFFECT_FREEZE_DOT_PERCENT = loader.GetIntValue("skill_effect_freeze_dot_percent");
        SKILL_EFFECT_FREEZE_DECREASE_ATT_PERCENT = loader.GetIntValue("skill_effect_freeze_decrease_att_percent");

        //특수 상태이상 FX 리소스 이름, 리소스가 없으면 좀 비워주세요.
        SKILL_EFFECT_BURN_FX = loader.GetStringValue("skill_effect_burn_fx");
        // The remaining FX names load the same way. A missing key logs once per field and leaves
        // that name empty, so the following names still load.
        SKILL_EFFECT_BLEED_FX = loader.GetStringValue("skill_effect_bleed_fx");
        SKILL_EFFECT_CONFUSION_FX = loader.GetStringValue("skill_effect_confusion_fx");
        SKILL_EFFECT_STONE_FX = loader.GetStringValue("skill_effect_stone_fx");
        SKILL_EFFECT_FREEZE_FX = loader.GetStringValue("skill_effect_freeze_fx");
        SKILL_EFFECT_CURE_FX = loader.GetStringValue("skill_effect_cure_fx");
        SKILL_EFFECT_ATDFUP_FX = loader.GetStringValue("skill_effect_atdfup_fx");
        SKILL_EFFECT_ATUP_FX = loader.GetStringValue("skill_effect_atup_fx");
        SKILL_EFFECT_DFUP_FX = loader.GetStringValue("skill_effect_dfup_fx");
        SKILL_EFFECT_ATDFDOWN_FX = loader.GetStringValue("skill_effect_atdfdown_fx");
        SKILL_EFFECT_ATDOWN_FX = loader.GetStringValue("skill_effect_atdown_fx");
        SKILL_EFFECT_DFDOWN_FX = loader.GetStringValue("skill_effect_dfdown_fx");

        //EquipSkill P, 왠만하면 건들지 말아주세요.
        P_SKILL_EFFECT_PENETRATE_POWER_PERCENT = loader.GetIntValue("p_skill_effect_penetrate_power_percent");
        // These keys carry the P_ prefix of their fields as a lowercase p_.
        P_SKILL_EFFECT_ABSORB_POWER_PERCENT = loader.GetIntValue("p_skill_effect_absorb_power_percent");
        P_SKILL_EFFECT_COUNTER_POWER_PERCENT = loader.GetIntValue("p_skill_effect_counter_power_percent");
        P_SKILL_EFFECT_THORN_POWER_PERCENT = loader.GetIntValue("p_skill_effect_thorn_power_percent");
        P_SKILL_EFFECT_INHALE_POWER_PERCENT = loader.GetIntValue("p_skill_effect_inhale_power_percent");
        P_SKILL_EFFECT_REFLECT_POWER_PERCENT = loader.GetIntValue("p_skill_effect_reflect_power_percent");

        //공속 최소치
        ATTACK_SPEED_MIN = loader.GetFloatValue("attack_speed_min");

        //공속 최대치
        ATTACK_SPEED_MAX = loader.GetFloatValue("attack_speed_max");

        //데미지계산식 난수 상한, 0~1 사이
        DAMAGE_RANDOM_UP = loader.GetFloatValue("damage_random_up");

        //데미지계산식 난수 하한, 0~1 사이
        DAMAGE_RANDOM_DOWN = loader.GetFloatValue("damage_random_down");

        //어트리뷰션 스킬에서 Heal 만 따로 증폭해준다. (버프계산을 제외한 증폭)
        ATTRIBUTE_SKILL_HEAL_UP = loader.GetFloatValue("attribute_skill_heal_up");

        //몬스터가 스킬을 사용할 확률
        MONSTER_USE_SKILL_PERCENT = loader.GetIntValue("monster_use_skill_percent");

        // A missing delay key falls back to 0f after logging.
        STORY_DEFALUT_TEXT_DELAY = loader.GetFloatValue("story_defalut_text_delay");
        STORY_DEFALUT_TALK_DELAY = loader.GetFloatValue("story_defalut_talk_delay");
        STORY_SKIP_TEXT_DELAY = loader.GetFloatValue("story_skip_text_delay");
        STORY_SKIP_TALK_DELAY = loader.GetFloatValue("story_skip_talk_delay");

        //어둠 상자 개방 시 필요 루아
        LOCK_ROOM_CONSUME_STAMINA = loader.GetIntValue("lock_room_consume_stamina");
        //보물_브론즈 개방 시 필요 루아
        BRONZE_TREASUREBOX_CONSUME_STAMINA = loader.GetIntValue("bronze_treasurebox_consume_stamina");
        //보물_실버 개방 시 필요 루아
        SILVER_TREASUREBOX_CONSUME_STAMINA = loader.GetIntValue("silver_treasurebox_consume_stamina");
        //보물_골드 개방시 필요 루아
        GOLD_TREASUREBOX_CONSUME_STAMINA = loader.GetIntValue("gold_treasurebox_consume_stamina");
        //카드 합성시 필요 루아
        CARD_COMBINATION_COST = loader.GetIntValue("card_combination_cost");
    }
}
