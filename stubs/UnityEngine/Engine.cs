// Stand-in for the Unity player loop: lifecycle messages, the frame loop, coroutines, destruction, scene loads and quit.
// Not a Unity API: the Player (the host program) and the tests drive it through Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public const float FixedStep = 1f / 30f;

		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<KeyValuePair<Object, float>> _destroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();
		static string _pendingScene;
		static bool _quitPending;
		static bool _inEndOfFrame;

		public static bool QuitRequested { get; private set; }
		public static string ActiveSceneName { get; private set; }
		public static int FrameCount { get; private set; }
		// exceptions caught in scripts (Unity logs them and goes on)
		public static int ExceptionCount { get; internal set; }

		public static void RegisterScene(string name, Action build) { _scenes[name] = build; }
		public static bool HasScene(string name) { return _scenes.ContainsKey(name); }

		// loads a scene at once (the Player's first scene, tests); from scripts use SceneManager.LoadScene
		public static void LoadSceneNow(string name)
		{
			_pendingScene = null;
			foreach (GameObject go in _objects.ToArray())
			{
				if (go.transform.parent == null && !go._keepOnLoad && !go._destroyed)
					DestroyImmediate(go);
			}
			Action build;
			if (!_scenes.TryGetValue(name, out build))
			{
				Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
				return;
			}
			ActiveSceneName = name;
			Debug.Log("[Engine] scene " + name);
			build();
		}

		internal static void RequestScene(string name) { _pendingScene = name; }

		public static void RunFrames(int count)
		{
			for (int i = 0; i < count && !QuitRequested; ++i)
				Frame();
		}

		public static void RunSeconds(float seconds)
		{
			float end = Time.realtimeSinceStartup + seconds;
			while (Time.realtimeSinceStartup < end - 1e-4f && !QuitRequested)
				Frame();
		}

		// runs frames until the condition holds or the frame budget runs out
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames && !QuitRequested; ++i)
			{
				if (condition())
					return true;
				Frame();
			}
			return condition();
		}

		public static void PressKey(KeyCode key) { Input.Press(key); }

		public static void Frame()
		{
			if (QuitRequested)
				return;
			// Game time moves by the fixed FixedStep of 1/30 s each frame, while in Unity a
			// frame's length follows the real clock.
			FrameCount++;
			Time.Advance(FixedStep);
			Input.BeginFrame();

			// A frame here calls only Start, Update, coroutines, end-of-frame coroutines and
			// queued destroys. Unlike Unity, scripts get no FixedUpdate or LateUpdate.
			foreach (MonoBehaviour b in _behaviours.ToArray())
			{
				if (!b._started && IsRunning(b))
				{
					b._started = true;
					Call(b, "Start");
				}
			}
			foreach (MonoBehaviour b in _behaviours.ToArray())
			{
				if (b._started && IsRunning(b))
					Call(b, "Update");
			}
			StepCoroutines(false);

			_inEndOfFrame = true;
			StepCoroutines(true);
			_inEndOfFrame = false;
			foreach (KeyValuePair<Object, float> pair in _destroyQueue.ToArray())
			{
				// at the end of the frame, or of the frame its delay runs out in
				if (pair.Value <= Time.time)
				{
					_destroyQueue.Remove(pair);
					DestroyImmediate(pair.Key);
				}
			}
			Input.EndFrame();

			if (_quitPending)
			{
				_quitPending = false;
				foreach (MonoBehaviour b in _behaviours.ToArray())
					Call(b, "OnApplicationQuit");
				QuitRequested = true;
				return;
			}
			if (_pendingScene != null)
				LoadSceneNow(_pendingScene);
		}

		internal static void Quit() { _quitPending = true; }

		// the host's call for the app leaving the screen (false) or coming back (true): OnApplicationFocus and
		// OnApplicationPause go to the live scripts, as Unity sends them
		public static void SetFocus(bool focus)
		{
			foreach (MonoBehaviour b in _behaviours.ToArray())
			{
				if (IsRunning(b))
				{
					Call(b, "OnApplicationFocus", focus);
					Call(b, "OnApplicationPause", !focus);
				}
			}
		}

		// destroys everything and restarts the clocks (tests)
		public static void Reset()
		{
			foreach (GameObject go in _objects.ToArray())
			{
				if (go.transform.parent == null && !go._destroyed)
					DestroyImmediate(go);
			}
			_objects.Clear();
			_behaviours.Clear();
			_coroutines.Clear();
			_destroyQueue.Clear();
			_pendingScene = null;
			_quitPending = false;
			QuitRequested = false;
			ActiveSceneName = null;
			ExceptionCount = 0;
			Time.Reset();
			Input.EndFrame();
			Resources.ClearCache();
			PlayerPrefs.Reload();
		}

		static bool IsRunning(MonoBehaviour b)
		{
			return !b._destroyed && b.enabled && b.gameObject.activeInHierarchy;
		}

		// ------------------------------------------------------------------ objects

		internal static void Register(GameObject go)
		{
			Walk(go, o =>
			{
				o._isAsset = false;
				_objects.Add(o);
			});
			Walk(go, o =>
			{
				foreach (Component c in o._components.ToArray())
				{
					if (!(c is Transform))
						ComponentAdded(c);
				}
			});
		}

		internal static void RegisterBare(GameObject go)
		{
			go._isAsset = false;
			_objects.Add(go);
		}

		static void Walk(GameObject go, Action<GameObject> visit)
		{
			visit(go);
			foreach (Transform child in go.transform._children.ToArray())
				Walk(child.gameObject, visit);
		}

		internal static IEnumerable<Component> LiveComponents()
		{
			foreach (GameObject go in _objects.ToArray())
			{
				if (go._destroyed)
					continue;
				foreach (Component c in go._components.ToArray())
				{
					if (!c._destroyed)
						yield return c;
				}
			}
		}

		internal static void ComponentAdded(Component c)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null)
				return;
			_behaviours.Add(b);
			if (b.gameObject.activeInHierarchy)
			{
				b._awoken = true;
				Call(b, "Awake");
				if (b.enabled && !b._destroyed && b.gameObject.activeInHierarchy)
					Call(b, "OnEnable");
			}
		}

		internal static void ActivityChanged(GameObject go, bool active)
		{
			if (go._activeSelf == false && active)
				return;
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b._destroyed)
					continue;
				if (active)
				{
					if (!b._awoken)
					{
						b._awoken = true;
						Call(b, "Awake");
					}
					if (b.enabled && go.activeInHierarchy)
						Call(b, "OnEnable");
				}
				else
				{
					StopCoroutines(b);
					if (b.enabled)
						Call(b, "OnDisable");
				}
			}
			foreach (Transform child in go.transform._children.ToArray())
			{
				if (child.gameObject._activeSelf)
					ActivityChanged(child.gameObject, active);
			}
		}

		internal static void EnabledChanged(Behaviour c, bool enabled)
		{
			MonoBehaviour b = c as MonoBehaviour;
			if (b == null)
				return;
			if (enabled && !b._awoken)
			{
				b._awoken = true;
				Call(b, "Awake");
			}
			Call(b, enabled ? "OnEnable" : "OnDisable");
		}

		internal static void Destroy(Object obj, float delay)
		{
			if (ReferenceEquals(obj, null) || obj._destroyed)
				return;
			_destroyQueue.Add(new KeyValuePair<Object, float>(obj, delay > 0f ? Time.time + delay : 0f));
		}

		static void DestroyImmediate(Object obj)
		{
			if (obj._destroyed)
				return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = obj as Component;
				if (c is Transform)
				{
					DestroyImmediate(c.gameObject);
					return;
				}
				DestroyComponent(c);
				c.gameObject._components.Remove(c);
				return;
			}
			bool wasActive = go.activeInHierarchy;
			foreach (Transform child in go.transform._children.ToArray())
				DestroyImmediate(child.gameObject);
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && wasActive && b.enabled && !b._destroyed)
					Call(b, "OnDisable");
			}
			foreach (Component c in go._components.ToArray())
				DestroyComponent(c);
			if (go.transform._parent != null)
				go.transform._parent._children.Remove(go.transform);
			go.transform._parent = null;
			go._destroyed = true;
			_objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c == null || c._destroyed)
				return;
			MonoBehaviour b = c as MonoBehaviour;
			if (b != null)
			{
				StopCoroutines(b);
				if (b._awoken)
					Call(b, "OnDestroy");
				_behaviours.Remove(b);
			}
			c._destroyed = true;
		}

		// ------------------------------------------------------------------ messages

		static MethodInfo FindMethod(Type type, string name, int args)
		{
			string key = type.FullName + ":" + name + ":" + args;
			MethodInfo found;
			if (_methods.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name == name && !m.IsGenericMethodDefinition && (args < 0 || m.GetParameters().Length == args))
					{
						found = m;
						break;
					}
				}
			}
			_methods[key] = found;
			return found;
		}

		static void Call(MonoBehaviour b, string name, params object[] args)
		{
			MethodInfo m = FindMethod(b.GetType(), name, args.Length);
			if (m == null)
				return;
			Invoke(b, m, args);
		}

		// calls a script's method; what it throws is logged and the game goes on, as in Unity (the Player's taps too)
		public static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
				return null;
			}
		}

		internal static void SendMessage(GameObject go, string name, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = false;
			// Every live MonoBehaviour on the object is tried, whether or not it or its object is
			// active or enabled. Unity does not send messages to inactive objects.
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || b._destroyed)
					continue;
				MethodInfo m = FindMethod(b.GetType(), name, -1);
				if (m == null)
					continue;
				received = true;
				int n = m.GetParameters().Length;
				Invoke(b, m, n == 0 ? new object[0] : new object[] { hasValue ? value : null });
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		// ------------------------------------------------------------------ coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine(owner, routine);
			_coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, string methodName, object value, bool hasValue)
		{
			MethodInfo m = FindMethod(owner.GetType(), methodName, hasValue ? 1 : 0);
			if (m == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			IEnumerator routine = Invoke(owner, m, hasValue ? new object[] { value } : new object[0]) as IEnumerator;
			return StartCoroutine(owner, routine);
		}

		static void StopCoroutines(MonoBehaviour b)
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co._owner == b)
				{
					co._done = true;
					_coroutines.Remove(co);
				}
			}
		}

		static void StepCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in _coroutines.ToArray())
			{
				if (co._done || co._endOfFrame != endOfFrame)
					continue;
				if (endOfFrame ? co._lastStep == FrameCount * 2 + 1 : co._lastStep >= FrameCount * 2 && co._wait == null)
					continue;
				if (co._waitUntil > Time.time)
					continue;
				if (co._wait != null && !co._wait._done)
					continue;
				Step(co);
			}
		}

		static void Step(Coroutine co)
		{
			co._wait = null;
			co._waitUntil = 0f;
			co._endOfFrame = false;
			co._lastStep = FrameCount * 2 + (_inEndOfFrame ? 1 : 0);
			bool more;
			try
			{
				more = !co._owner._destroyed && co._routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				more = false;
			}
			if (!more)
			{
				co._done = true;
				_coroutines.Remove(co);
				return;
			}
			object y = co._routine.Current;
			if (y is WaitForSeconds)
				co._waitUntil = Time.time + ((WaitForSeconds)y).m_Seconds - 1e-4f;
			else if (y is WaitForEndOfFrame)
				co._endOfFrame = true;
			else if (y is Coroutine)
				co._wait = (Coroutine)y;
			else if (y is IEnumerator)
				co._wait = StartCoroutine(co._owner, (IEnumerator)y) ?? Coroutine.Finished;
		}
	}
}
