using UnityEngine;

/// <summary> 월드맵 카메라 </summary>
public class CameraSystem : MonoBehaviour
{
	[System.Serializable]
	public class CameraSetting
	{
		public float orthographicSizeMin = 3f;		// 줌인 최소 크기
	}

	public Camera			_TargetCamera;
	public CameraSetting	_CameraSetting = new CameraSetting();

	private bool			_isInputBlock = false;

	/// <summary> 월드 좌표로 카메라 이동 </summary>
	public void MoveCameraWorld(Vector3 worldPos)
	{
		if (null == _TargetCamera)
			return;

		Transform camTrans = _TargetCamera.transform;
		Vector3 pos = camTrans.position;
		pos.x = worldPos.x;
		pos.y = worldPos.y;
		camTrans.position = pos;
	}

	/// <summary> 드래그/줌 입력 막기 </summary>
	public void SetInputBlock(bool block)
	{
		_isInputBlock = block;
	}
}
