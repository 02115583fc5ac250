/*
 * Plays a run of story rows, identified by a consecutive ID range, as a visual novel with
 * typewriter text. The run starts from Open (dungeon story, skip button shown, background taken
 * from the dungeon) or from PlayProlog (fixed background, skip button hidden). Both first build
 * one hidden Spine character per distinct speaker prefab in the range, then start playStory, which
 * steps through the rows and waits on playSpeak to type each line. The coroutines read the pass
 * and skip flags and the two delays, which button handlers change while the story plays. The end
 * action runs after the last row.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIStoryPanel : UIBasePanel 
{
    public UITexture			_BGTexture;
    public UITexture			_EventTexture;
    public DialogHolder			_LeftDialog;
    public DialogHolder			_RightDialog;
    public GameObject			_SkilBtnNode;

    // ========================================================================
    // private
    // ========================================================================
    private int _storyStartID;
    private int _storyEndID;
    private System.Action _onEndAction;

    /// <summary>
    /// Seconds per typed character and seconds to hold a finished line; both are reset to a base
    /// value and then scaled by applyStorySpeedOption.
    /// </summary>
    private float _textDelay;
    private float _talkDelay;
    /// <summary>
    /// _isPass is set by a tap and cleared when a coroutine uses it; _isSkip turns on the automatic
    /// advance between lines.
    /// </summary>
    bool _isPass = false;
    bool _isSkip = false;

    /// <summary>
    /// Keyed by the SpeakerPrefab string of the story rows, so each distinct prefab is created only
    /// once per story, however many rows use it.
    /// </summary>
    private Dictionary<string, SpeakerPrefabInfo> _createSpinePrefabList = new Dictionary<string, SpeakerPrefabInfo>();

    // ========================================================================
    // public
    // ========================================================================

    [System.Serializable]
    public struct DialogHolder
    {
        /// <summary>
        /// Root object of one side's dialog box; playSpeak shows one side and hides the other.
        /// </summary>
        public GameObject	holder;
        public Transform	speakerSpineNode;
        public UITexture	speakerTexture;
        public UILabel		nameLabel;
        public UILabel		talkLabel;
        public GameObject	nextIconNode;
    }

    // ========================================================================

    public class SpeakerPrefabInfo
    {
        public GameObject				obj;
        public Spine.Unity.SkeletonAnimation	skeletonAnimation;
    }


    // ========================================================================

    public UIStoryPanel() 
    {
    }

    // ========================================================================

    public override void Open()
    {

    }

    // ========================================================================

    public override void Close()
    {
        // 던전 스토리 시작/종료 표시
        SBehaviourSingleton<UIManager>.Inst.EndStoryMode();
    }

    // ========================================================================

    public override void Open(params object[] args)
    {
		// 던전 스토리 시작/종료 표시
		SBehaviourSingleton<UIManager>.Inst.StartStoryMode();

        // args[0] is not read here; args[1] to args[3] must be ints or the casts throw.
        int dungeonID = (int)args[1];
        _storyStartID = (int)args[2];
        _storyEndID = (int)args[3];
        _isPass = false;
        _isSkip = false;
        // The end action is cleared here, so a caller of Open has to call SetEndAction after Open;
        // playStory reads it only once the last row is done.
        _onEndAction = null;

        _textDelay = Config.STORY_DEFALUT_TEXT_DELAY;
        _talkDelay = Config.STORY_DEFALUT_TALK_DELAY;

        // Must follow the reset to defaults above, because the scaling works on the current values
        // and would compound if repeated.
        applyStorySpeedOption();

        _SkilBtnNode.SetActive(true);

        // Must run before playStory, which looks speakers up in the dictionary without checking
        // that the key exists.
        createSpinePrefab();

        var findDungeon = DataManager.GetDTDungeon(dungeonID);
        var findBGTexture = Resources.Load(string.Format("Textures/bg/{0}", findDungeon.MapBG)) as Texture2D;
        _BGTexture.mainTexture = findBGTexture;

        // Stops the current music; rows with an EventBGM start new music.
        SBehaviourSingleton<SoundManager>.Inst.StopBGM();

        StartCoroutine(playStory());
    }
    
    /// <summary>
    /// Scales both delays by storySpeed around a neutral value of 3, in steps of 25 percent: speed
    /// 5 gives delay minus delay times 0.5, so it halves; speed 1 gives a factor of minus 0.5, so
    /// it grows to 1.5 times; speed 3 leaves it unchanged.
    /// </summary>
    private void applyStorySpeedOption()
    {
		GameOption.OptionData optionData = GameOption.Inst.GetOptionData();

        //스토리 텍스트 재생 속도 수정
        _textDelay -= _textDelay * ((optionData.storySpeed - 3) * 0.25f);
        _talkDelay -= _talkDelay * ((optionData.storySpeed - 3) * 0.25f);
	}

    /// <summary>
    /// Prolog entry point: the end action is kept, unlike in Open(args), and the skip button is
    /// hidden.
    /// </summary>
    public void PlayProlog(int storyStartID, int storyEndID, System.Action endAction)
    {
        _storyStartID = storyStartID;
        _storyEndID = storyEndID;
        _onEndAction = endAction;

        _textDelay = Config.STORY_DEFALUT_TEXT_DELAY;
        _talkDelay = Config.STORY_DEFALUT_TALK_DELAY;

        applyStorySpeedOption();

        _isPass = false;
        _isSkip = false;
        _SkilBtnNode.SetActive(false);

        createSpinePrefab();

        var findBGTexture = Resources.Load("Textures/bg/HOME_BG_3_VELMANSION") as Texture2D;
        _BGTexture.mainTexture = findBGTexture;

        StartCoroutine(playStory());
    }

    // ========================================================================

    public void OnClickPass()
    {
        // Only sets a flag; playSpeak uses it to finish the current line at once, and playStory
        // uses it to end the wait after a line.
        _isPass = true;
    }

    // ========================================================================

    private void createSpinePrefab()
    {
        // Clears the lookup table only; objects created by an earlier call stay in the hierarchy.
        _createSpinePrefabList.Clear();


        // The range is inclusive at both ends, and IDs with no story row are skipped.
        for (int storyInx = _storyStartID; storyInx <= _storyEndID; ++storyInx)
        {
            var findData = DataManager.GetDTStory(storyInx);

            if (findData == null)
                continue;

            if ("0" == findData.SpeakerPrefab)
                continue;

            // Two rows with the same speaker prefab share one instance.
            if (_createSpinePrefabList.ContainsKey(findData.SpeakerPrefab))
                continue;

            var prefab = Resources.Load<GameObject>(string.Format("character/{0}", findData.SpeakerPrefab));
            var instObj = GameObjectHelper.AddChild(this.transform, prefab);

            // Expects the prefab to have a direct child named "root" carrying the
            // SkeletonAnimation.
            var skelAni = instObj.transform.FindChild("root").GetComponent<Spine.Unity.SkeletonAnimation>();

            var newInfo = new SpeakerPrefabInfo();
            newInfo.obj = instObj;
            newInfo.skeletonAnimation = skelAni;

            // Puts the whole instance on this panel's layer so the UI camera renders it.
            GameObjectHelper.ChangeLayers(instObj, this.gameObject.layer);


            _createSpinePrefabList.Add(findData.SpeakerPrefab, newInfo);

            // Created hidden; playStory shows it only for the rows where it speaks.
            instObj.SetActive(false);
        }
    }

    // ========================================================================

    public void SetEndAction(System.Action onEndAction)
    {
        _onEndAction = onEndAction;
    }

    // ========================================================================

    public void OnClickSkip()
    {
        // Switches to the skip delays, then applies the speed option on top of them; _isSkip also
        // makes the wait between lines advance by itself.
        _textDelay = Config.STORY_SKIP_TEXT_DELAY;
        _talkDelay = Config.STORY_SKIP_TALK_DELAY;
        _isSkip = true;

        // The same formula as at open; for example, with storySpeed 5 the skip delays are halved.
        applyStorySpeedOption();
    }

    // ========================================================================

    IEnumerator playStory()
    {
        // Walks the same inclusive range as createSpinePrefab, so every non-"0" SpeakerPrefab met
        // here has a dictionary entry.
        for (int storyInx = _storyStartID; storyInx <= _storyEndID; ++storyInx)
        {
            // In the story data, "0" marks an unused field, and the checks below treat it that
            // way.
            DTStory dtStory = DataManager.GetDTStory(storyInx);
            if (dtStory == null)
                continue;

            // 음악 연주
            if ("0" != dtStory.EventBGM)
            {
                // Music changes only when the row names a sound that is found; otherwise the
                // current music keeps playing.
                var findSound = DataManager.GetDTSound(dtStory.EventBGM);
                if (findSound != null)
                    SBehaviourSingleton<SoundManager>.Inst.PlayBGM(findSound.SID);
            }

            // Every row starts with both portrait textures and the event picture hidden, so
            // nothing carries over from the previous row.
            _LeftDialog.speakerTexture.gameObject.SetActive(false);
            _RightDialog.speakerTexture.gameObject.SetActive(false);

            _EventTexture.gameObject.SetActive(false);

            // A Spine speaker takes precedence; SpeakerTexture is used only when the row has no
            // prefab.
            if ("0" != dtStory.SpeakerPrefab)
            {
                _createSpinePrefabList[dtStory.SpeakerPrefab].obj.SetActive(true);

                if (dtStory.SpeakerLocation == eStorySpeakerLocation.Left)
                {
                    // Reparenting moves the shared instance to the side this row names, so one
                    // character can switch sides between rows.
                    _createSpinePrefabList[dtStory.SpeakerPrefab].obj.transform.SetParent(_LeftDialog.speakerSpineNode);
                }
                else
                {
                    _createSpinePrefabList[dtStory.SpeakerPrefab].obj.transform.SetParent(_RightDialog.speakerSpineNode);
                }

                // Resets the local transform after reparenting so the character sits exactly on
                // the side's anchor.
                _createSpinePrefabList[dtStory.SpeakerPrefab].obj.transform.localPosition = Vector3.zero;
                _createSpinePrefabList[dtStory.SpeakerPrefab].obj.transform.localScale = Vector3.one;

                // The emotion is applied as a skeleton skin name; rows without one fall back to
                // the "idle" skin.
                if ("0" != dtStory.SpeakerEmotion)
                {
                    _createSpinePrefabList[dtStory.SpeakerPrefab].skeletonAnimation.skeleton.SetSkin(dtStory.SpeakerEmotion);
                }
                else
                {
                    _createSpinePrefabList[dtStory.SpeakerPrefab].skeletonAnimation.skeleton.SetSkin("idle");
                }
            }
            else if ("0" != dtStory.SpeakerTexture)
            {
                // The portrait texture is loaded from Resources on each row that uses it.
                if (dtStory.SpeakerLocation == eStorySpeakerLocation.Left)
                {
                    _LeftDialog.speakerTexture.mainTexture = Resources.Load(string.Format("Textures/unit/{0}", dtStory.SpeakerTexture)) as Texture2D;
                    _LeftDialog.speakerTexture.gameObject.SetActive(true);
                }
                else
                {
                    _RightDialog.speakerTexture.mainTexture = Resources.Load(string.Format("Textures/unit/{0}", dtStory.SpeakerTexture)) as Texture2D;
                    _RightDialog.speakerTexture.gameObject.SetActive(true);
                }
            }

            if ("0" != dtStory.EventTexture)
            {
                _EventTexture.gameObject.SetActive(true);
                _EventTexture.mainTexture = Resources.Load(string.Format("Textures/event/{0}", dtStory.EventTexture)) as Texture2D;
            }

            // Clears any tap made before this line so it cannot cut the new line short.
            _isPass = false;

            // Waits until the line is fully typed or cut short by a tap.
            yield return StartCoroutine(playSpeak(dtStory));

            float delay = 0f;

            // The timer grows only while skipping; otherwise the line stays on screen until a tap
            // sets _isPass. For example, with _talkDelay at 1 second and 60 frames per second,
            // skip mode moves on after about 60 frames.
            while (delay < _talkDelay)
            {
                if (_isSkip == true)
                    delay += Time.deltaTime;


                if (_isPass == true)
                {
                    _isPass = false;
                    break;
                }

                yield return null;
            }

            // Hides both boxes and this row's Spine speaker before the next row; portraits and the
            // event picture are hidden at the start of the next row.
            _LeftDialog.holder.SetActive(false);
            _RightDialog.holder.SetActive(false);

            if ("0" != dtStory.SpeakerPrefab)
            {
                _createSpinePrefabList[dtStory.SpeakerPrefab].obj.SetActive(false);
            }
        }

        // Runs only after every row is done; a story started through Open has no end action unless
        // SetEndAction was called.
        if (_onEndAction != null)
            _onEndAction();
    }

    // ========================================================================

    IEnumerator playSpeak( DTStory dtStory )
    {
        // A nullable copy of the chosen struct; its fields reference the live labels and nodes, so
        // setting text through .Value changes what is on screen.
        DialogHolder? dialog;

        if ( dtStory.SpeakerLocation == eStorySpeakerLocation.Left )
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

        // 스토리 대사(이름) 
        if("0" != dtStory.SpeakerName)
        {
            dialog.Value.nameLabel.text = dtStory.SpeakerName;
        }
        else
        {
            dialog.Value.nameLabel.text = string.Empty;
        }

		// 스토리 대사(대사)
		dialog.Value.talkLabel.text = string.Empty;

		// 스토리 대사(다음 텍스트 유도 유닛 비활성화)
		dialog.Value.nextIconNode.SetActive(false);

        // The typed text grows one character per step and is written in full to the label each
        // time.
        string oneworld = string.Empty;
        float delay = 0f;

		// 대사 출력
		for (int charInx = 0; charInx < dtStory.Script.Length; ++charInx)
        {
            oneworld += dtStory.Script[charInx];
            dialog.Value.talkLabel.text = oneworld;

            // Spaces appear at once and take up none of the delay.
            if (dtStory.Script[charInx] == ' ')
                continue;

            // delay carries over between characters: with _textDelay at 0.05 and frames of 0.02,
            // three frames reach 0.06, one character shows, and 0.01 is kept for the next.
            while (delay < _textDelay)
            {
                delay += Time.deltaTime;

                // A tap ends the wait early; the check after the loop then shows the whole line.
                if (_isPass == true)
                    break;

                yield return null;
            }

            // Subtracting the delay instead of resetting it to zero keeps the typing speed steady
            // even when frame times vary.
            delay -= _textDelay;

            // 2016.06.17 터치시 바로 TEXT출력
            if (_isPass == true)
            {
                _isPass = false;
                // The flag is cleared here, so ending the wait after the line takes a second tap
                // unless skip mode is on.
                dialog.Value.talkLabel.text = dtStory.Script;
                break;
            }
        }
		// 스토리 대사(다음 텍스트 유도 유닛 활성화)
		dialog.Value.nextIconNode.SetActive(true);
    }
}
