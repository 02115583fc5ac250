/*
 * Moves its object in a straight line to a target at the constant speed that makes the trip last
 * _MoveDuration seconds, or 1 second when that is not positive; Update does nothing before Init.
 */
using UnityEngine;

public class UIGearDisassembleEffect : MonoBehaviour 
{
	private bool _isInit = false;

	private Vector3 _targetPos;
	private Transform _cachedTran;
	private float _moveSpeed = 0.0f;

	public float		_MoveDuration = 1.0f;

	public void Init(Vector3 startPos, Vector3 targetPos)
	{
		_cachedTran = GetComponent<Transform>();
		_cachedTran.position = startPos;
		_isInit = true;
		_targetPos = targetPos;

		float dist = Vector3.Distance(_targetPos, _cachedTran.position);

		if(0.0f < _MoveDuration)
		{
			_moveSpeed = dist/_MoveDuration;
		}
		else
		{
			float DefaultDurationTime = 1.0f;
			_moveSpeed = dist/DefaultDurationTime;
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if(_isInit == false)
			return;

		Vector3 direction = _targetPos - _cachedTran.position;
		Vector3 moveVec = direction.normalized;
		moveVec = (moveVec * _moveSpeed) * Time.deltaTime;

		// Snaps to the target when this frame's step would reach or pass it, such as 0.3 left with
		// a 0.5 step, so it never overshoots; zero speed snaps at once.
		if(_moveSpeed <= 0 || direction.magnitude <= moveVec.magnitude)
		{
			transform.position = _targetPos;
		}
		else
		{
			transform.position += moveVec;
		}
	}
}
