using UnityEngine;

/// <summary> 입력 관리 : 입력 막기, 월드맵 카메라 조작 대상 </summary>
public class InputManager : SBehaviourSingleton<InputManager>
{
	public eInputState	State = eInputState.NORMAL;

	private bool			_isBlockInput = false;
	private CameraSystem	_controlCamera = null;

	// 씬에 놓이면 바로 싱글톤으로 잡는다 : UIManager 의 ESC 처리가 IsNull() 로 확인한다
	void Awake()
	{
		Inst.SetBlockInput(false);
	}

	public void SetBlockInput(bool block)
	{
		_isBlockInput = block;
	}

	public bool IsBlockInput()
	{
		return _isBlockInput;
	}

	public void RegisterControlCamera(CameraSystem cameraSystem)
	{
		_controlCamera = cameraSystem;
	}

	public void ClearControlCamera()
	{
		_controlCamera = null;
	}
}
