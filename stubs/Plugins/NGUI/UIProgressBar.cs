// Stand-in for NGUI 3.x UIProgressBar and UIScrollBar: value (0..1, snapped to numberOfSteps as NGUI reads it).
using UnityEngine;

public class UIProgressBar : UIWidgetContainer
{
	[HideInInspector][SerializeField] protected float mValue = 1f;
	public int numberOfSteps = 0;

	public float value
	{
		get
		{
			if (numberOfSteps > 1)
				return (float)System.Math.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return mValue;
		}
		set { mValue = Mathf.Clamp01(value); }
	}
}

public class UIScrollBar : UIProgressBar
{
}
