// Stand-in for NGUI 3.x UIPanel: keeps alpha, depth and sortingOrder. Nothing is clipped (nothing renders), so
// IsVisible is true unless the panel is transparent, as NGUI's unclipped panel answers.
using UnityEngine;

public class UIPanel : UIRect
{
	[HideInInspector][SerializeField] float mAlpha = 1f;
	[HideInInspector][SerializeField] int mDepth = 0;
	[HideInInspector][SerializeField] int mSortingOrder = 0;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public int sortingOrder
	{
		get { return mSortingOrder; }
		set { mSortingOrder = value; }
	}

	public bool IsVisible(Vector3 worldPos)
	{
		return mAlpha >= 0.001f;
	}
}
