// Stand-in for UnityEngine.Resources and the assets it returns. A file under src/Assets/Resources/ loads as a
// TextAsset; the art the repository does not hold loads as a blank placeholder (textures, sounds, prefabs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;

		public TextAsset(byte[] bytes) { _bytes = bytes; }

		public byte[] bytes { get { return _bytes; } }
		public string text { get { return Encoding.UTF8.GetString(_bytes); } }
	}

	public class Texture : Object
	{
		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	public class Texture2D : Texture
	{
	}

	public class AudioClip : Object
	{
	}

	public class AnimationClip : Object
	{
		public float length { get; internal set; }
	}

	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; internal set; }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader() { name = name }; }
	}

	public class Material : Object
	{
		public Shader shader { get; set; }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = new Vector2(1f, 1f);
		readonly Dictionary<string, Texture> _textures = new Dictionary<string, Texture>();

		public void SetTexture(string propertyName, Texture texture) { _textures[propertyName] = texture; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();
		static readonly string[] _textExtensions = { ".bytes", ".txt", ".json", ".xml" };

		public static string Root { get { return Path.Combine(Application.dataPath, "Resources"); } }

		internal static void ClearCache() { _cache.Clear(); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path) { return Load(path, null); }

		static Object Load(string path, Type type)
		{
			// one asset a path, whichever way it is asked for
			Object found;
			if (!_cache.TryGetValue(path, out found) || found == null)
			{
				found = LoadFile(path);
				if (found == null)
					found = Placeholder.Create(path, type ?? GuessType(path));
				_cache[path] = found;
			}
			return found != null && type != null && !type.IsInstanceOfType(found) ? null : found;
		}

		static Object LoadFile(string path)
		{
			foreach (string ext in _textExtensions)
			{
				string file = Path.Combine(Root, path + ext);
				if (File.Exists(file))
					return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
			}
			return null;
		}

		// what an untyped Load of an absent file stands for, by the folders src loads from
		static Type GuessType(string path)
		{
			string p = path.ToLowerInvariant();
			if (p.StartsWith("textures/"))
				return typeof(Texture2D);
			if (p.StartsWith("prefabs/sound/"))
				return typeof(AudioClip);
			if (p.StartsWith("data/"))
				return typeof(TextAsset);
			return typeof(GameObject);
		}

		public static void UnloadUnusedAssets()
		{
		}
	}

	// blank placeholders for the art the repository does not hold
	static class Placeholder
	{
		const int ArrayLength = 10;
		const int MaxDepth = 10;
		static readonly Dictionary<Type, bool> _hasSubclass = new Dictionary<Type, bool>();
		static Dictionary<string, Type> _componentTypes;

		public static Object Create(string path, Type type)
		{
			string last = path.Substring(path.LastIndexOf('/') + 1);
			if (type == typeof(TextAsset))
				return null;
			if (type == typeof(Texture2D) || type == typeof(Texture))
				return new Texture2D() { name = last };
			if (type == typeof(AudioClip))
				return new AudioClip() { name = last };
			if (type == typeof(AnimationClip))
				return new AnimationClip() { name = last };
			if (type != typeof(GameObject) && type != typeof(Object))
				return null;
			// a prefab: it carries the component whose class has the path's last name, or the components that
			// <path>.prefab.json names with the serialized values the prefab's art would hold
			GameObject go = new GameObject(last, true);
			go._isAsset = true;
			Type comp = ComponentType(last);
			if (comp != null)
				go.AddComponent(comp);
			string file = Path.Combine(Resources.Root, path + ".prefab.json");
			using (JsonDocument doc = JsonDocument.Parse(File.Exists(file) ? File.ReadAllText(file) : "{}"))
				Apply(go, doc.RootElement);
			// its components are known: a prefab's root is given no other game script
			go._complete = go._components.Exists(c => IsScript(c.GetType()));
			return go;
		}

		// an object of the prefab as <path>.prefab.json gives it: its components by class name with their values, then
		// its children by name (or path) in the same form; the references the values leave null are wired after them
		static void Apply(GameObject go, JsonElement json)
		{
			go._elastic = false;
			foreach (JsonProperty p in json.EnumerateObject())
			{
				Type t = ComponentType(p.Name);
				if (t != null)
					JsonUtility.Overwrite(p.Value, go.FindComponent(t) ?? go.AddComponent(t));
			}
			go._elastic = true;
			foreach (Component c in go._components)
				Wire(c);
			foreach (JsonProperty p in json.EnumerateObject())
			{
				if (ComponentType(p.Name) == null)
					Apply(go.transform.Find(p.Name).gameObject, p.Value);
			}
		}

		static Type ComponentType(string name)
		{
			if (_componentTypes == null)
			{
				_componentTypes = new Dictionary<string, Type>();
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					foreach (Type t in SafeTypes(a))
					{
						if (typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition)
							_componentTypes[t.Name] = t;
					}
				}
			}
			Type found;
			return _componentTypes.TryGetValue(name, out found) ? found : null;
		}

		static Type[] SafeTypes(Assembly a)
		{
			try
			{
				return a.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return Array.FindAll(e.Types, t => t != null);
			}
		}

		// GetComponent<T>() on a placeholder object adds T when it is missing and there is one concrete T
		public static bool CanAdd(Type t)
		{
			if (t.IsAbstract || t.IsInterface || t == typeof(Transform) || !typeof(Component).IsAssignableFrom(t))
				return false;
			bool has;
			if (!_hasSubclass.TryGetValue(t, out has))
			{
				has = false;
				foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
				{
					foreach (Type s in SafeTypes(a))
					{
						if (s != t && t.IsAssignableFrom(s))
						{
							has = true;
							break;
						}
					}
					if (has)
						break;
				}
				_hasSubclass[t] = has;
			}
			return !has;
		}

		public static bool IsScript(Type t) { return t.Assembly.GetName().Name == "Assembly-CSharp"; }

		public static Transform BlankChild(Transform parent, string name)
		{
			GameObject child = new GameObject(name, true);
			child._elastic = true;
			child.transform.AttachTo(parent);
			if (!parent.gameObject._isAsset)
				Engine.RegisterBare(child);
			return child.transform;
		}

		// a null serialized reference of a prefab's component gets a child named after the field, carrying that component
		public static void Wire(Component c)
		{
			int depth = 0;
			for (Transform t = c.transform; t != null; t = t._parent)
				depth++;
			if (depth > MaxDepth)
				return;
			WireFields(c, c, "", 0);
		}

		// the fields of the component, or of a [Serializable] struct or class it holds, alone or in an array (wired as
		// in the inspector)
		static void WireFields(Component c, object owner, string prefix, int depth)
		{
			foreach (FieldInfo f in Serialization.SerializedFields(owner.GetType()))
			{
				if (f.IsDefined(typeof(HideInInspector), false))
					continue;
				Type ft = f.FieldType;
				string name = prefix + f.Name;
				if (ft.IsArray && (Wireable(ft.GetElementType()) || IsHolder(ft.GetElementType()) && depth < 3))
				{
					Type et = ft.GetElementType();
					Array array = f.GetValue(owner) as Array ?? Array.CreateInstance(et, ArrayLength);
					for (int i = 0; i < array.Length; ++i)
					{
						if (IsHolder(et))
						{
							object e = array.GetValue(i) ?? Activator.CreateInstance(et, true);
							WireFields(c, e, name + i, depth + 1);
							array.SetValue(e, i);
						}
						else if (array.GetValue(i) as Object == null)
							array.SetValue(Make(c, name + i, et), i);
					}
					f.SetValue(owner, array);
				}
				else if (Wireable(ft) && f.GetValue(owner) as Object == null)
					f.SetValue(owner, Make(c, name, ft));
				else if (IsHolder(ft) && depth < 3)
				{
					object inner = f.GetValue(owner) ?? Activator.CreateInstance(ft, true);
					WireFields(c, inner, name, depth + 1);
					f.SetValue(owner, inner);
				}
			}
		}

		static bool IsHolder(Type t)
		{
			return !t.IsPrimitive && !t.IsEnum && !typeof(Object).IsAssignableFrom(t) && t.Assembly != typeof(Object).Assembly
				&& t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool Wireable(Type t)
		{
			return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && (t == typeof(Transform) || CanAdd(t));
		}

		static Object Make(Component owner, string name, Type type)
		{
			// a reference to a component an ancestor carries points at it, as inside a prefab
			for (Transform t = owner.transform; t != null && typeof(Component).IsAssignableFrom(type) && type != typeof(Transform); t = t._parent)
			{
				Component up = t.gameObject.FindComponent(type);
				if (up != null)
					return up;
			}
			Transform child = BlankChild(owner.transform, name);
			if (type == typeof(GameObject))
				return child.gameObject;
			if (type == typeof(Transform))
				return child;
			return child.gameObject.AddComponent(type);
		}
	}
}
