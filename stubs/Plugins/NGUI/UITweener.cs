// Stand-in for NGUI 3.x UITweener, TweenAlpha and TweenPosition (style Once, linear): while enabled a tween runs
// from `from` to `to` over `duration` seconds in Update (unscaled time by default, as NGUI's ignoreTimeScale),
// then disables itself. PlayForward enables it; ResetToBeginning puts it back at `from`.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public float delay = 0f;
	public float duration = 1f;
	public bool ignoreTimeScale = true;

	bool mStarted = false;
	float mStartTime = 0f;
	float mFactor = 0f;

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;

		if (!mStarted)
		{
			delta = 0f;
			mStarted = true;
			mStartTime = time + delay;
		}
		if (time < mStartTime)
			return;

		mFactor += (duration == 0f) ? 1f : delta / duration;
		if (duration == 0f || mFactor > 1f)
		{
			mFactor = Mathf.Clamp01(mFactor);
			OnUpdate(mFactor);
			// No onFinished callbacks run here; NGUI's tween raises them when it ends.
			enabled = false;
		}
		else
			OnUpdate(mFactor);
	}

	public void PlayForward()
	{
		if (!enabled)
		{
			enabled = true;
			mStarted = false;
		}
		Update();
	}

	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = 0f;
		OnUpdate(mFactor);
	}

	protected abstract void OnUpdate(float factor);
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	protected override void OnUpdate(float factor)
	{
		UIRect rect = GetComponent<UIRect>();
		if (rect == null)
			rect = GetComponent<UIWidget>();
		if (rect != null)
			rect.alpha = Mathf.Lerp(from, to, factor);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}
