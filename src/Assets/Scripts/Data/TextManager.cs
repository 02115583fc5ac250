/*
 * Holds localized text for the languages from English through Italian in one serialized object.
 * MakeTextData reads LocalizeText.xml from each language's folder into a per-language dictionary
 * and writes the whole object to Resources/Data/localdata.bytes. LoadTextData deserializes that
 * asset once to replace the static instance. GetLocalText looks up an id in the table for the
 * language chosen in GameOption.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TextManager
{
	[Serializable]
	public struct LocalTextData
	{
		public Dictionary<string, DTLocalText> LocalTextList;
	}
	
	bool _isLoaded;
	
	// Child Context DataList
	Dictionary< eLanguageType, LocalTextData > _languageDataList = new Dictionary< eLanguageType, LocalTextData >();
	
	private TextManager()
	{
		_isLoaded = false;
	}
	
	// Making Data Source
	private static TextManager _instance = new TextManager();
	
	public static bool MakeTextData()
	{
		_instance._languageDataList.Clear();
		
		// Loops over the enum's int values, so every value between English and Italian gets a
		// table, read from a folder named by ToString().
		for(int i = (int)eLanguageType.English; i <= (int)eLanguageType.Italian; ++i)
		{
			LocalTextData data;
			data.LocalTextList = new Dictionary<string, DTLocalText>();
			
			// LocalTextData is a struct and is copied into the dictionary, but the copy shares the
			// same LocalTextList reference, so filling data.LocalTextList afterwards fills the
			// stored table.
			_instance._languageDataList.Add( (eLanguageType)i, data );
			_instance.loadTable<DTLocalText>((eLanguageType)i, data.LocalTextList, "LocalizeText.xml");
		}
		
		string path = string.Format("{0}/Resources/Data/localdata.bytes", Application.dataPath);
		using(FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write)) 
		{
			using(StreamWriter sw = new StreamWriter(fs, new UTF8Encoding(false)))
			{
			  	BinaryFormatter bf = new BinaryFormatter();
			  	
		   		bf.Serialize(sw.BaseStream, _instance);
		   		
			  	sw.Close();
			}
		}
		
		return true;
	}
	
	
	/// <summary>
	/// 텍스트 데이터 읽기
	/// </summary>
	public static void LoadTextData()
	{
		TextAsset ta = Resources.Load("Data/localdata") as TextAsset;
		
		LoadTextData(ta);
	}
	
	public static void LoadTextData(TextAsset ta)
	{
		if(_instance._isLoaded)
			return;


		using(MemoryStream ms = new MemoryStream(ta.bytes))
		{
		 	BinaryFormatter bf = new BinaryFormatter();
			_instance = bf.Deserialize(ms) as TextManager;
			ms.Close();
		}


		_instance._isLoaded = true;
	}
	
	
	private string getTextXmlPath(eLanguageType languageType)
	{
		return string.Format("{0}/Datatable/LocalizeTextXML_GEN/{1}/", Application.dataPath, languageType.ToString());
	}
	
	private void loadTable<T>(eLanguageType languageType, Dictionary<string, T> list, string fileName) where T:Data, new()
	{
		list.Clear();
		
		using(XmlReader xmlReader = XmlReader.Create(getTextXmlPath(languageType) + fileName))
		{
			while(xmlReader.Read())
			{
				if(xmlReader.Name != "record")
					continue;
				
				T data = new T();
				data.SetXmlReader(xmlReader);
				data.Parse();
				
				try
				{
					list.Add(data.GetStringKey(), data);
				}catch(ArgumentException argEx)
				{
					Log.Error(LogModule.Data, "TextManager::loadTable Error : Duplicate StringKey - Table:{0} Key:{1} Msg:{2}", new object[] { data.GetType(), data.GetStringKey(), argEx.Message });
					return;
				}
			}
		}
	}
	
	public static string GetLocalText(string sid)
	{
		eLanguageType eLT = GameOption.Inst.GetOptionData().languageType;
		if(eLanguageType.Korean == eLT)
			return string.Empty;
		
		// Korean returns empty before reaching this point. A language with no entry in
		// _languageDataList makes the indexer throw KeyNotFoundException, while a missing id is
		// logged and yields an empty string.
		if(!_instance._languageDataList[eLT].LocalTextList.ContainsKey(sid))
		{
			Log.Error(LogModule.LocalText, "TextManager::GetLocalText Error : Invalid SID:{0}", new object[] { sid });
			return string.Empty;
		}

		return _instance._languageDataList[eLT].LocalTextList[sid].LocalText;
	}
}
