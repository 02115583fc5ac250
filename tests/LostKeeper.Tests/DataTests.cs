/*
 * Checks the data pipeline on a copy of the asset tables. The Player's data build writes
 * localdata.bytes, the getters return typed rows in the chosen language, and the login picks the
 * saved language. A debug scene logs what it reads, and broken XML rows either log or throw. Tests
 * that change the data path or the language undo it in finally through Restore, which makes a new
 * device and reloads the data, so later tests see the normal tables.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// the data build, the data load, the data test scene and the rules the tables rest on
public class DataTests
{
	/// <summary>
	/// Language and culture are saved before the test and restored in finally, because both are
	/// process-wide and the assembly runs its tests one at a time.
	/// </summary>
	[Fact]
	public void TheDataBuild_GivesTheTablesBackThroughTheGetters()
	{
		Game.NewDevice();
		eLanguageType language = Language;
		CultureInfo culture = CultureInfo.CurrentCulture;
		try
		{
			string assets = CopyAssets();
			// BuildData runs after CopyAssets has pointed Application.dataPath at the copy, so the
			// bytes file appears in the temp tree, as the next line checks.
			Assert.True(Player.BuildData());
			Assert.True(File.Exists(Path.Combine(assets, "Resources", "Data", "localdata.bytes")));
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");		// a device whose decimals take a comma still reads the config's dots
			Language = eLanguageType.Korean;
			// The reload follows the switch to Korean, so the names below come back in Korean.
			DataManager.ReLoadGameData();
			Config.LoadConfig();

			DTUnit unit = DataManager.GetDTUnit(1);
			Assert.Equal("세라", unit.UnitName);
			Assert.Equal(eAttribute.Fire, unit.Attribute);
			Assert.Equal(620, unit.HP);
			Assert.Equal(new[] { 1, 2, 3 }, unit.PropertyGroupList);
			Assert.Equal(400, DataManager.GetDTGearEnchant(eGearRank.Normal, eAttribute.Fire, 1).NeedGold);
			DTGatcha gatcha = DataManager.GetDTGatcha(eGatchaType.Gatcha_Gold10);
			Assert.Equal(eGatchaRankType.Special, gatcha.FixCardRank);
			Assert.Equal(9000, gatcha.GatchaCostValue);
			Assert.Equal(0.02f, gatcha.RareRate);
			Assert.Equal("ui_panel", DataManager.GetDTSound("Test").FileName);
			Assert.Equal(new[] { 3, 1 }, Config.DEFAULT_UNIT_LIST);
			Assert.Equal(2.5f, Config.ATTACK_SPEED_MAX);
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
			Restore(language);
		}
	}

	// the login scene loads the config and the data in the saved language; a language change reloads them
	[Fact]
	public void TheLoginLoadsTheDataInTheSavedLanguage_AndKoreanKeepsTheBaseText()
	{
		Game.NewDevice();
		eLanguageType language = Language;
		try
		{
			// English is written to the option file, then the in-memory language is set back to
			// Korean. Only the login reading the file can turn it back to EN, as the first
			// assertion shows.
			Language = eLanguageType.EN;
			GameOption.Inst.WriteOptionFile();
			Language = eLanguageType.Korean;
			Game.ToLobby();

			Assert.Equal(eLanguageType.EN, Language);
			Assert.Equal("Sera", DataManager.GetDTUnit(1).UnitName);
			Assert.Equal("Gold Draw x10", DataManager.GetDTGatcha(eGatchaType.Gatcha_Gold10).Name);
			Assert.Equal(new[] { 8, 16, 31, 18 }, Config.DEFAULT_CARD_LIST);

			Language = eLanguageType.Korean;
			// The reload after setting Korean brings back the base Korean text for the same rows.
			DataManager.ReLoadGameData();
			Assert.Equal("세라", DataManager.GetDTUnit(1).UnitName);
			Assert.Equal("골드 10연 뽑기", DataManager.GetDTGatcha(eGatchaType.Gatcha_Gold10).Name);
			Assert.Equal(0, Engine.ExceptionCount);
		}
		finally
		{
			Restore(language);
		}
	}

	[Fact]
	public void TheDataTestScene_LogsTheFirstUnitAndTheTestSound()
	{
		Game.NewDevice();
		string log = Game.Capture(() =>
		{
			// The scene is loaded and run for one frame inside Capture, so its log lines land in
			// the returned string.
			Engine.LoadSceneNow("sc_test");
			Engine.Frame();
		});

		string[] lines = log.Split('\n').Select(l => l.Trim()).ToArray();
		Assert.Contains(lines, l => l.EndsWith("] 1"));
		Assert.Contains(lines, l => l.EndsWith("] ui_panel"));
		Assert.Equal(0, Engine.ExceptionCount);
	}

	// a duplicate key logs and stops that table only; an absent int attribute is 0, an absent enum attribute throws
	[Fact]
	public void ADuplicateKeyStopsItsTable_AMissingIntIsZero_AMissingEnumThrows()
	{
		Game.NewDevice();
		eLanguageType language = Language;
		try
		{
			// Only the copied tables are edited: unit 1's HP of 620 is removed and the row with ID
			// 2 is written twice.
			string client = Path.Combine(CopyAssets(), "Datatable", "XML_GEN", "Client");
			string units = Path.Combine(client, "Unit.xml");
			string[] rows = File.ReadAllLines(units);
			string row2 = rows.First(r => r.Contains("ID=\"2\""));
			// The lines are joined with \n before the replacements, so the edited file uses \n
			// line ends whatever the source had.
			File.WriteAllText(units, string.Join("\n", rows).Replace(" HP=\"620\"", "").Replace(row2, row2 + "\n" + row2));

			string log = Game.Capture(() => Assert.True(DataManager.MakeData()));
			Assert.Contains("Duplicate Key - Table:DTUnit Key:2", log);
			// The test expects unit 1's HP to be 0 because its attribute is gone. Unit 2 is read
			// before the repeat, and unit 3 after it is absent. The next table, DTUnitExp, still
			// loads.
			Assert.Equal(0, DataManager.GetDTUnit(1).HP);
			Assert.Equal(480, DataManager.GetDTUnit(2).HP);
			Assert.Null(DataManager.GetDTUnit(3));
			Assert.NotNull(DataManager.GetDTUnitExp(1));

			string sounds = Path.Combine(client, "Sound.xml");
			// Removing Type from the sound rows leaves an enum attribute absent, and MakeData then
			// throws ArgumentNullException instead of returning.
			File.WriteAllText(sounds, File.ReadAllText(sounds).Replace(" Type=\"BGM\"", ""));
			Assert.Throws<ArgumentNullException>(() => DataManager.MakeData());
		}
		finally
		{
			Restore(language);
		}
	}

	/// <summary>
	/// Reads and writes the language on GameOption's current data. NewProcess replaces that
	/// GameOption, so a value set before Game.NewDevice is lost.
	/// </summary>
	static eLanguageType Language
	{
		get { return GameOption.Inst.GetOptionData().languageType; }
		set { GameOption.Inst.GetOptionData().languageType = value; }
	}

	// a copy of the tables under a temp Application.dataPath, with an empty Resources/Data for the build
	static string CopyAssets()
	{
		string source = Path.Combine(Application.dataPath, "Datatable");
		string assets = Path.Combine(Game.SaveFolder, "Assets");
		// Only .xml files are copied, keeping their folders under Datatable. File.Copy needs no
		// overwrite because SaveFolder is a new GUID folder for each device.
		foreach (string file in Directory.GetFiles(source, "*.xml", SearchOption.AllDirectories))
		{
			string copy = Path.Combine(assets, "Datatable", Path.GetRelativePath(source, file));
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(file, copy);
		}
		Directory.CreateDirectory(Path.Combine(assets, "Resources", "Data"));
		Application.dataPath = assets;
		return assets;
	}

	// the checkout's Assets, the language and the data as they were
	static void Restore(eLanguageType language)
	{
		// NewDevice comes first because it replaces GameOption; the language is set on the new
		// options and the data reloaded in it.
		Game.NewDevice();
		Language = language;
		DataManager.ReLoadGameData();
	}
}
