// Drives the game as the Player does: a fresh device (the engine reset, an empty save folder), the Player's scene
// builders, and frames until the game answers. A tap is the call of the handler its button calls.
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// All state here is static and shared, which is why the assembly turns off parallel test runs.
/// </summary>
public static class Game
{
	static bool _registered;

	public static string SaveFolder { get; private set; }

	// a new device: nothing saved, nobody signed in to Google Play
	public static void NewDevice()
	{
		// Game logs reach the console only when LOSTKEEPER_TEST_LOG is "1". Capture turns them on
		// for its own action.
		Debug.enabled = Environment.GetEnvironmentVariable("LOSTKEEPER_TEST_LOG") == "1";
		Player.SetPaths();
		// A fresh folder per device, so no test reads another test's save.
		SaveFolder = Path.Combine(Path.GetTempPath(), "lostkeeper-tests", Guid.NewGuid().ToString("N"));
		Application.persistentDataPath = SaveFolder;
		Application.systemLanguage = SystemLanguage.English;
		GooglePlayGames.PlayGamesPlatform.DeviceAccount = "";
		NewProcess();
		// NewDevice runs for every test, but the scenes are registered once per process.
		if (!_registered)
		{
			Scenes.Register();
			_registered = true;
		}
	}

	// the app is closed and started again on the same device
	public static void Restart()
	{
		// The account stays as it was, whereas NewDevice clears it.
		GooglePlayGames.PlayGamesPlatform.DeviceAccount = GooglePlayGames.PlayGamesPlatform.DeviceAccount;
		NewProcess();
	}

	// what a new process of the app starts without: the objects, the one user, the options (the loaded tables stay);
	// its random numbers are seeded so that a test plays the same every run
	static void NewProcess()
	{
		Engine.Reset();
		UnityEngine.Random.InitState(0);	// every run plays the same: the starting gears' rolls, the fights
		BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
		// Clearing the World singleton drops the last test's user. GameOption is rebuilt through
		// its non-public constructor.
		typeof(SSingleton<World>).GetField("m_instance", flags).SetValue(null, null);
		typeof(GameOption).GetField("_instance", flags).SetValue(null, Activator.CreateInstance(typeof(GameOption), true));
	}

	// the app starts: the first scene, then Next on the login scene's access notice
	public static void Start()
	{
		Engine.LoadSceneNow(Scenes.First);
		Assert.True(RunUntil(() => Find<UIAccessPanel>() != null, 60f), "the access notice did not open");
		Find<UIAccessPanel>().OnClickNext();
	}

	// from the first scene to the lobby (through the prolog on a new save)
	public static UIMainPanel ToLobby()
	{
		Start();
		// A longer limit than Start's, since a new save plays the prolog first.
		Assert.True(RunUntil(() => Lobby != null && Lobby.gameObject.activeInHierarchy, 120f), "the lobby did not open");
		return Lobby;
	}

	// a new device to the lobby out of the tutorial: the prolog's hidden skip (its four hot-spots in order) ends it
	// with skipTutorial, as the code allows
	public static UIMainPanel ToLobbySkippingTutorial(string googleAccount = "")
	{
		NewDevice();
		GooglePlayGames.PlayGamesPlatform.DeviceAccount = googleAccount;
		Start();
		Assert.True(RunUntil(() => Find<UIIntroPanel>() != null, 60f));
		Run(0.1f);
		UIIntroPanel intro = Find<UIIntroPanel>();
		intro.OnClickSkip1();
		intro.OnClickSkip2();
		intro.OnClickSkip3();
		intro.OnClickSkip4();
		Assert.True(RunUntil(() => Lobby != null && Lobby.gameObject.activeInHierarchy, 60f));
		Assert.Equal(eTutorialStep.None, User.GetTutorialStep());
		return Lobby;
	}

	public static UIMainPanel Lobby
	{
		get
		{
			GameSceneManager scene = Find<GameSceneManager>();
			return scene == null ? null : scene._UIMainPanel;
		}
	}

	public static User User { get { return World.Inst.GetUser(); } }

	/// <summary>
	/// Null when no such object exists, which the tests use to assert that a panel closed.
	/// </summary>
	public static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

	public static void Run(float seconds) { Engine.RunSeconds(seconds); }

	public static bool RunUntil(Func<bool> condition, float seconds = 30f)
	{
		// Seconds become fixed steps, truncated, plus one so that even a time below one step runs
		// a frame. With a 0.02 s step, 60 s gives 3001 frames.
		return Engine.RunUntil(condition, (int)(seconds / Engine.FixedStep) + 1);
	}

	// a drag of a UIAction let go over a target: the target's place on the UI camera's screen
	public static UIActionDragInfo Over(UIAction action, Transform target)
	{
		// Only the drop point is set; dragStartPos stays at its default.
		return new UIActionDragInfo { uiAction = action, dragPos = UICamera.mainCamera.WorldToScreenPoint(target.position) };
	}

	// what the game logs while the action runs
	public static string Capture(Action action)
	{
		TextWriter console = Console.Out;
		bool enabled = Debug.enabled;
		StringWriter log = new StringWriter();
		// Output is redirected and logging forced on. The finally puts both back even when the
		// action throws.
		Console.SetOut(log);
		Debug.enabled = true;
		try
		{
			action();
		}
		finally
		{
			Debug.enabled = enabled;
			Console.SetOut(console);
		}
		return log.ToString();
	}

	// the Back key, down for one frame
	public static void PressBack()
	{
		Engine.PressKey(KeyCode.Escape);
		Engine.Frame();
	}
}
