using System;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 게임 옵션 정보를 관리한다.
/// </summary>
public class GameOption
{
	/// <summary>
	/// JsonUtility needs [Serializable] and public fields. A field missing from an older file keeps
	/// its C# default of false or 0, not the constructor defaults below.
	/// </summary>
	[Serializable]
	public class OptionData
	{
		public bool				storyRepeatOn;		// 스토리 스킵 on/off.
		/// <summary>
		/// The default of 3 gives 8x playback.
		/// </summary>
		public int				storySpeed;			// 1:2배속, 2:4배속, 3:8배속.
		public bool				userSkillDisplayOn;	// 필살기 연출 on/off.
		public bool				gameTipDisplayOn;	// 게임팁 on/off.
		public int 				bgmVolumeValue;		// 배경음 볼륨.
		public int 				effectVolumeValue;	// 효과음 볼륨.
		public eLanguageType	languageType;		// 언어 셋팅.
	}

	private OptionData _optionData;


	// 생성자.
	private GameOption()
	{
		// The constructor is private, so the static _instance is the only object. These defaults
		// apply until LoadOptionFile replaces them.
		_optionData						= new OptionData();

		// 초기화.
		_optionData.storyRepeatOn		= false;					// 스토리 자동 넘어가기 끔.
		_optionData.storySpeed			= 3;						// 스토리 8배속.
		_optionData.userSkillDisplayOn	= true;						// 필살기 연출을 켬.
		_optionData.gameTipDisplayOn	= true;						// 게임팁을 켬.
		_optionData.bgmVolumeValue		= 50;						// 배경음 볼륨 50%.
		_optionData.effectVolumeValue	= 50;						// 효과음 볼륨 50%.
		_optionData.languageType		= ContentsHelper.GetDefaultGameLanguage();		// 언어 설정.
	}

	// 인스턴스.
	private static GameOption _instance = new GameOption();

	/// <summary>
	/// 옵션 데이터를 초기화한다.
	/// </summary>
	private void initializeOptionData(OptionData optionData)
	{
		// Null keeps the current options instead of resetting them.
		if (optionData != null)
		{
			_optionData = optionData;
		}
	}

	/// <summary>
	/// Inst.
	/// </summary>
	public static GameOption Inst 
	{
		get 
		{
			return _instance;
		}
	}

	/// <summary>
	/// 옵션 데이터를 얻는다.
	/// </summary>
	/// <returns>The option.</returns>
	public OptionData GetOptionData()
	{
		// Returns the live object. Changes apply at once but persist only after WriteOptionFile.
		return _optionData;
	}

	/// <summary>
	/// 현재 정보를 저장 파일 시스템으로 기록.
	/// </summary>
	public void WriteOptionFile() 
	{
		// Json형식의 파일로 생성.
		string strJsonData = JsonUtility.ToJson( _optionData, true );

		// 파일 저장위치.
		string strSavePath = Application.persistentDataPath + "/data3.bytes";

		// Plain JSON in one length-prefixed UTF-8 string, not passed through Secure like the save
		// file. LoadOptionFile reads exactly one string back.
		using( FileStream fs = new FileStream( strSavePath, FileMode.Create, FileAccess.Write ) ) 
		{
			using( BinaryWriter writer = new BinaryWriter( fs, new UTF8Encoding(false) ) ) 
			{
				writer.Write( strJsonData );
			}
		}
	}

	/// <summary>
	/// 저장 파일 시스템에서 읽어들인다.
	/// </summary>
	public void LoadOptionFile()
	{
		// 파일 저장위치.
		string strSavePath = Application.persistentDataPath + "/data3.bytes";
		
		// 파일이 없으면 생성하지 않는다.
		if( File.Exists( strSavePath ) == false ) 
		{
			// 초기화.
			initializeOptionData( null );

			// With no file, the options already in memory are kept.
			return;
		}

		using( FileStream fs = new FileStream( strSavePath, FileMode.Open, FileAccess.Read ) ) 
		{
			using( BinaryReader reader = new BinaryReader( fs, new UTF8Encoding(false) ) ) 
			{
				string strJsonData = reader.ReadString();

				// Json형식의 문자열이면.
				OptionData data = JsonUtility.FromJson<OptionData>( strJsonData );

				// 옵션 설정.
				initializeOptionData( data );
			}
		}
	}
}
