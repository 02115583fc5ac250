// The host's part of the Unity player and editor: the paths and the data build.
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;

public static class Player
{
	// Application.dataPath is the checkout's src/Assets; saves go under the user's home unless LOSTKEEPER_DATA names another folder
	public static void SetPaths()
	{
		for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
		{
			string assets = Path.Combine(d.FullName, "src", "Assets");
			if (Directory.Exists(assets))
			{
				Application.dataPath = assets;
				break;
			}
		}
		string data = Environment.GetEnvironmentVariable("LOSTKEEPER_DATA");
		Application.persistentDataPath = string.IsNullOrEmpty(data) ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".lostkeeper") : data;
	}

	// the editor menu's data build: Datatable/*.xml into Resources/Data/*.bytes, with "." decimals whatever the machine's culture
	public static bool BuildData()
	{
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		Directory.CreateDirectory(Path.Combine(Application.dataPath, "Resources", "Data"));
		bool ok = DataManager.MakeData() && TextManager.MakeTextData() && new ConfigLoader().MakeSerializeFile();
		Console.WriteLine(ok ? "data built in " + Path.Combine(Application.dataPath, "Resources", "Data") : "data build failed");
		return ok;
	}

	// a line from the console, for the phone's taps and keys: `Type.Method` taps the button that calls that public
	// method of the live object of that type; a KeyCode name presses that key (Escape: Android's Back)
	public static void Tap(string line)
	{
		if (Enum.IsDefined(typeof(KeyCode), line))
		{
			Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), line));
			return;
		}
		int dot = line.LastIndexOf('.');
		Type type = dot > 0 ? typeof(GameManager).Assembly.GetType(line.Substring(0, dot)) : null;
		MethodInfo method = type == null ? null : type.GetMethod(line.Substring(dot + 1), BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
		UnityEngine.Object target = method == null ? null : UnityEngine.Object.FindObjectOfType(type);
		if (target == null)
		{
			Console.WriteLine(line + ": nothing to tap");
			return;
		}
		Engine.Invoke(target, method, null);
	}
}
