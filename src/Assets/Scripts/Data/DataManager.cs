/*
 * Builds and serves the game's data tables. In the editor, MakeData reads each XML table into its
 * own dictionary, links awakened skill cards back to their source cards, and writes the whole
 * DataManager object with BinaryFormatter to Resources/Data/data.bytes. At runtime LoadData
 * deserializes that asset and replaces the single static instance, and ReloadLocalTextData then
 * calls ParseLocalText on every row unless the language is Korean. LoadGameData runs the option
 * file, TextManager, LoadData and ReloadLocalTextData in that order. The static getters read from
 * whichever instance is current and return null or a fallback text when a key is missing.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text;
using System;
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

/// <summary>
/// BinaryFormatter writes this whole object, including every dictionary and the rows in them, so
/// every row type stored here must also be serializable for the write in MakeData to succeed.
/// </summary>
[Serializable]
public class DataManager
{
	/// <summary>
	/// This flag is serialized along with the tables. LoadData skips deserializing while it is
	/// true, and only ReLoadGameData clears it.
	/// </summary>
	bool _isLoaded;
	/// <summary>
	/// Each table maps the key returned by the row's GetKey to the parsed row. loadTable fills the
	/// tables and the getters below read them.
	/// </summary>
	Dictionary< int, DTUserExp > _userExpList = new Dictionary<int, DTUserExp>();
	Dictionary< int, DTUnit > _unitList = new Dictionary<int, DTUnit>();
	Dictionary< int, DTUnitExp > _unitExpList = new Dictionary<int, DTUnitExp>();
	Dictionary< int, DTUnitProperty > _unitPropertyList = new Dictionary<int, DTUnitProperty>();
	Dictionary< int, DTUnitPropertyGroup > _unitPropertyGroupList = new Dictionary<int, DTUnitPropertyGroup>();
	Dictionary< int, DTMonster > _monsterList = new Dictionary<int, DTMonster>();
	Dictionary< int, DTSkillCard > _skillCardList = new Dictionary<int, DTSkillCard>();
	Dictionary< int, DTSkill > _skillList = new Dictionary<int, DTSkill>();
	Dictionary< int, DTPassiveSkill > _passiveSkillList = new Dictionary<int, DTPassiveSkill>();
	
	Dictionary< int, DTGear > _gearList = new Dictionary<int, DTGear>();
	
	Dictionary<int, DTSkillCardAwakeMaterial > _skillCardAwakeMaterial = new Dictionary<int, DTSkillCardAwakeMaterial>(); 
	
	Dictionary< int, DTItem > _itemList = new Dictionary<int, DTItem>();
	Dictionary< int, DTGearDisassemble > _gearDisassembleList = new Dictionary<int, DTGearDisassemble>();
	Dictionary<int, DTGearEnchant > _gearEnchantList = new Dictionary<int, DTGearEnchant>();
	Dictionary<int, DTGearPromotion> _gearPromotionList = new Dictionary<int, DTGearPromotion>();
	Dictionary<int, DTGearCompose > _gearComposeList = new Dictionary<int, DTGearCompose>();

	/// <summary>
	/// String-keyed table, filled through the GetStringKey overload of loadTable, as are the game
	/// text and supporter tables.
	/// </summary>
	Dictionary< string, DTSound > _soundList = new Dictionary<string, DTSound>();
	Dictionary< string, DTGameText > _gameTextList = new Dictionary<string, DTGameText>();
	Dictionary< int, DTUnitFormation > _unitFormationList = new Dictionary<int, DTUnitFormation>();
	Dictionary< int, DTStage > _stageList = new Dictionary<int, DTStage>();
	Dictionary< int, DTDungeon > _dungeonList = new Dictionary<int, DTDungeon>();
	Dictionary< int, DTDungeonEvent > _dungeonEventList = new Dictionary<int, DTDungeonEvent>();
	Dictionary< int, DTRuin > _ruinList = new Dictionary<int, DTRuin>();
	Dictionary< int, DTMaze > _mazeList = new Dictionary<int, DTMaze>();
	Dictionary< int, DTTreasure > _treasureList = new Dictionary<int, DTTreasure>();
	Dictionary< int, DTGatcha > _gatchaList = new Dictionary<int, DTGatcha>();
	Dictionary< int, DTGoods > _goodsList = new Dictionary<int, DTGoods>();
	Dictionary< int, DTStory > _storyList = new Dictionary<int, DTStory>();
	Dictionary< int, DTCombo > _comboList = new Dictionary<int, DTCombo>();
	Dictionary< int, DTAchievement > _achievementList = new Dictionary<int, DTAchievement>();
	Dictionary< int, DTCardBook > _cardbookList = new Dictionary< int, DTCardBook>();
	Dictionary< int, DTTutorial > _tutorialList = new Dictionary< int, DTTutorial>();
	Dictionary< int, DTTip > _tipList = new Dictionary<int, DTTip>();
	Dictionary< string, DTSupporter > _supporterList = new Dictionary<string, DTSupporter>();
	Dictionary< int, DTSubStoryGroup > _subStoryGroupList = new Dictionary<int, DTSubStoryGroup>();

	/// <summary>
	/// The constructor is private so instances come only from the static field below and from
	/// LoadData. BinaryFormatter restores fields there without running this constructor or the
	/// field initializers.
	/// </summary>
	private DataManager () 
	{

	}
	
	// Making Data Source
	private static DataManager _instance = new DataManager();
	
	/// <summary>
	/// Builds the folder of the generated client XML tables from Application.dataPath. loadTable
	/// appends the file name, so the trailing slash is required.
	/// </summary>
	private string getDataXmlPath()
	{
		return string.Format("{0}/Datatable/XML_GEN/Client/", Application.dataPath);
	}

	/// <summary>
	/// 현재 XML파일들을 읽어서 데이터-테이블을 만들어낸다.
	/// </summary>
	public static bool MakeData()
	{
		// Normal Tables
		_instance.loadTable<DTUserExp>(_instance._userExpList, "UserExp.xml");
		_instance.loadTable<DTUnit>(_instance._unitList, "Unit.xml");
		_instance.loadTable<DTUnitExp>(_instance._unitExpList, "UnitExp.xml");
		_instance.loadTable<DTUnitExp>(_instance._unitExpList, "UnitExp.xml");
		_instance.loadTable<DTUnitProperty>(_instance._unitPropertyList, "UnitProperty.xml");
		_instance.loadTable<DTUnitPropertyGroup>(_instance._unitPropertyGroupList, "UnitPropertyGroup.xml");
		_instance.loadTable<DTMonster>(_instance._monsterList, "Monster.xml");
		_instance.loadTable<DTSkillCard>(_instance._skillCardList, "SkillCard.xml");
		_instance.loadTable<DTSkill>(_instance._skillList, "Skill.xml");
		_instance.loadTable<DTPassiveSkill>(_instance._passiveSkillList, "PassiveSkill.xml");
		
		_instance.loadTable<DTGear>(_instance._gearList, "Gear.xml");
		
		_instance.loadTable<DTSkillCardAwakeMaterial>(_instance._skillCardAwakeMaterial, "SkillCardAwakeMaterial.xml");
		
		_instance.loadTable<DTItem>(_instance._itemList, "Item.xml");
		_instance.loadTable<DTGearDisassemble>(_instance._gearDisassembleList, "GearDisassemble.xml");
		_instance.loadTable<DTGearEnchant>(_instance._gearEnchantList, "GearEnchant.xml");
		_instance.loadTable<DTGearPromotion>(_instance._gearPromotionList, "GearPromotion.xml");
		_instance.loadTable<DTGearCompose>(_instance._gearComposeList, "GearCompose.xml");
		
		_instance.loadTable<DTSound>(_instance._soundList, "Sound.xml");
		_instance.loadTable<DTGameText>(_instance._gameTextList, "GameText.xml");
		_instance.loadTable<DTStage>(_instance._stageList, "Stage.xml");
		_instance.loadTable<DTDungeon>(_instance._dungeonList, "Dungeon.xml");
		_instance.loadTable<DTDungeonEvent>(_instance._dungeonEventList, "DungeonEvent.xml");
		_instance.loadTable<DTRuin>(_instance._ruinList, "Ruin.xml");
		_instance.loadTable<DTMaze>(_instance._mazeList, "Maze.xml");
		_instance.loadTable<DTTreasure>(_instance._treasureList, "Treasure.xml");
		_instance.loadTable<DTUnitFormation>(_instance._unitFormationList, "UnitFormation.xml");
		_instance.loadTable<DTGatcha>(_instance._gatchaList, "Gatcha.xml");
		_instance.loadTable<DTGoods>(_instance._goodsList, "Goods.xml");
		
		_instance.loadTable<DTStory>(_instance._storyList, "Story.xml");
		_instance.loadTable<DTCombo>(_instance._comboList, "Combo.xml");
		_instance.loadTable<DTAchievement>(_instance._achievementList, "Achievement.xml");
		_instance.loadTable<DTCardBook>(_instance._cardbookList, "CardBook.xml");
		_instance.loadTable<DTTutorial>(_instance._tutorialList, "Tutorial.xml");
		_instance.loadTable<DTTip>(_instance._tipList, "Tip.xml");
		_instance.loadTable<DTSupporter>(_instance._supporterList, "Supporter.xml");
		_instance.loadTable<DTSubStoryGroup>(_instance._subStoryGroupList, "SubStoryGroup.xml");
		

		// This runs after all tables are read, so every AwakeCardID target is already present. It
		// runs before serialization, so the OriginCardID links are stored in data.bytes.
		_instance.loadHiddenData();
		
		// ▼ 바이너리 파일을 적용한 버젼  
		string path = string.Format("{0}/Resources/Data/data.bytes", Application.dataPath);
		// FileMode.Create replaces any existing data.bytes. The file is placed under
		// Resources/Data so that Resources.Load("Data/data") in LoadData finds it as a TextAsset.
		using(FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write)) 
		{
			using(StreamWriter sw = new StreamWriter(fs, new UTF8Encoding(false)))
			{
			  	BinaryFormatter bf = new BinaryFormatter();
			  	
		   		// Serializes the entire instance, _isLoaded included, to the underlying
		   		// FileStream.
		   		bf.Serialize(sw.BaseStream, _instance);
		   		
			  	sw.Close();
			}
		}
		
		// Returns true on every path. A read or write failure surfaces as an exception instead,
		// while a duplicate key only logs and leaves that table partly filled.
		return true;
	}

	/// <summary>
	/// 데이터 읽기
	/// </summary>
	public static void LoadData()
	{
		// Resources.Load takes the path under Resources without an extension, so this loads the
		// data.bytes file written by MakeData. If the asset is absent, ta is null and
		// LoadData(TextAsset) fails on ta.bytes unless data is already loaded.
		TextAsset ta = Resources.Load("Data/data") as TextAsset;
		
		LoadData( ta );
	}

	
	public static void LoadGameData()
	{
		// The option file is read first because ReloadLocalTextData chooses its branch from the
		// language stored in it.
		GameOption.Inst.LoadOptionFile();
		
		TextManager.LoadTextData();
		LoadData();
		ReloadLocalTextData();
	}

	/// <summary>
	/// Clearing _isLoaded forces LoadData to deserialize data.bytes again, which discards the rows
	/// that earlier ParseLocalText calls worked on. ReloadLocalTextData then applies text for the
	/// current language. TextManager is not reloaded here.
	/// </summary>
	public static void ReLoadGameData()
	{
		_instance._isLoaded = false;
		LoadData();
		ReloadLocalTextData();
	}

	/// <summary>
	/// Follows the same order as the parameterless LoadGameData, but takes both serialized assets
	/// from the caller instead of from Resources.
	/// </summary>
	public static void LoadGameData( TextAsset dataTextAsset, TextAsset localTextAsset )
	{
		GameOption.Inst.LoadOptionFile();
		
		TextManager.LoadTextData(localTextAsset);
		LoadData(dataTextAsset);
		ReloadLocalTextData();
	}
	

	/// <summary>
	/// Data is loaded at most once until ReLoadGameData clears the flag.
	/// </summary>
	public static void LoadData( TextAsset ta )
	{
		if( _instance._isLoaded )
			return;
		
		using (MemoryStream ms = new MemoryStream(ta.bytes))
		{
		 	BinaryFormatter bf = new BinaryFormatter();
			// Replaces the static instance wholesale rather than filling the existing
			// dictionaries. The "as" cast yields null if the asset holds another type, and the
			// flag assignment below would then throw.
			_instance = bf.Deserialize(ms) as DataManager;
			ms.Close();
		}
		
		_instance._isLoaded = true;
	}
	
	public static void ReloadLocalTextData()
	{
		// 한글일 경우는 예외 처리 (현재는 의미 없음, default가 한글)
		if( GameOption.Inst.GetOptionData().languageType == eLanguageType.Korean )
			return;
		
		// Normal Tables
		_instance.loadLocalText<DTUserExp>(_instance._userExpList);
		// These calls run on the current _instance, so they must follow LoadData, which swaps that
		// instance out.
		_instance.loadLocalText<DTUnit>(_instance._unitList);
		_instance.loadLocalText<DTUnitExp>(_instance._unitExpList);
		_instance.loadLocalText<DTUnitExp>(_instance._unitExpList);
		_instance.loadLocalText<DTUnitProperty>(_instance._unitPropertyList);
		_instance.loadLocalText<DTUnitPropertyGroup>(_instance._unitPropertyGroupList);
		_instance.loadLocalText<DTMonster>(_instance._monsterList);
		_instance.loadLocalText<DTSkillCard>(_instance._skillCardList);
		_instance.loadLocalText<DTSkill>(_instance._skillList);
		_instance.loadLocalText<DTPassiveSkill>(_instance._passiveSkillList);
		
		_instance.loadLocalText<DTGear>(_instance._gearList);
		
		_instance.loadLocalText<DTSkillCardAwakeMaterial>(_instance._skillCardAwakeMaterial);
		
		_instance.loadLocalText<DTItem>(_instance._itemList);
		_instance.loadLocalText<DTGearDisassemble>(_instance._gearDisassembleList);
		_instance.loadLocalText<DTGearEnchant>(_instance._gearEnchantList);
		_instance.loadLocalText<DTGearPromotion>(_instance._gearPromotionList);
		_instance.loadLocalText<DTGearCompose>(_instance._gearComposeList);
		
		_instance.loadLocalText<DTSound>(_instance._soundList);
		_instance.loadLocalText<DTGameText>(_instance._gameTextList);
		_instance.loadLocalText<DTStage>(_instance._stageList);
		_instance.loadLocalText<DTDungeon>(_instance._dungeonList);
		_instance.loadLocalText<DTDungeonEvent>(_instance._dungeonEventList);
		_instance.loadLocalText<DTRuin>(_instance._ruinList);
		_instance.loadLocalText<DTMaze>(_instance._mazeList);
		_instance.loadLocalText<DTTreasure>(_instance._treasureList);
		_instance.loadLocalText<DTUnitFormation>(_instance._unitFormationList);
		_instance.loadLocalText<DTGatcha>(_instance._gatchaList);
		_instance.loadLocalText<DTGoods>(_instance._goodsList);
		
		_instance.loadLocalText<DTStory>(_instance._storyList);
		_instance.loadLocalText<DTCombo>(_instance._comboList);
		_instance.loadLocalText<DTAchievement>(_instance._achievementList);
		_instance.loadLocalText<DTCardBook>(_instance._cardbookList);
		_instance.loadLocalText<DTTutorial>(_instance._tutorialList);
		_instance.loadLocalText<DTTip>(_instance._tipList);
		_instance.loadLocalText<DTSupporter>(_instance._supporterList);
		_instance.loadLocalText<DTSubStoryGroup>(_instance._subStoryGroupList);
	}
	
	
	#region Data Get

	/// <summary>
	/// Like most single-row getters below, this checks the key with ContainsKey and returns null
	/// when the row is missing, so callers must test for null.
	/// </summary>
	public static DTUnit GetDTUnit(int dataId)
	{
		if(_instance._unitList.ContainsKey(dataId))
		{
			return _instance._unitList[dataId];
		}else
		{
			return null;
		}
	}

	/// <summary>
	/// Returns the live dictionary, not a copy, so a caller that adds or removes entries changes
	/// the shared table. The same holds for the other list getters.
	/// </summary>
	public static Dictionary<int, DTItem> GetDTItemList()
	{
		return _instance._itemList;
	}

	
	public static DTUserExp GetDTUserExp(int dataId)
	{
		if(_instance._userExpList.ContainsKey(dataId))
		{
			return _instance._userExpList[dataId];
		}else
		{
			return null;
		}
	}

	public static DTUnitExp GetDTUnitExp(int dataId)
	{
		if(_instance._unitExpList.ContainsKey(dataId))
		{
			return _instance._unitExpList[dataId];
		}else
		{
			return null;
		}
	}
	
	public static DTUnitProperty GetDTUnitProperty(int dataId)
	{
		if(_instance._unitPropertyList.ContainsKey(dataId))
		{
			return _instance._unitPropertyList[dataId];
		}else
		{
			return null;
		}
	}
		
	public static DTUnitPropertyGroup GetDTUnitPropertyGroup(int dataId)
	{
		if(_instance._unitPropertyGroupList.ContainsKey(dataId))
		{
			return _instance._unitPropertyGroupList[dataId];
		}else
		{
			return null;
		}
	}
	
	public static DTMonster GetDTMonster(int dataId)
	{
		if(_instance._monsterList.ContainsKey(dataId))
		{
			return _instance._monsterList[dataId];
		}else
		{
			return null;
		}
	}
	
	public static Dictionary<int, DTMonster> GetDTMonsterList()
	{
		return _instance._monsterList;
	}
	
	public static Dictionary<int, DTSkillCard> GetDTSkillCardList()
	{
		return _instance._skillCardList;
	}

	public static DTSkillCard GetDTSkillCard(int dataId)
	{
		if(_instance._skillCardList.ContainsKey(dataId))
		{
			return _instance._skillCardList[dataId];
		}else
		{
			return null;
		}
	}
	
	public static DTSkill GetDTSkill(int dataId)
	{
		if(_instance._skillList.ContainsKey(dataId))
		{
			return _instance._skillList[dataId];
		}else
		{
			return null;
		}
	}
	
	public static DTPassiveSkill GetDTPassiveSkill(int dataId)
	{
		if(_instance._passiveSkillList.ContainsKey(dataId))
		{
			return _instance._passiveSkillList[dataId];
		}else
		{
			return null;
		}
	}
	
	
	
	public static DTGear GetDTGear(int dataId)
	{
		if(_instance._gearList.ContainsKey(dataId))
		{
			return _instance._gearList[dataId];
		}else
		{
			return null;
		}
	}
	
	
	public static DTSkillCardAwakeMaterial GetDTSkillCardAwakeMaterial(int dataId)
	{
		if(_instance._skillCardAwakeMaterial.ContainsKey(dataId))
		{
			return _instance._skillCardAwakeMaterial[dataId];
		}else
		{
			return null;
		}
	}

	public static DTItem GetDTItem(int dataId)
	{
		if(_instance._itemList.ContainsKey(dataId))
		{
			return _instance._itemList[dataId];
		}else
		{
			return null;
		}
	}
	
	/// <summary>
	/// The table holds rows under their own GetKey. DTGearDisassemble.GetKey must build the same
	/// number from rank, attribute and enchant count for a row to be found.
	/// </summary>
	public static DTGearDisassemble GetDTGearDisassemble(eGearRank rank, eAttribute attribute, int enchantCount)
	{
		if(_instance._gearDisassembleList.ContainsKey(DTGearDisassemble.GetKey(rank, attribute, enchantCount)))
		{
			return _instance._gearDisassembleList[DTGearDisassemble.GetKey(rank, attribute, enchantCount)];
		}else
		{
			return null;
		}
	}
	
	/// <summary>
	/// The lookup key is composed from rank, attribute and enchant count, and it must equal the key
	/// the row reported when it was loaded.
	/// </summary>
	public static DTGearEnchant GetDTGearEnchant(eGearRank rank, eAttribute attribute, int enchantCount)
	{
		if(_instance._gearEnchantList.ContainsKey(DTGearEnchant.GetKey(rank, attribute, enchantCount)))
		{
			return _instance._gearEnchantList[DTGearEnchant.GetKey(rank, attribute, enchantCount)];
		}else
		{
			return null;
		}
	}
	
	/// <summary>
	/// The lookup key is composed from rank and attribute only.
	/// </summary>
	public static DTGearPromotion GetDTGearPromotion(eGearRank rank, eAttribute attribute)
	{
		if(_instance._gearPromotionList.ContainsKey(DTGearPromotion.GetKey(rank, attribute)))
		{
			return _instance._gearPromotionList[DTGearPromotion.GetKey(rank, attribute)];
		}else
		{
			return null;
		}
	}
	
	public static DTGearCompose GetDTGearCompose(int id)
	{
		if(_instance._gearComposeList.ContainsKey(id))
		{
			return _instance._gearComposeList[id];
		}else
		{
			return null;
		}
	}

	
	public static DTSound GetDTSound(string dataSId)
	{
		if( _instance._soundList.ContainsKey(dataSId) )
		{
			return _instance._soundList[dataSId];
		}else
		{
			return null;
		}
	}
	
	/// <summary>
	/// A missing id yields the literal text #INVALID_TEXT rather than null, so a bad id shows on
	/// screen instead of throwing.
	/// </summary>
	public static string GetGameText(string dataSId)
	{
		if( _instance._gameTextList.ContainsKey(dataSId) )
		{
			return _instance._gameTextList[dataSId].CONTENTS;
		}else
		{
			return "#INVALID_TEXT";
		}
	}
	
	/// <summary>
	/// CONTENTS is used as a format string: with CONTENTS "{0} gold" and an argument of 100, the
	/// result is "100 gold". A missing id returns #INVALID_TEXT unformatted. Placeholders in
	/// CONTENTS that have no matching argument make string.Format throw FormatException.
	/// </summary>
	public static string GetGameText(string dataSId, params object[] args)
	{
		if( _instance._gameTextList.ContainsKey(dataSId) )
		{
			return string.Format(_instance._gameTextList[dataSId].CONTENTS, args );
		}else
		{
			return "#INVALID_TEXT";
		}
	}
	
	/// <summary>
	/// The enum value cast to int is the row key, so rows must carry keys equal to
	/// eUnitFormationType values to be found. The gatcha and tutorial getters work the same way.
	/// </summary>
	public static DTUnitFormation GetUnitFormation(eUnitFormationType unitFormationType)
	{
		if(_instance._unitFormationList.ContainsKey((int)unitFormationType))
		{
			return _instance._unitFormationList[(int)unitFormationType];
		}else
		{
			return null;
		}
	}

	public static DTStage GetDTStage(int dataId)
	{
		if(_instance._stageList.ContainsKey(dataId))
		{
			return _instance._stageList[dataId];
		}else
		{
			return null;
		}
	}

	public static Dictionary<int, DTStage> GetDTStageList()
	{
		return _instance._stageList;
	}

	public static DTDungeon GetDTDungeon(int dataId)
	{
		if(_instance._dungeonList.ContainsKey(dataId))
		{
			return _instance._dungeonList[dataId];
		}else
		{
			return null;
		}
	}

	public static DTDungeonEvent GetDTDungeonEvent(int dataId)
	{
		if(_instance._dungeonEventList.ContainsKey(dataId))
		{
			return _instance._dungeonEventList[dataId];
		}else
		{
			return null;
		}
	}

	public static DTRuin GetDTRuin(int dataId)
	{
		if(_instance._ruinList.ContainsKey(dataId))
		{
			return _instance._ruinList[dataId];
		}else
		{
			return null;
		}
	}

	public static DTMaze GetDTMaze(int dataId)
	{
		if(_instance._mazeList.ContainsKey(dataId))
		{
			return _instance._mazeList[dataId];
		}else
		{
			return null;
		}
	}

	public static DTTreasure GetDTTreasure(int dataId)
	{
		if(_instance._treasureList.ContainsKey(dataId))
		{
			return _instance._treasureList[dataId];
		}else
		{
			return null;
		}
	}

	public static DTGatcha GetDTGatcha(eGatchaType type)
	{
		if(_instance._gatchaList.ContainsKey((int)type))
		{
			return _instance._gatchaList[(int)type];
		}else
		{
			return null;
		}
	}

	public static DTGoods GetDTGoods(int dataId)
	{
		if(_instance._goodsList.ContainsKey(dataId))
		{
			return _instance._goodsList[dataId];
		}else
		{
			return null;
		}
	}

	public static Dictionary<int, DTGoods> GetDTGoodsList()
	{
		return _instance._goodsList;
	}

	public static DTStory GetDTStory(int dataId)
	{
		if(_instance._storyList.ContainsKey(dataId))
		{
			return _instance._storyList[dataId];
		}else
		{
			return null;
		}
	}

	public static DTCombo GetDTCombo(int dataId)
	{
		if(_instance._comboList.ContainsKey(dataId))
		{
			return _instance._comboList[dataId];
		}else
		{
			return null;
		}
	}

	public static Dictionary<int, DTCombo> GetDTComboList()
	{
		return _instance._comboList;
	}

	public static DTAchievement GetDTAchievement(int dataId)
	{
		if(_instance._achievementList.ContainsKey(dataId))
		{
			return _instance._achievementList[dataId];
		}else
		{
			return null;
		}
	}

	public static Dictionary<int, DTAchievement> GetDTAchievementList()
	{
		return _instance._achievementList;
	}

	public static DTCardBook GetDTCardBook(int dataId)
	{
		if(_instance._cardbookList.ContainsKey(dataId))
		{
			return _instance._cardbookList[dataId];
		}else
		{
			return null;
		}
	}

	public static Dictionary<int, DTCardBook> GetDTCardBookList()
	{
		return _instance._cardbookList;
	}

	public static DTTutorial GetDTTutorial(eTutorialType tutorialType)
	{
		if(_instance._tutorialList.ContainsKey((int)tutorialType))
		{
			return _instance._tutorialList[(int)tutorialType];
		}else
		{
			return null;
		}
	}

	public static DTTip GetDTTip(int dataId)
	{
		if(_instance._tipList.ContainsKey(dataId))
		{
			return _instance._tipList[dataId];
		}else
		{
			return null;
		}
	}

	public static Dictionary<int, DTTip> GetDTTipList()
	{
		return _instance._tipList;
	}

	
	public static DTSupporter GetDTSupporter(string id)
	{
		if(_instance._supporterList.ContainsKey(id))	
		{
			return _instance._supporterList[id];
		}else
		{
			return null;
		}
	}


	public static Dictionary<int, DTSubStoryGroup> GetDTSubStoryGroupList()
	{
		return _instance._subStoryGroupList;
	}

	/// <summary>
	/// Scans every group's SubStoryList for the id and returns the first group that contains it, or
	/// null. Dictionary enumeration order is not defined, so if an id appears in two groups, which
	/// one is returned is not fixed. The cost grows with the total length of all the lists.
	/// </summary>
	public static DTSubStoryGroup GetDTSubStoryGroup(int subStoryStageDataID)
	{
		foreach(KeyValuePair<int, DTSubStoryGroup> item in _instance._subStoryGroupList)
		{
			// 루프를 돌며 ID가 있는지 찾는다
			for(int i = 0; i < item.Value.SubStoryList.Length; ++i)
			{
				if(subStoryStageDataID == item.Value.SubStoryList[i])
				{
					return item.Value;
				}
			}
		}

		return null;
	}

	#endregion
	
	
	/// <summary>
	/// Reads unit 1 and the sound row "Test" directly through the indexer, so it throws
	/// KeyNotFoundException if either row is absent.
	/// </summary>
	public static void Test()
	{
		Debug.Log( _instance._unitList[1].ID );
		Debug.Log( _instance._soundList["Test"].FileName );
	}
	
	#region private function
	/// <summary>
	/// Post-processing that runs only inside MakeData, after all tables have been read.
	/// </summary>
	void loadHiddenData()
	{
		loadHiddenDataSkillCard();
	}

	/// <summary>
	/// 히든 데이터 스킬카드 연결
	/// </summary>
	void loadHiddenDataSkillCard()
	{
		// 하나씩 루프를 돌며 각각이 각성카드인지 확인
		foreach(KeyValuePair<int, DTSkillCard> item in _instance._skillCardList)
		{
			// Example: card 10 with AwakeCardID 20 sets card 20's OriginCardID to 10. An id that
			// is zero, negative or absent from the table is skipped. If several cards name the
			// same awake card, the one enumerated last wins. Only row fields change, not the
			// dictionary, so writing during the foreach is allowed.
			if(0 < item.Value.AwakeCardID && _instance._skillCardList.ContainsKey(item.Value.AwakeCardID)) // 각성카드인경우
			{
				_instance._skillCardList[item.Value.AwakeCardID].OriginCardID = item.Value.ID;
			}
		}
	}

	/// <summary>
	/// Clears the target first, so loading the same table again replaces it rather than appending.
	/// Each XML node named record becomes a new T that reads itself through SetXmlReader and Parse,
	/// and is stored under GetKey. A duplicate key makes Dictionary.Add throw; the error is logged
	/// and the method returns, keeping the rows added so far and dropping the rest of the file.
	/// </summary>
	private void loadTable<T>(Dictionary<int, T> list, string fileName) where T:Data, new()
	{
		list.Clear();
		
		using(XmlReader xmlReader = XmlReader.Create(getDataXmlPath() + fileName))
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
					list.Add(data.GetKey(), data);
				}catch(ArgumentException argEx)
				{
					Log.Error(LogModule.Data, "DataManager::loadTable Error : Duplicate Key - Table:{0} Key:{1} Msg:{2}", new object[] { data.GetType(), data.GetKey(), argEx.Message });
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Same as the int version, but keyed by GetStringKey.
	/// </summary>
	private void loadTable<T>(Dictionary<string, T> list, string fileName) where T:Data, new()
	{
		list.Clear();
		
		using(XmlReader xmlReader = XmlReader.Create(getDataXmlPath() + fileName))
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
					Log.Error(LogModule.Data, "DataManager::loadTable Error : Duplicate StringKey - Table:{0} Key:{1} Msg:{2}", new object[] { data.GetType(), data.GetStringKey(), argEx.Message });
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Fills an id-keyed table and a string-keyed table from one file. Rows whose string key is "0"
	/// go only into the id table. If the id add succeeds and the string add throws, that row stays
	/// in listByID and loading stops.
	/// </summary>
	private void loadTable<T>(Dictionary<int, T> listByID, Dictionary<string, T> listByString, string fileName) where T:Data, new()
	{
		listByID.Clear();
		listByString.Clear();
		
		using(XmlReader xmlReader = XmlReader.Create(getDataXmlPath() + fileName))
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
					listByID.Add(data.GetKey(), data);
					if(data.GetStringKey() != "0")
					{
						listByString.Add(data.GetStringKey(), data);
					}
				}catch(ArgumentException argEx)
				{
					Log.Error(LogModule.Data, "DataManager::loadTable Error : Duplicate Key Or StringKey - Table:{0} Key:{1} StringKey:{2} Msg:{3}", new object[] { data.GetType(), data.GetKey(), data.GetStringKey(), argEx.Message });
					return;
				}
			}
		}
	}
	
	/// <summary>
	/// Applies ParseLocalText to each stored row in place. Keys and table size stay unchanged, and
	/// an empty table does nothing.
	/// </summary>
	private void loadLocalText<T>(Dictionary<int, T> list) where T:Data, new()
	{
		foreach(KeyValuePair<int, T> iter in list)
		{
			iter.Value.ParseLocalText();
		}
	}
	
	private void loadLocalText<T>(Dictionary<string, T> list) where T:Data, new()
	{
		foreach(KeyValuePair<string, T> iter in list)
		{
			iter.Value.ParseLocalText();
		}
	}
	#endregion
}
