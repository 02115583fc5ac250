// Stand-in for UnityEngine.JsonUtility, handing on to System.Text.Json with Unity's rules: public and [SerializeField]
// fields only, no properties, enums as numbers, and no nulls (a null string is "", a null list is empty).
using System;
using System.Collections;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	/// <summary>
	/// Converts objects to and from JSON through System.Text.Json, whose resolver replaces each
	/// object type's members by the fields Serialization.SerializedFields yields and writes a null
	/// string, array, list or serializable non-Object field as an empty one.
	/// </summary>
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions _options = Make(false);
		static readonly JsonSerializerOptions _pretty = Make(true);

		static JsonSerializerOptions Make(bool indented)
		{
			DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
			resolver.Modifiers.Add(UnityFields);
			return new JsonSerializerOptions { TypeInfoResolver = resolver, WriteIndented = indented, IncludeFields = true };
		}

		static void UnityFields(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object)
				return;
			info.Properties.Clear();
			foreach (FieldInfo field in Serialization.SerializedFields(info.Type))
			{
				FieldInfo f = field;
				JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
				p.Get = o => NotNull(f.GetValue(o), f.FieldType);
				p.Set = (o, v) => f.SetValue(o, v);
				info.Properties.Add(p);
			}
		}

		static object NotNull(object v, Type t)
		{
			if (v != null)
				return v;
			if (t == typeof(string))
				return "";
			if (t.IsArray)
				return Array.CreateInstance(t.GetElementType(), 0);
			if (typeof(IList).IsAssignableFrom(t) || Serialization.IsSerializable(t) && !typeof(Object).IsAssignableFrom(t))
				return Activator.CreateInstance(t, true);
			return null;
		}

		public static string ToJson(object obj) { return ToJson(obj, false); }

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
				return "";
			return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? _pretty : _options);
		}

		// JsonUtility.FromJsonOverwrite's rule: the fields the JSON names are set, the others kept
		internal static void Overwrite(JsonElement json, object target)
		{
			foreach (FieldInfo f in Serialization.SerializedFields(target.GetType()))
			{
				JsonElement value;
				if (json.TryGetProperty(f.Name, out value))
					f.SetValue(target, value.Deserialize(f.FieldType, _options));
			}
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json))
				return default(T);
			try
			{
				return JsonSerializer.Deserialize<T>(json, _options);
			}
			catch (JsonException e)
			{
				throw new ArgumentException("JSON parse error: " + e.Message, e);
			}
		}
	}
}
