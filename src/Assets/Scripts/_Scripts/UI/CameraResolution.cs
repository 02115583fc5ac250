/*
 * Fits the attached camera's viewport to a fixed target aspect, with bars left and right on wider
 * screens and top and bottom on taller ones. Story mode uses the wider target width, and Start
 * applies the stored mode once.
 */
using UnityEngine;

/// <summary> 화면 비율에 맞게 카메라 영역 설정 (스토리 모드는 넓은 화면) </summary>
public class CameraResolution : MonoBehaviour
{
	private Camera	_camera;
	private bool	_isStoryMode = false;

	void Start()
	{
		SetStoryMode(_isStoryMode);
	}

	public void SetStoryMode(bool isStoryMode)
	{
		_isStoryMode = isStoryMode;

		if (null == _camera)
			_camera = GetComponent<Camera>();
		if (null == _camera || Screen.width <= 0 || Screen.height <= 0)
			return;

		float width = isStoryMode ? GameScreen.WIDTH2 : GameScreen.WIDTH;
		float targetAspect = width / GameScreen.HEIGHT;
		float screenAspect = (float)Screen.width / Screen.height;

		// Example: a target aspect of 1.5 on a 2.0 screen gives w = 0.75 and a rect starting at x
		// = 0.125.
		if (screenAspect > targetAspect)
		{
			// 좌우 여백
			float w = targetAspect / screenAspect;
			_camera.rect = new Rect((1f - w) * 0.5f, 0f, w, 1f);
		}
		else
		{
			// 상하 여백
			float h = screenAspect / targetAspect;
			_camera.rect = new Rect(0f, (1f - h) * 0.5f, 1f, h);
		}
	}
}
