/*
 * Holds inspector-set widgets for one property entry: open and closed icons and labels, a guide
 * arrow, a click action, animations, effects and an active flag, with no behaviour of its own.
 */
using UnityEngine;

public class UIUnitPropertyItem : MonoBehaviour
{
	// open
	public UISprite _PropOpenIcon;
	public UISprite _PropCloseIcon;
	public UISprite _PropOpenMasterIcon;

	public GameObject _PropLabelNode;
	public UILabel _PropNameLabel;
	public UILabel _PropLevelLabel;

	// close
	public GameObject _PropCloseLabelNode;
	public UILabel _PropCloseNameLabel;
	public UILabel _PropCloseLevelLabel;

	// guide
	public UISprite _PropNextGuideArrowImg;

	public UIAction _UIAction;
	public Animation _OpenAnim;
	public Animation _ClickAnim;

	public GameObject _OpenEffect;
	public GameObject _OpenEffect2;

	public bool _IsActive;
}
