// UI 관련 enum.

public enum UIEventCmd
{
	LoginOk,
	LoginFail,
	SaveFileFromCloudOk,
	SaveFileFromCloudFail,
	LoadFileFromCloudOk,
	LoadFileFromCloudFail,
	FormationLevelup,
	AcquireUnit,
	AcquireCard,
	AcquireGear,
	ChangeAchievement,
	CompleteAchievement,
	CompleteCardBook,
	ExploreComplete,
	BuyGoods,
	BuyGoodsFail,
}

/// <summary>
/// Show shows _OkCancelNode for OkCancel and _ConfirmNode for Confirm.
/// </summary>
public enum eConfirmType
{
	Confirm,
	OkCancel,
}

public enum eInputState
{
	NORMAL,
}

// UIGetUnitPanel 은 이 값을 유닛 데이터 ID 로 읽는다 (Prolog = 1 번 유닛)
public enum eGetUnitUIType
{
	Prolog = 1,
}

// UIConfirm.cs 의 using Constants; 용 (비어 있음)
namespace Constants
{
}
