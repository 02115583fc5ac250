/*
 * Shows one shared, pooled text tooltip at a point or over a widget, and shifts it horizontally so
 * the label stays on screen. Hide clears the text and returns the object to the pool.
 */
using UnityEngine;

public class UITextTooltip : MonoBehaviour {
	
	public UILabel		_TextLabel;
	
	// internal
	private PoolObject		_poolObject;
	
	//------------------------------------------------------------------------//
	
	//------------------------------------------------------------------------//
	private static UITextTooltip	_instance = null;
	private void Awake()
	{
		_poolObject = GetComponent<PoolObject>();
	}
	
	public static void Show( UIWidget ownerWidget, string text )
	{
		Show( ownerWidget.transform.position, text );
	}
	
	public static void Show( Vector3 pos, string text )
	{
		if ( null == _instance )
		{
			_instance = SBehaviourSingleton<PoolManager>.Inst.Pop( "prefabs/ui/UITextTooltip", SBehaviourSingleton<UIManager>.Inst.UI_Root ).GetComponent<UITextTooltip>();
			_instance._poolObject = _instance.GetComponent<PoolObject>();
		}
		
		_instance.transform.position = pos;
		
		_instance._TextLabel.text = text;
		
		float minX = _instance.transform.localPosition.x - _instance._TextLabel.width / 2.0f - 20.0f;
		float maxX = _instance.transform.localPosition.x + _instance._TextLabel.width / 2.0f + 20.0f;
		// The label is clamped with a 20 margin. With a screen width of 720, a label width of 200
		// and x -300, minX is -420, which is below -360, so x becomes -360 + 100 + 20 = -240.
		if ( minX < -GameScreen.WIDTH / 2.0f )
		{
			Vector3 localPosition = _instance.transform.localPosition;
			localPosition.x = -GameScreen.WIDTH / 2.0f + _instance._TextLabel.width / 2.0f + 20.0f;
			_instance.transform.localPosition = localPosition;
		}
		else if ( GameScreen.WIDTH / 2.0f < maxX )
		{
			Vector3 localPosition = _instance.transform.localPosition;
			localPosition.x = GameScreen.WIDTH / 2.0f - _instance._TextLabel.width / 2.0f - 20.0f;
			_instance.transform.localPosition = localPosition;
		}
	}
	
	public static void Hide()
	{
		if ( null != _instance )
		{
			// The text is cleared before the object goes back to the pool, so a reused tooltip
			// does not show old text.
			_instance._TextLabel.text = string.Empty;
			
			_instance._poolObject.Return();
		}
		_instance = null;
	}
}
