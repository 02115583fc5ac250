// Stand-in for UnityEngine.Object: names, Unity's ==/!=/bool (a destroyed object equals null), Destroy, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool _destroyed;
		string _name = "";

		public virtual string name
		{
			get { return _name; }
			set { _name = value; }
		}

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o._destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn)
				return an && bn;
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return ReferenceEquals(this, o) || (o == null && _destroyed); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().Name + ")"; }

		// destroyed at the end of the frame
		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DestroyObject(Object obj) { Engine.Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Engine.Destroy(obj, t); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject;
			if (go == null && target is Component)
				go = ((Component)target).gameObject;
			if (go != null)
				go.transform.root.gameObject._keepOnLoad = true;
		}

		public static Object FindObjectOfType(Type type)
		{
			// Only components are searched, so asking for GameObject or another non-component type
			// gives null, unlike Unity, which also finds GameObjects and other object types.
			foreach (Component c in Engine.LiveComponents())
			{
				if (type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy)
					return c;
			}
			return null;
		}

		public static T FindObjectOfType<T>() where T : Object { return FindObjectOfType(typeof(T)) as T; }

		public static T Instantiate<T>(T original) where T : Object
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject;
			Component comp = original as Component;
			if (src == null && comp != null)
				src = comp.gameObject;
			// An object that is neither a GameObject nor a component comes back as itself, not as
			// a copy, unlike Unity, where Instantiate clones any Object.
			if (src == null)
				return original;
			GameObject copy = Cloner.Clone(src);
			if (original is GameObject)
				return copy as T;
			int index = src._components.IndexOf(comp);
			return copy._components[index] as T;
		}
	}

	// deep copy of a hierarchy: serialized fields are copied, references inside the copied hierarchy re-pointed
	static class Cloner
	{
		public static GameObject Clone(GameObject src)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			GameObject copy = CopyObjects(src, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				Component from = pair.Key as Component;
				if (from != null && !(from is Transform))
					CopyFields(from, (Component)pair.Value, map);
			}
			copy.name = src.name + "(Clone)";
			Engine.Register(copy);
			return copy;
		}

		static GameObject CopyObjects(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(src.name, true);
			go._activeSelf = src._activeSelf;
			go.layer = src.layer;
			go.tag = src.tag;
			go._elastic = src._elastic;
			go._complete = src._complete;
			map[src] = go;
			map[src.transform] = go.transform;
			Transform t = go.transform;
			t._localPosition = src.transform._localPosition;
			t._localRotation = src.transform._localRotation;
			t._localScale = src.transform._localScale;
			if (parent != null)
				t.AttachTo(parent);
			foreach (Component c in src._components)
			{
				if (c is Transform)
					continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc._gameObject = go;
				go._components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform child in src.transform._children)
				CopyObjects(child.gameObject, t, map);
			return go;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is ICopyState)
				((ICopyState)from).CopyStateTo(to);
			foreach (FieldInfo f in Serialization.SerializedFields(from.GetType()))
				f.SetValue(to, CloneValue(f.GetValue(from), f.FieldType, map));
		}

		static object CloneValue(object v, Type type, Dictionary<Object, Object> map)
		{
			if (v == null)
				return null;
			Object o = v as Object;
			if (!ReferenceEquals(o, null))
			{
				Object mapped;
				return map.TryGetValue(o, out mapped) ? mapped : o;
			}
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string)
				return v;
			Array array = v as Array;
			if (array != null)
			{
				Array na = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; ++i)
					na.SetValue(CloneValue(array.GetValue(i), t.GetElementType(), map), i);
				return na;
			}
			IList list = v as IList;
			if (list != null && t.IsGenericType)
			{
				IList nl = (IList)Activator.CreateInstance(t);
				Type et = t.GetGenericArguments()[0];
				foreach (object e in list)
					nl.Add(CloneValue(e, et, map));
				return nl;
			}
			if (!Serialization.IsSerializable(t))
				return null;
			object copy = t.IsValueType ? v : Activator.CreateInstance(t, true);
			foreach (FieldInfo f in Serialization.SerializedFields(t))
				f.SetValue(copy, CloneValue(f.GetValue(v), f.FieldType, map));
			return copy;
		}
	}

	// engine components whose state is not in serialized fields copy it themselves on Instantiate
	interface ICopyState
	{
		void CopyStateTo(Component target);
	}

	// which fields Unity serializes: public or [SerializeField], not static, not [NonSerialized], of a serializable type
	static class Serialization
	{
		static readonly Dictionary<Type, List<FieldInfo>> _fields = new Dictionary<Type, List<FieldInfo>>();

		public static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> list;
			if (_fields.TryGetValue(type, out list))
				return list;
			list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && !IsEngineBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
						continue;
					if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
						continue;
					if (IsSerializable(f.FieldType))
						list.Add(f);
				}
			}
			_fields[type] = list;
			return list;
		}

		static bool IsEngineBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour);
		}

		public static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			if (t.IsGenericType)
				return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
			if (t.Assembly == typeof(Object).Assembly && t.IsValueType)
				return true;
			return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsAbstract
				&& t.Assembly != typeof(object).Assembly;
		}
	}
}
