/*
 * Runs a story sequence as typewriter dialogue. PlayProlog stores an inclusive range of story IDs
 * and the end callback, sets the delays from the story speed option, then starts playStory.
 * playStory plays each entry's BGM and image, runs playSpeak, and pauses between entries. The
 * callback gets false when the range runs out, and true when the four skip buttons are pressed in
 * order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIIntroPanel : UIBasePanel
{
	public UILabel		_NameLabel;
	public UILabel		_TalkLabel;
	public UITexture	_EventTexture;
	
	int					_storyStartID;
	int					_storyEndID;
	System.Action<bool>	_onEndAction;
	float				_textDelay;
	float				_talkDelay;
	int					_skipNum = 0;

	public override void Open()
	{

	}

	public override void Close()
	{

	}

    void applyStorySpeedOption()
    {
        GameOption.OptionData opt = GameOption.Inst.GetOptionData();
        // Speed 3 leaves the delays unchanged, and each step away from 3 changes them by 25%. For
        // example, speed 5 gives (5-3)*0.25 = 0.5, which halves the delay, and speed 1 gives -0.5,
        // which makes it 1.5 times as long.
        _textDelay -= _textDelay * ((opt.storySpeed - 3) * 0.25f);
        _talkDelay -= _talkDelay * ((opt.storySpeed - 3) * 0.25f);
    }

	public void PlayProlog(int storyStartID, int storyEndID, System.Action<bool> endAction)
	{
        SBehaviourSingleton<InputManager>.Inst.State = eInputState.NORMAL;

		_storyStartID		= storyStartID;
		_storyEndID			= storyEndID;
		_onEndAction		= endAction;

		// The delays are reset to the defaults before scaling, so repeated PlayProlog calls do not
		// stack the speed option.
		_textDelay = Config.STORY_DEFALUT_TEXT_DELAY;
		_talkDelay = Config.STORY_DEFALUT_TALK_DELAY;

        applyStorySpeedOption();

		SBehaviourSingleton<SoundManager>.Inst.StopBGM();

		StartCoroutine(playStory());
	}

	public void SetEndAction(System.Action<bool> onEndAction)
	{
		_onEndAction		= onEndAction;
	}

	IEnumerator playStory()
	{
		for (int storyIndex = _storyStartID; storyIndex <= _storyEndID; ++storyIndex)
		{
			// An ID with no story entry is skipped, with no text shown and no pause.
			DTStory dtStory		= DataManager.GetDTStory(storyIndex);
			if (null == dtStory)
				continue;

			// The string "0" means no change, so the current BGM or event image carries over from
			// an earlier entry.
			if ("0" != dtStory.EventBGM)
			{
				DTSound dtSound = DataManager.GetDTSound(dtStory.EventBGM);
				if (null != dtSound)
				{
					SBehaviourSingleton<SoundManager>.Inst.PlayBGM(dtSound.SID);
				}
			}

			if ("0" != dtStory.EventTexture)
			{
				_EventTexture.gameObject.SetActive(true);
				_EventTexture.mainTexture = Resources.Load(string.Format("Textures/event/{0}", dtStory.EventTexture)) as Texture2D;
			}

			yield return StartCoroutine(playSpeak(dtStory));

			float delay = 0f;

			while(delay < _talkDelay)
			{
				delay += Time.deltaTime;
				yield return null;
			}
		}

		if (null != _onEndAction)
			_onEndAction(false);
	}

	IEnumerator playSpeak(DTStory dtStory)
	{
		if ("0" != dtStory.SpeakerName)
			_NameLabel.text		= dtStory.SpeakerName;
		else
			_NameLabel.text		= string.Empty;

		_TalkLabel.text			= string.Empty;
		
		string speechText		= string.Empty;

		float delay				= 0f;
		for (int talkIndex = 0; talkIndex < dtStory.Script.Length; ++talkIndex)
		{
			speechText			+= dtStory.Script[talkIndex];
			_TalkLabel.text		= speechText;

			// Spaces are shown without waiting, so only visible characters take time.
			if (' ' == dtStory.Script[talkIndex])
				continue;

			while(delay < _textDelay)
			{
				delay += Time.deltaTime;
				yield return null;
			}

			// Subtracting instead of zeroing carries leftover time forward. With a 0.05 delay and
			// a 0.12 s frame, delay drops to 0.07, so the next character also appears without
			// waiting.
			delay				-= _textDelay;
		}
	}
	
	public void OnClickSkip1()
	{
		_skipNum = 1;
	}
	
	public void OnClickSkip2()
	{
		// Each skip step only advances from the step before it. A press out of order drops the
		// counter back to 0, so the taps must be 1, 2, 3, 4.
		if( _skipNum == 1 )
		{
			_skipNum = 2;
		}
		else
		{
			_skipNum = 0;
		}
	}
	
	public void OnClickSkip3()
	{
		if( _skipNum == 2 )
		{
			_skipNum = 3;
		}
		else
		{
			_skipNum = 0;
		}
	}
	
	public void OnClickSkip4()
	{
		if( _skipNum == 3 )
		{
			if (null != _onEndAction)
				_onEndAction(true);
		}
		else
		{
			_skipNum = 0;
		}
	}
}
