/*
 * Shows and edits the game's option settings: story repeat, story speed, the skill and tip display
 * toggles, music and effect volume, and language, plus links to the credits, terms and customer
 * support. Each setting is read from the data returned by GameOption.Inst.GetOptionData(). The
 * toggle and slider handlers all follow the same order: change a field on that data, call
 * updateOptionInfo to redraw the whole panel from it, then call WriteOptionFile to save. Scroll
 * bars hold a fraction from 0 to 1, so the speed and volume code converts between that fraction
 * and the stored integer in both directions.
 */
using UnityEngine; 

public class UIGameOptionPanel : UIBasePanel
{
    /// <summary>
    /// Story speed runs over five whole steps, 1 to 5, so the scroll bar is split into four equal
    /// intervals of 0.25.
    /// </summary>
    public const int   MAX_STORY_SPEED_STEP = 5;
    /// <summary>
    /// Volume steps run from 0 to 100, and this constant is one past the top. That is why the code
    /// subtracts 1 both for the step size (0.01) and for the max label.
    /// </summary>
    public const int   MAX_VOLUME_VALUE     = 101;
    
    // 스토리 반복 온/오프
    public UISprite    _StoryRepeatOnSprite;
    public UISprite    _StoryRepeatOffSprite;

    // 스토리 스피드 조정
    public UIScrollBar _StorySpeedScrollBar;
    public UILabel     _StorySpeedCurValueLabel;
    public UILabel     _StorySpeedMaxValueLabel;

    // 유저 스킬 표시 온/오프
    public UISprite    _UserSkillDisplayOnSprite;
    public UISprite    _UserSkillDisplayOffSprite;

    // 게임 팁 표시 온/오프
    public UISprite    _GameTipDisplayOnSprite;
    public UISprite    _GameTipDisplayOffSprite;

    // 음악 볼륨 조정
    public UIScrollBar _BgmVolumeScrollBar;
    public UILabel     _BgmVolumeCurValueLabel;
    public UILabel     _BgmVolumeMaxValueLabel;

    // 음향 효과 볼륨 조정
    public UIScrollBar _EffectVolumeScrollBar;
    public UILabel     _EffectVolumeCurValueLabel;
    public UILabel     _EffectVolumeMaxValueLabel;

    // 언어 설정
    public GameObject  _LanguageChoiceNode;
    public UILabel     _LanguageTextLabel;

    /// <summary>
    /// Redraws every control from the saved options each time the panel opens, and always starts
    /// with the language chooser closed.
    /// </summary>
    public override void Open()
    {
        updateOptionInfo();
        _LanguageChoiceNode.SetActive( false );
    }

    public override void Close()
    {
        
    }

    /// <summary>
    /// Pushes the current option data into every control and writes nothing back, so any handler
    /// can call it after changing a field. Each on/off pair is first set to grey, and then only the
    /// selected side is turned white.
    /// </summary>
    void updateOptionInfo()
    {
        GameOption.OptionData data = GameOption.Inst.GetOptionData();

        // 스토리 반복 온/오프
        _StoryRepeatOnSprite.color    = Color.gray;
        _StoryRepeatOffSprite.color   = Color.gray;

        if( data.storyRepeatOn == true )
            _StoryRepeatOnSprite.color = Color.white;
        else
            _StoryRepeatOffSprite.color = Color.white;

        // 스토리 스피드 조정
        float standard            = 1.0f / (float)(MAX_STORY_SPEED_STEP - 1); // -1한 이유는 콤보칸에 간격이 있기 때문
        // Maps speed 1..5 onto 0..1, so speed 3 gives (3-1)*0.25 = 0.5.
        float calc                = ( data.storySpeed - 1 ) * standard; // y=ax+b 에서 y=0이기 때문에 나온 계산식
        // Only values above 1 are capped, and the label below still prints the stored number.
        if( calc > 1.0f )
            calc   =   1.0f;
        _StorySpeedScrollBar.value     = calc;
		_StorySpeedCurValueLabel.text  = data.storySpeed.ToString();
		_StorySpeedMaxValueLabel.text  = MAX_STORY_SPEED_STEP.ToString();

        // 유저 스킬 표시 온/오프
        _UserSkillDisplayOnSprite.color    = Color.gray;
        _UserSkillDisplayOffSprite.color   = Color.gray;

        if( data.userSkillDisplayOn == true )
            _UserSkillDisplayOnSprite.color = Color.white;
        else
            _UserSkillDisplayOffSprite.color = Color.white;

        // 게임 팁 표시 온/오프
        _GameTipDisplayOnSprite.color    = Color.gray;
        _GameTipDisplayOffSprite.color   = Color.gray;

        if( data.gameTipDisplayOn == true )
            _GameTipDisplayOnSprite.color = Color.white;
        else
            _GameTipDisplayOffSprite.color = Color.white;

        // 음악 볼륨 조정
        standard                  = 1.0f / ( MAX_VOLUME_VALUE - 1 ); // -1한 이유는 콤보칸에 간격이 있기 때문
        // A volume of 37 maps to 37 * 0.01 = 0.37 on the bar; the same math runs for effect volume
        // below.
        calc                      = data.bgmVolumeValue * standard; // y=ax+b 에서 y=0이기 때문에 나온 계산식
        if( calc > 1.0f )
            calc   =   1.0f;
        _BgmVolumeScrollBar.value   = calc;
        _BgmVolumeCurValueLabel.text             = data.bgmVolumeValue.ToString();
        // The max label shows 100, one less than MAX_VOLUME_VALUE.
        _BgmVolumeMaxValueLabel.text             = ( MAX_VOLUME_VALUE - 1 ).ToString();

        // 음향 볼륨 조정
        standard                  = 1.0f / ( MAX_VOLUME_VALUE - 1 ); // -1한 이유는 콤보칸에 간격이 있기 때문
        calc                      = data.effectVolumeValue * standard; // y=ax+b 에서 y=0이기 때문에 나온 계산식
        if( calc > 1.0f )
            calc   =   1.0f;
        _EffectVolumeScrollBar.value   = calc;
        _EffectVolumeCurValueLabel.text             = data.effectVolumeValue.ToString();
        _EffectVolumeMaxValueLabel.text             = ( MAX_VOLUME_VALUE - 1 ).ToString();

        // 언어 없데이트
        _LanguageTextLabel.text = ContentsHelper.GetGameLanguageName( data.languageType );
    }

    /// <summary>
    /// Called when the story speed bar moves. It converts the bar position back to a whole step,
    /// and the redraw through updateOptionInfo then snaps the bar onto that step.
    /// </summary>
    public void OnChangedStorySpeedValue()
    {
        GameOption.OptionData data = GameOption.Inst.GetOptionData();

        float standard            = 1.0f / (float)(MAX_STORY_SPEED_STEP - 1); // -1한 이유는 콤보칸에 간격이 있기 때문
        // This is the inverse of the mapping in updateOptionInfo: a bar at 0.6 gives 0.6/0.25 =
        // 2.4, which rounds to 2, plus 1 gives speed 3. A bar at 0 gives speed 1 and a bar at 1
        // gives speed 5.
        int   value               = Mathf.RoundToInt( ( _StorySpeedScrollBar.value / standard ) ) + 1; // y=ax+b 에서 y=0이기 때문에 나온 계산식
        data.storySpeed           = value;

        updateOptionInfo();
        GameOption.Inst.WriteOptionFile();
    }

    public void OnChangedBgmVolumeValue()
    {

        GameOption.OptionData data = GameOption.Inst.GetOptionData();

        float standard            = 1.0f / (float)( MAX_VOLUME_VALUE - 1 ); // -1한 이유는 콤보칸에 간격이 있기 때문
        // There is no +1 here because volume starts at 0: a bar at 0.374 gives 37.4, which rounds
        // to 37.
        int   value               = Mathf.RoundToInt( ( _BgmVolumeScrollBar.value / standard ) ); // y=ax+b 에서 y=0이기 때문에 나온 계산식
        data.bgmVolumeValue       = value;

        updateOptionInfo();
        GameOption.Inst.WriteOptionFile();

        // Runs only after the new value is stored and saved, so the volume is applied from the
        // updated option data.
        SoundManager.Inst.ApplyGameOptionVolume();
    }

    public void OnChangedEffectVolumeValue()
    {
		GameOption.OptionData data = GameOption.Inst.GetOptionData();

		float standard            = 1.0f / (float)( MAX_VOLUME_VALUE - 1 ); // -1한 이유는 콤보칸에 간격이 있기 때문
		int   value               = Mathf.RoundToInt( ( _EffectVolumeScrollBar.value / standard ) ); // y=ax+b 에서 y=0이기 때문에 나온 계산식
		data.effectVolumeValue    = value;

		updateOptionInfo();
        GameOption.Inst.WriteOptionFile();

        SoundManager.Inst.ApplyGameOptionVolume();
	}

    /// <summary>
    /// The on/off handlers for story repeat, skill display and game tips each set one flag, redraw
    /// so the white highlight moves to the clicked side, and then save.
    /// </summary>
    public void OnClickStoryRepeatOn()
    {
        GameOption.OptionData data = GameOption.Inst.GetOptionData();
        data.storyRepeatOn = true;

        updateOptionInfo();
        GameOption.Inst.WriteOptionFile();
    }

    public void OnClickStoryRepeatOff()
    {
        GameOption.OptionData data = GameOption.Inst.GetOptionData();
        data.storyRepeatOn = false;

        updateOptionInfo();
        GameOption.Inst.WriteOptionFile();
    }

    public void OnClickUserSkillDisplayOn()
    {
        GameOption.OptionData data = GameOption.Inst.GetOptionData();
        data.userSkillDisplayOn = true;

        updateOptionInfo();
        GameOption.Inst.WriteOptionFile();
    }

    public void OnClickUserSkillDisplayOff()
    {
        GameOption.OptionData data = GameOption.Inst.GetOptionData();
        data.userSkillDisplayOn = false;

        updateOptionInfo();
        GameOption.Inst.WriteOptionFile();
    }

	public void OnClickGameTipDisplayOn()
	{
		GameOption.OptionData data = GameOption.Inst.GetOptionData();
		data.gameTipDisplayOn = true;

		updateOptionInfo();
        GameOption.Inst.WriteOptionFile();
	}

	public void OnClickGameTipDisplayOff()
	{
		GameOption.OptionData data = GameOption.Inst.GetOptionData();
		data.gameTipDisplayOn = false;

		updateOptionInfo();
        GameOption.Inst.WriteOptionFile();
	}

	/// <summary>
	/// Opens the credit panel through UIManager and touches no option data.
	/// </summary>
	public void OnClickCredit()
	{
         SBehaviourSingleton<UIManager>.Inst.OpenRootEventPanel<UICreditPanel>();
	}

	/// <summary>
	/// Korean gets its own terms page; every other language, English included, opens the second
	/// page.
	/// </summary>
	public void OnClickTerms()
	{
		if( GameOption.Inst.GetOptionData().languageType == eLanguageType.KR )
		{
			Application.OpenURL( "http://cs2.gamesupport.example/termskr.php" );
		}
		else
		{
			Application.OpenURL( "http://terms.gamesupport.example/termskr_en.php" );
		}
	}

	public void OnClickCustomer()
	{
		// Korean, Japanese and both Chinese variants each open their own support page. Any other
		// language, such as EN, falls to the default branch.
		switch( GameOption.Inst.GetOptionData().languageType )
		{
		case eLanguageType.KR:
			Application.OpenURL( "http://cs2.gamesupport.example/faq/email.do?languageSeq=1&gameSeq=47" );
			break;
		case eLanguageType.JA:
			Application.OpenURL( "http://cs2.gamesupport.example/faq/email.do?languageSeq=3&gameSeq=47" );
			break;
		case eLanguageType.CH_S:
			Application.OpenURL( "http://cs2.gamesupport.example/faq/email.do?languageSeq=4&gameSeq=47" );
			break;
		case eLanguageType.CH_T:
			Application.OpenURL( "http://cs2.gamesupport.example/faq/email.do?languageSeq=5&gameSeq=47" );
			break;
		default:
			Application.OpenURL( "http://cs2.gamesupport.example/faq/email.do?languageSeq=2&gameSeq=47" );
			break;
		}
	}

	/// <summary>
	/// Saves once more on close, in addition to the save each change has already made.
	/// </summary>
	public void OnClickClose()
	{
		SBehaviourSingleton<UIManager>.Inst.ClosePopUpPanel( this );
        GameOption.Inst.WriteOptionFile();
	}
    
    /// <summary>
    /// Only shows the chooser; the actual switch happens in SelectLanguage when one of the
    /// OnSelectLanguage buttons is pressed.
    /// </summary>
    public void OnClickLanguage()
    {
        _LanguageChoiceNode.SetActive( true );
    }

    public void OnClickLanguageChoiceClose()
    {
        _LanguageChoiceNode.SetActive( false );
    }

	/// <summary>
	/// Shared by the five OnSelectLanguage handlers below.
	/// </summary>
	public void SelectLanguage( eLanguageType lanType )
	{
		GameOption.OptionData data = GameOption.Inst.GetOptionData();

		// Choosing the language already in use only closes the chooser, so no write and no
		// language change happen.
		if( data.languageType == lanType )
		{
			// 같은 값이면 닫기만 한다.
			_LanguageChoiceNode.SetActive( false );
			return;
		}

		data.languageType = lanType;
        // The file is saved before ChangeLanguage runs, so the new choice is already stored when
        // the game switches language.
        GameOption.Inst.WriteOptionFile();

		SBehaviourSingleton<GameManager>.Inst.ChangeLanguage();
	}

	public void OnSelectLanguageKR()
	{
		SelectLanguage( eLanguageType.KR );
	}

	public void OnSelectLanguageEN()
	{
		SelectLanguage( eLanguageType.EN );
	}
    
    public void OnSelectLanguageJA()
    {
        SelectLanguage( eLanguageType.JA );
    }

    public void OnSelectLanguageCH_S()
    {
        SelectLanguage( eLanguageType.CH_S );
    }

    public void OnSelectLanguageCH_T()
    {
        SelectLanguage( eLanguageType.CH_T );
    }
}
