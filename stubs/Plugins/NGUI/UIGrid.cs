// Stand-in for NGUI 3.x UIWidgetContainer and UIGrid (horizontal arrangement): setting repositionNow lays the
// active children out on the grid's next Update, child i at (cellWidth * column, -cellHeight * row), a new row
// every maxPerLine children (0 = one row), keeping each child's z.
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour
{
}

public class UIGrid : UIWidgetContainer
{
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;

	bool _reposition;

	public bool repositionNow
	{
		// Unlike NGUI's setter, this does not enable the grid.
		set { if (value) _reposition = true; }
	}

	void Update()
	{
		if (_reposition)
		{
			_reposition = false;
			Reposition();
		}
	}

	void Reposition()
	{
		int x = 0;
		int y = 0;
		for (int i = 0; i < transform.childCount; ++i)
		{
			Transform t = transform.GetChild(i);
			if (!t.gameObject.activeSelf)
				continue;
			t.localPosition = new Vector3(cellWidth * x, cellHeight * -y, t.localPosition.z);
			if (++x >= maxPerLine && maxPerLine > 0)
			{
				x = 0;
				++y;
			}
		}
	}
}
