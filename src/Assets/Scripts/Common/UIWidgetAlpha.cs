/*
 * Every frame, including in the editor, copies the alpha field onto this object's UIWidget, if one
 * exists.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class UIWidgetAlpha : MonoBehaviour 
{
    public float alpha;
    UIWidget _widget;
	// Use this for initialization
	void Awake () 
    {
        _widget = GetComponent<UIWidget>();
	}
	void Update()
    {
        if (_widget != null)
            _widget.alpha = alpha;
    }
}
