// 로그 출력. "[Module] text" 형식으로 UnityEngine.Debug 에 남긴다.

public enum LogModule
{
	Data,
	LocalText,
	User,
	Unit,
	UIFormation,
	SkillCard,
	Skill,
	PassiveSkill,
	Combo,
	CardBook,
	Gear,
	Item,
	Shop,
	Achievement,
	Stage,
	Dungeon,
	Monster,
	MonsterTest,
	Effect,
	Sound,
	UIAction,
	UIMain,
	UIMainCard,
}

public static class Log
{
	public static void Debug(LogModule module, string format, params object[] args)
	{
		UnityEngine.Debug.Log(makeText(module, format, args));
	}

	public static void Error(LogModule module, string format, params object[] args)
	{
		UnityEngine.Debug.LogError(makeText(module, format, args));
	}

	// 종료 시 호출. 쌓아 둔 로그가 없으니 할 일이 없다.
	public static void Clear()
	{
	}

	static string makeText(LogModule module, string format, object[] args)
	{
		string text = (args == null || args.Length == 0) ? format : string.Format(format, args);
		return string.Format("[{0}] {1}", module, text);
	}
}
