// Stand-in for Google's OBB downloader sample script (DownloadObbExample). The game holds everything in one
// package here, so the permission check is logged and the game carries on.
using UnityEngine;

public class DownloadObbExample : MonoBehaviour
{
	public void RequestPermissionCheck()
	{
		Debug.Log("[OBB] RequestPermissionCheck: nothing to download");
	}
}
