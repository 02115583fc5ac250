// Stand-in for Unity's runtime services: coroutine yields, Time, Input, Application, PlayerPrefs, Debug, Screen,
// SystemInfo, Handheld, WWW and SceneManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal static readonly Coroutine Finished = new Coroutine(null, null) { _done = true };
		internal readonly MonoBehaviour _owner;
		internal readonly IEnumerator _routine;
		internal bool _done;
		internal Coroutine _wait;
		internal float _waitUntil;
		internal bool _endOfFrame;
		internal int _lastStep;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			_owner = owner;
			_routine = routine;
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;

		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float realtimeSinceStartup { get; private set; }

		internal static void Advance(float step)
		{
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			realtimeSinceStartup += step;
		}

		internal static void Reset()
		{
			timeScale = 1f;
			deltaTime = unscaledDeltaTime = time = realtimeSinceStartup = 0f;
		}
	}

	public enum KeyCode
	{
		None = 0,
		Escape = 27,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> _pressed = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();

		// no keys are held unless a caller presses one (Engine.PressKey): it is down during the next frame
		internal static void Press(KeyCode key) { _pressed.Add(key); }

		internal static void BeginFrame()
		{
			_down.Clear();
			_down.UnionWith(_pressed);
			_pressed.Clear();
		}

		internal static void EndFrame() { _down.Clear(); }

		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
	}

	public enum SystemLanguage
	{
		Chinese,
		ChineseSimplified,
		ChineseTraditional,
		English,
		Japanese,
		Korean,
	}

	public static class Application
	{
		static string _persistentDataPath;

		// the host (the Player) sets the paths
		public static string dataPath { get; set; }

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(_persistentDataPath);
				return _persistentDataPath;
			}
			set
			{
				_persistentDataPath = value;
				PlayerPrefs.Reload();
			}
		}

		public static string streamingAssetsPath
		{
			get { return _streamingAssetsPath ?? dataPath + "/StreamingAssets"; }
			set { _streamingAssetsPath = value; }
		}
		static string _streamingAssetsPath;

		public static SystemLanguage systemLanguage = FromCulture(CultureInfo.CurrentUICulture);

		static SystemLanguage FromCulture(CultureInfo culture)
		{
			switch (culture.TwoLetterISOLanguageName)
			{
				case "ko": return SystemLanguage.Korean;
				case "ja": return SystemLanguage.Japanese;
				case "zh": return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				default: return SystemLanguage.English;
			}
		}

		// no browser here: the address is logged
		public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }

		// ends the Player's loop after this frame; scripts get OnApplicationQuit
		public static void Quit() { Engine.Quit(); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, int> _ints;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, int> Ints
		{
			get
			{
				if (_ints == null)
				{
					_ints = new Dictionary<string, int>();
					if (File.Exists(FilePath))
						_ints = JsonSerializer.Deserialize<Dictionary<string, int>>(File.ReadAllText(FilePath));
				}
				return _ints;
			}
		}

		internal static void Reload() { _ints = null; }

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			int value;
			return Ints.TryGetValue(key, out value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value)
		{
			Ints[key] = value;
			Save();
		}

		public static void Save() { File.WriteAllText(FilePath, JsonSerializer.Serialize(Ints)); }
	}

	public static class Debug
	{
		// the Player logs every line; tests may turn it down
		public static bool enabled = true;

		public static void Log(object message) { Write("", message); }
		public static void LogWarning(object message) { Write("Warning: ", message); }
		public static void LogError(object message) { Write("Error: ", message); }
		public static void LogFormat(string format, params object[] args) { Write("", string.Format(format, args)); }

		public static void LogException(Exception e)
		{
			Engine.ExceptionCount++;
			Write("Exception: ", e);
		}

		static void Write(string prefix, object message)
		{
			if (enabled)
				Console.WriteLine("[{0:F2}] {1}{2}", Time.realtimeSinceStartup, prefix, message);
		}
	}

	public static class Screen
	{
		public static int width { get { return 720; } }
		public static int height { get { return 1280; } }
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier
		{
			get { return "device-" + Environment.MachineName.GetHashCode().ToString("x8"); }
		}
	}

	public enum FullScreenMovieControlMode
	{
		Full,
		Minimal,
		CancelOnInput,
		Hidden,
	}

	public enum FullScreenMovieScalingMode
	{
		None,
		AspectFit,
		AspectFill,
		Fill,
	}

	public static class Handheld
	{
		// a device plays the movie full screen; nothing renders here, so it is logged
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
		{
			Debug.Log("[Handheld] PlayFullScreenMovie " + path);
			return true;
		}

		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			return PlayFullScreenMovie(path, bgColor, controlMode);
		}
	}

	// reads local files at once (the only use is a file under StreamingAssets); a missing file gives no bytes
	public class WWW
	{
		byte[] _bytes;

		public WWW(string url)
		{
			string path = url.StartsWith("file://") ? url.Substring(7) : url;
			_bytes = File.Exists(path) ? File.ReadAllBytes(path) : new byte[0];
		}

		public bool isDone { get { return true; } }
		public byte[] bytes { get { return _bytes; } }
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		// loads at the end of this frame: every root object not kept by DontDestroyOnLoad is destroyed, then the
		// scene's builder (registered by the Player) creates the scene's objects
		public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
	}
}

// Unity's UI module (uGUI): src imports it in nine files and uses none of it; a namespace is only seen across
// assemblies through a type in it
namespace UnityEngine.UI
{
	internal static class UIModule
	{
	}
}
