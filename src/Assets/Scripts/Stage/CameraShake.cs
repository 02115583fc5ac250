/*
 * Shakes this transform's local position at random, within ±amount on x and y, for a set time,
 * then puts it back.
 */
using UnityEngine;

/// <summary> 카메라 흔들기 : transform 의 localPosition 을 흔들고 원위치 </summary>
public class CameraShake : MonoBehaviour
{
    private Vector3     _originPos;
    private float       _shakeAmount;
    private float       _leftTime = 0f;

    public void PlayCameraShake(float shakeAmount, float duration)
    {
        // 흔드는 중이 아니면 원위치 기억
        if (_leftTime <= 0f)
        {
            // The origin is recorded only when idle, so restarting mid-shake does not save a
            // shaken position as home.
            _originPos = transform.localPosition;
        }

        _shakeAmount = shakeAmount;
        _leftTime = duration;

        // A zero or negative duration ends any shake at once.
        if (_leftTime <= 0f)
        {
            transform.localPosition = _originPos;
        }
    }

    void Update()
    {
        if (_leftTime <= 0f)
        {
            return;
        }

        _leftTime -= Time.deltaTime;
        if (_leftTime <= 0f)
        {
            transform.localPosition = _originPos;
            return;
        }

        Vector3 pos = _originPos;
        pos.x += Random.Range(-1f, 1f) * _shakeAmount;
        pos.y += Random.Range(-1f, 1f) * _shakeAmount;
        transform.localPosition = pos;
    }
}
