/*
 * Hides itself on next and hands off to _Obb's permission check.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIAccessPanel : UIBasePanel
{
	public DownloadObbExample _Obb; 

    public override void Open()
    {
    }

    public override void Close()
    {

    }

	public void OnClickNext()
	{
		gameObject.SetActive(false);
		_Obb.RequestPermissionCheck(); // 권한 체크
	}
}
