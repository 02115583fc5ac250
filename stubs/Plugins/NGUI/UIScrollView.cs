// Stand-in for NGUI 3.x UIScrollView: its panel (on the same object, as NGUI requires) and ResetPosition.
// No drag reaches NGUI here, so the view never leaves its start position and ResetPosition has nothing to undo.
using UnityEngine;

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	public UIPanel panel
	{
		get
		{
			UIPanel p = GetComponent<UIPanel>();
			if (p == null)
				p = gameObject.AddComponent<UIPanel>();
			return p;
		}
	}

	public void ResetPosition()
	{
	}
}
