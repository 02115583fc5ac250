/*
 * Plays an epilogue: a run of story rows shown as typed dialogue with Spine speakers, then a
 * fading three-part ending text. PlayEpliogue stores the ID range and callback, scales the delays
 * by the story speed option, builds one hidden speaker instance per distinct prefab, stops the BGM
 * and starts playStory. playStory sends each row through playSpeak and each ending text through
 * playEnding, then invokes the end action. OnClickPass sets the shared _isPass flag, which the
 * typing loop and the wait after each dialogue read and clear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class UIEpiloguePanel : UIBasePanel
{
	/// <summary>
	/// Serialized so both holders can be wired in the inspector; as a struct it is copied when
	/// playSpeak picks one, but its fields are references, so writes through the copy reach the
	/// real objects.
	/// </summary>
	[System.Serializable]
	public struct DialogHolder
	{
		public GameObject	holder;
		public Transform	speakerSpineNode;
		public UILabel		nameLabel;
		public UILabel		talkLabel;
		public GameObject	nextIconNode;
	}

	/// <summary>
	/// Pairs a spawned speaker instance with the SkeletonAnimation on its "root" child, so skins
	/// can be changed without searching again.
	/// </summary>
	public class SpeakerPrefabInfo
	{
		public GameObject obj;
		public SkeletonAnimation skeletonAnimation;
	}

	public UITexture	_EventTexture;
	public DialogHolder	_LeftDialog;
	public DialogHolder	_RightDialog;
	public GameObject	_LogNode;

	public GameObject		_EndingNode;
	public UILabel			_EndingLabel;
	public UnityEngine.Animation		_FinAnim;

	// 시작, 끝 스토리 ID 
	int					_storyStartID;
	int					_storyEndID;
	System.Action		_onEndAction;

	float				_textDelay;		// 글자 출력 진행 넘김 딜레이
	float				_talkDelay;		// 다이얼로그 진행 넘김 딜레이
	/// <summary>
	/// Skip request set by OnClickPass; playStory clears it before each row and the loops clear it
	/// when they act on it, so one click skips one step.
	/// </summary>
	bool				_isPass = false;

	// key: Prefab path
	Dictionary<string, SpeakerPrefabInfo> _createSpinePrefabList = new Dictionary<string, SpeakerPrefabInfo>();

	public override void Open()
	{

	}
	
	public override void Close()
	{
		
	}

	// 옵션 스토리 설정 배속 값을 결과치에 반영
	void applyStorySpeedOption()
	{
		// Scales the current delays in place, so it must run right after they are reset to the
		// defaults; a second call would compound. The factor is 1 - (storySpeed - 3) * 0.25: speed
		// 3 keeps 1.0, speed 1 gives 1.5 and speed 5 gives 0.5, so a 0.1 s text delay becomes 0.15
		// s or 0.05 s.
		GameOption.OptionData optionData = GameOption.Inst.GetOptionData ();

		// 3배속일때 normal, 2배속 때 normal * 0.75, 1배속 normal * 0.5 
		// 4배속 normal  * 1.25
		// 5배속 normal * 1.5
		_textDelay = _textDelay - (_textDelay * ((optionData.storySpeed - 3) * 0.25f));
		_talkDelay = _talkDelay - (_talkDelay * ((optionData.storySpeed - 3) * 0.25f));
	}

	/// <summary>
	/// The order matters: delays are reset before scaling, and speakers are built before playStory
	/// looks them up by prefab path.
	/// </summary>
	public void PlayEpliogue(int storyStartID, int storyEndID, System.Action endAction)
	{
		_storyStartID = storyStartID;
		_storyEndID = storyEndID;
		_isPass = false;
		_onEndAction = endAction;

		_textDelay = Config.STORY_DEFALUT_TEXT_DELAY;
		_talkDelay = Config.STORY_DEFALUT_TALK_DELAY;
		applyStorySpeedOption ();

		createSpinePrefab ();

		SoundManager.Inst.StopBGM();

		_LogNode.SetActive(true);
		_EndingNode.SetActive(false);

		StartCoroutine(playStory());
	}

	void createSpinePrefab()
	{
		_createSpinePrefabList.Clear ();
		// Walks the same ID range as playStory, so every speaker path a row uses gets an entry;
		// missing rows and "0" (no speaker) are skipped, and a repeated path reuses the first
		// instance.
		for (int i = _storyStartID; i <= _storyEndID; ++i) 
		{
			DTStory dt = DataManager.GetDTStory (i);
			if (dt == null)
			{
				continue;
			}

			if ("0" == dt.SpeakerPrefab)
			{
				continue;
			}

			if (_createSpinePrefabList.ContainsKey (dt.SpeakerPrefab) == true)
			{
				continue;
			}

			// Loads from Resources under character/, parents the copy under this panel and takes
			// the SkeletonAnimation from its child named "root", which the prefab must have.
			GameObject obj = Resources.Load<GameObject>(string.Format("character/{0}", dt.SpeakerPrefab));
			GameObject create = GameObjectHelper.AddChild(transform, obj);
			SkeletonAnimation skeletonAnimation = create.transform.FindChild("root").GetComponent<SkeletonAnimation>();

			SpeakerPrefabInfo info = new SpeakerPrefabInfo();
			info.obj = create;
			info.skeletonAnimation = skeletonAnimation;

			// Moves the copy onto this panel's layer so it renders with the panel, then hides it
			// until its row plays.
			GameObjectHelper.ChangeLayers (create, gameObject.layer);

			_createSpinePrefabList.Add (dt.SpeakerPrefab, info);
			create.SetActive (false);
		}
	}

	IEnumerator playStory()
	{
		for (int i = _storyStartID; i <= _storyEndID; ++i) 
		{
			DTStory dtStory = DataManager.GetDTStory (i);
			if (dtStory == null)
			{
				continue;
			}

			// 배경 음악
			if ("0" != dtStory.EventBGM)
			{
				// EventBGM is a sound table key; if no sound row matches, the BGM is left
				// unchanged.
				DTSound dtSound = DataManager.GetDTSound (dtStory.EventBGM);
				if (dtSound != null)
				{
					SoundManager.Inst.PlayBGM (dtSound.SID);
				}
			}

			// 이벤트 텍스쳐
			_EventTexture.gameObject.SetActive(false);

			// 캐릭터
			if ("0" != dtStory.SpeakerPrefab)
			{
				// The key exists because createSpinePrefab covered this ID range. Any location
				// other than Left uses the right node, and position and scale are reset after
				// reparenting so the speaker sits at the node's origin at unit scale.
				_createSpinePrefabList[dtStory.SpeakerPrefab].obj.SetActive(true);

				if (dtStory.SpeakerLocation == eStorySpeakerLocation.Left)
				{
					_createSpinePrefabList[dtStory.SpeakerPrefab].obj.transform.SetParent(_LeftDialog.speakerSpineNode);
				}
				else
				{
					_createSpinePrefabList[dtStory.SpeakerPrefab].obj.transform.SetParent(_RightDialog.speakerSpineNode);
				}

				_createSpinePrefabList[dtStory.SpeakerPrefab].obj.transform.localPosition = Vector3.zero;
				_createSpinePrefabList[dtStory.SpeakerPrefab].obj.transform.localScale = Vector3.one;

				// SpeakerEmotion names a skin; "0" falls back to the "idle" skin.
				if ("0" != dtStory.SpeakerEmotion)
				{
					_createSpinePrefabList[dtStory.SpeakerPrefab].skeletonAnimation.skeleton.SetSkin(dtStory.SpeakerEmotion);
				}
				else
				{
					_createSpinePrefabList[dtStory.SpeakerPrefab].skeletonAnimation.skeleton.SetSkin("idle");
				}
			}

			// 텍스쳐
			if ("0" != dtStory.EventTexture)
			{
				_EventTexture.gameObject.SetActive(true);
				// Loaded from Resources under Textures/event/; rows whose EventTexture is "0" keep
				// it hidden because it was switched off at the top of the row.
				_EventTexture.mainTexture = Resources.Load(string.Format("Textures/event/{0}", dtStory.EventTexture)) as Texture2D;
			}

			// Cleared here so a click made between rows does not skip the next line's typing.
			_isPass = false;
			// 대화
			yield return StartCoroutine(playSpeak(dtStory));

			// 대화후 잠시 기다리기
			float delay = 0.0f;
			while (delay < _talkDelay)
			{
				if (_isPass == true)
				{
					// 패스는 위에 키이벤트에서 처리
					_isPass = false;
					break;
				}
				yield return null;
			}

			// 대사창 텍스쳐, 라벨 날리기
			_LeftDialog.holder.SetActive(false);
			_RightDialog.holder.SetActive(false);

			// 캐릭터 스파인
			if ("0" != dtStory.SpeakerPrefab)
			{
				_createSpinePrefabList[dtStory.SpeakerPrefab].obj.SetActive(false);
			}
		}

		// 페이드 인
		EffectManager.Inst.PlayUIEffect("ui/fadeinout_white", Vector3.zero);
		// The log node is swapped for the ending node half a second after the white fade starts.
		yield return new WaitForSeconds(0.5f);

		_LogNode.SetActive (false);
		_EventTexture.gameObject.SetActive (false);
		_EndingNode.SetActive (true);

		// 점점 흐려지는 에필로그
		for (int i = 1; i <= 3; ++i) 
		{
			// 텍스트
			yield return StartCoroutine(playEnding(DataManager.GetGameText(string.Format("txt_epiloge{0}", i))));
				
			// 텍스트 출력 후 잠시 기다리기
			float delay = 0.0f;
			// This wait adds frame time and ignores _isPass, so each of the three ending texts
			// stays up for _talkDelay seconds.
			while (delay < _talkDelay)
			{
				// 글자 출력 딜레이는 플레이 타임 적용, 
				delay += Time.deltaTime;
				yield return null;
			}
		}

		yield return new WaitForSeconds (1.0f);

		_FinAnim.Play ();
		// Waits the full length of the animation's default clip before the black fade.
		yield return new WaitForSeconds(_FinAnim.clip.length);

		// 페이드 아웃
		EffectManager.Inst.PlayUIEffect("ui/fadeinout_black", Vector3.zero);
		yield return new WaitForSeconds(0.5f);

		// The callback runs after the black fade; with null nothing further happens.
		if (_onEndAction != null)
		{
			_onEndAction();
		}
	}

	/// <summary>
	/// Types dtStory.Script into the left or right dialog one character per _textDelay, lets a pass
	/// click show the whole text at once, and shows the next icon when done.
	/// </summary>
	IEnumerator playSpeak(DTStory dtStory)
	{
		DialogHolder? dialog;
		dialog = null;

		if (dtStory.SpeakerLocation == eStorySpeakerLocation.Left)
		{
			_LeftDialog.holder.SetActive(true);
			_RightDialog.holder.SetActive(false);

			dialog = _LeftDialog;
		}
		else
		{
			_LeftDialog.holder.SetActive(false);
			_RightDialog.holder.SetActive(true);

			dialog = _RightDialog;
		}

		// A SpeakerName of "0" means no name and clears the label.
		if ("0" != dtStory.SpeakerName)
		{
			dialog.Value.nameLabel.text = dtStory.SpeakerName;
		}
		else
		{
			dialog.Value.nameLabel.text = string.Empty;
		}

		dialog.Value.talkLabel.text = string.Empty;
		dialog.Value.nextIconNode.SetActive(false);

		string curText = string.Empty;
		float delay = 0.0f;
		// delay carries leftover frame time between characters: with _textDelay 0.05 and 0.033 s
		// frames, two frames give 0.066, one character is done and 0.016 carries on; a long frame
		// can cover several characters, which then print without a yield.
		for (int i = 0; i < dtStory.Script.Length; ++i)
		{
			curText += dtStory.Script[i];
			dialog.Value.talkLabel.text = curText;

			// 띄어쓰기 빼고 딜레이
			if (dtStory.Script[i] == ' ')
			{
				// Spaces are appended with no wait, so the pace counts only visible characters.
				continue;
			}
			
			while (delay < _textDelay)
			{
				// 글자 출력 딜레이는 플레이 타임 적용, 
				delay += Time.deltaTime;

				// Checked after adding frame time, so a pass ends the wait in the same frame.
				if (_isPass == true)
				{
					break;
				}

				yield return null;
			}

			delay -= _textDelay;

			// A pass clears the flag, writes the full script and stops typing; the next icon still
			// appears below.
			if (_isPass == true)
			{
				// 패스는 위에 키이벤트에서 처리
				_isPass = false;
				dialog.Value.talkLabel.text = dtStory.Script; // 전체 텍스트 출력
				break;
			}
		}

		dialog.Value.nextIconNode.SetActive(true);
	}

	/// <summary>
	/// Same typing as playSpeak but on _EndingLabel and with no pass check, so ending text always
	/// types out in full.
	/// </summary>
	IEnumerator playEnding(string endingText)
	{
		_EndingLabel.text = string.Empty;

		string curText = string.Empty;
		float delay = 0.0f;
		for (int i = 0; i < endingText.Length; ++i)
		{
			curText += endingText[i];
			_EndingLabel.text = curText;

			// 띄어쓰기 빼고 딜레이
			if (endingText[i] == ' ')
			{
				continue;
			}

			while (delay < _textDelay)
			{
				// 글자 출력 딜레이는 플레이 타임 적용, 
				delay += Time.deltaTime;
					
				yield return null;
			}
			
			delay -= _textDelay;
		}
	}

	//===========================================================================================
	// Event
	//===========================================================================================
	public void OnClickPass()
	{
		// Read by playSpeak and the dialogue wait in playStory; the ending phase never reads it.
		_isPass = true;
	}
}
