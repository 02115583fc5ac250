// Stand-in for NGUI 3.x UICamera: only UICamera.mainCamera, the Camera of the UICamera most recently enabled and
// not destroyed (the scene's UI root camera; the scene builders put a UICamera on it). No input is processed.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static List<UICamera> _list = new List<UICamera>();

	public static Camera mainCamera
	{
		get
		{
			for (int i = _list.Count - 1; i >= 0; --i)
			{
				if (_list[i] != null)
					return _list[i].GetComponent<Camera>();
			}
			return null;
		}
	}

	void OnEnable()
	{
		_list.Remove(this);
		_list.Add(this);
	}

	void OnDestroy()
	{
		_list.Remove(this);
	}
}
