/*
 * Shows five cards from an acquired package with an animation, then closes itself. Open reads the
 * user's acquired package card list, fills one holder per card from the skill card table, and
 * starts a coroutine. The coroutine plays the animation and closes the root event panel once the
 * clip's length has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIGetCardPanel : UIBasePanel
{
	public const int VISIBLE_CARD_IMAGE_COUNT = 5;

	[System.Serializable]
	public struct SkillCardHolder
	{
		public UITexture		cardImg;
		public UISprite			cardFrame;
		public UILabel			cardNameLabel;
		public UISprite			attributeIcon;
	}

	public Animation			_Anim;
	public SkillCardHolder[]	_SkillCardHolderList							= new SkillCardHolder[VISIBLE_CARD_IMAGE_COUNT];

	public override void Open()
	{
		List<int> cardList												= World.Inst.GetUser().GetAcquirePakageCardList();
		// Any count other than exactly five skips the sound, the fill and the animation, so the
		// automatic close never runs.
		if(cardList.Count != VISIBLE_CARD_IMAGE_COUNT)
			return;

		SBehaviourSingleton<SoundManager>.Inst.PlaySound("UI_GetItem");

		for(int ii = 0; ii < VISIBLE_CARD_IMAGE_COUNT; ++ii)
		{
			DTSkillCard cardData										= DataManager.GetDTSkillCard(cardList[ii]);

			_SkillCardHolderList[ii].cardImg.mainTexture				= SBehaviourSingleton<GameManager>.Inst.LoadSkillCardTexure(cardData.CardImage);
			_SkillCardHolderList[ii].cardFrame.spriteName				= ContentsHelper.GetCardFrame(cardData.CardRankType);
			_SkillCardHolderList[ii].cardNameLabel.text					= cardData.CardName;
			_SkillCardHolderList[ii].attributeIcon.spriteName			= ContentsHelper.GetAttributeIcon(cardData.Attribute);
		}

		StartCoroutine(playAnim());
	}

	public override void Close()
	{
	}

	IEnumerator playAnim()
	{
		_Anim.Play();

		// Waiting the clip's length means the panel closes when the animation finishes.
		yield return new WaitForSeconds(_Anim.clip.length);

		SBehaviourSingleton<UIManager>.Inst.CloseRootEventPanel();
	}
}
