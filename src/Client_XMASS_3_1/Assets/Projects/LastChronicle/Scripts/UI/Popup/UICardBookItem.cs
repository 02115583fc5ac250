/*
 * Holds the inspector-wired parts of one card book row; UICardBookPanel fills them from data,
 * matches clicks back to the row and uses _CardBookId to find its DTCardBook.
 */
using UnityEngine;

public class UICardBookItem : MonoBehaviour
{
	public GameObject	_DefaultBtnNode;
	public GameObject	_FinishBtnNode;

	public GameObject	_LuaAcquireEffect;

	public Animation	_CompleteAnim;

	public UILabel		_NameLabel;
	public UISprite[]	_CardIconList = new UISprite[DTCardBook.MAX_CARD_COUNT];
	public UISprite		_RewardLuaIcon;
	public UILabel		_RewardLuaCountLabel;
	public UISprite		_CompleteBtnIcon;
	public UILabel		_CompleteBtnTextLabel;
	public BoxCollider	_CompleteBtnCollider;

	public UIAction		_ClickUIAction;

	// data
	public int			_CardBookId;
}
