/*
 * Scrolls the credit text upward at _Speed units per second until _TotalDistance is used up, then
 * closes through the same path as the close button and escape key. _TotalDistance counts down in
 * place: speed 100 with distance 1000 closes after about 10 seconds.
 */
using UnityEngine;

public class UICreditPanel : UIBasePanel
{
	// UI
	public GameObject	_CreditTextNode;

	public float		_Speed;
	public float		_TotalDistance;
	public System.Action	_endAction;

	public override void Open()
	{
		// Open clears the end action, so SetEndAction must be called after Open.
		_endAction = null;
	}
	
	public override void Close()
	{
		
	}

	public void SetEndAction(System.Action endAction)
	{
		_endAction = endAction;
	}

	private void Update()
	{
		Vector3 pos = _CreditTextNode.transform.localPosition;
		float move = _Speed * Time.deltaTime;
		pos.y += move;
		_TotalDistance -= move;

		if (_TotalDistance < 0.0f)
		{
			OnClickClose();
		}

		_CreditTextNode.transform.localPosition = pos;
	}

	public void OnClickClose()
	{
		// The panel closes before the end action runs.
		UIManager.Inst.CloseRootEventPanel();

		if (_endAction != null)
		{
			_endAction();
		}
	}

	public override bool ProcessEscapeEvent()
	{
		OnClickClose();
		return true;
	}
}
