// 업적 이벤트 정보 (Achievement.AchievementEventHandler 로 전달)
public class AchievementEventInfo
{
	public eAchievementType EventType;
	public int Param;		// 진행값 / 갱신량
	public int SubParam;

	public AchievementEventInfo(eAchievementType type, int param = 0, int subParam = 0)
	{
		EventType = type;
		Param = param;
		SubParam = subParam;
	}
}
