using UnityEngine;
using System.Xml;

[System.Serializable]
public abstract class Data
{
	[System.NonSerialized]
	static XmlReader _reader;

	public abstract void Parse();
	public abstract void ParseLocalText();
	
	public virtual int GetKey()
	{
		return 0;
	}
	
	public virtual string GetStringKey()
	{
		return string.Empty;
	}
	
	public void SetXmlReader(XmlReader reader)
	{
		_reader = reader;
	}
	
	public static int IntParse(string attributeName)
	{
		string value = _reader.GetAttribute(attributeName);
		int result = 0;
		// A missing or non-numeric attribute leaves the result at 0.
		int.TryParse(value, out result);

		return result;
	}
	
	public static short Int16Parse(string attributeName)
	{
		string value = _reader.GetAttribute(attributeName);
		short result = 0;
		short.TryParse(value, out result);
		
		return result;
	}
	
	public static float FloatParse(string attributeName)
	{
		string value = _reader.GetAttribute(attributeName);
		float result = 0f;
		// Invariant culture keeps "1.5" parsing the same on any device locale; a failure yields 0.
		float.TryParse(value, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out result);

		return result;
	}
	
	public static int[] IntArrayParse(string attributeName)
	{
		if (null == _reader)
		{
			return null;
		}
		
		string value = _reader.GetAttribute(attributeName);
		if (null == value)
		{
			return null;
		}
		
		string[] values = value.Split(',');
		int[] results = new int[values.Length];
		for (int index = 0; index < values.Length; ++index)
		{
			// Entries may carry surrounding spaces, but an empty entry (for example from a
			// trailing comma) throws.
			results[index] = int.Parse(values[index]);
		}
		
		return results;
	}
	
	public static string[] StringArrayParse(string attributeName)
	{
		if (null == _reader)
		{
			return null;
		}
		
		string value = _reader.GetAttribute(attributeName);
		if (null == value)
		{
			return null;
		}
		
		string[] values = value.Split(',');
		string[] results = new string[values.Length];
		for (int index = 0; index < values.Length; ++index)
		{
			results[index] = values[index].Trim();
		}
		
		return results;
	}
	
	public static T EnumParse<T>(string attributeName)
	{
		T value = default(T);
		string srcValue = _reader.GetAttribute(attributeName);

		// Matching ignores case; a missing attribute throws instead of returning default(T).
		value = (T)System.Enum.Parse(typeof(T), srcValue, true);
		
		return value;
	}
	
	public static T[] EnumArrayParse<T>(string attributeName)
	{
		if (null == _reader)
		{
			return null;
		}
		
		string result = _reader.GetAttribute(attributeName);
		if (null == result)
		{
			return null;
		}
		
		string[] values = result.Split(',');
		T[] srcValues = new T[values.Length];
		for (int index = 0; index < values.Length; ++index)
		{
			srcValues[index] = (T)System.Enum.Parse(typeof(T), values[index], true);
		}
		
		return srcValues;
	}
	
	
	public static string StringParse(string attributeName)
	{
		string result = _reader.GetAttribute(attributeName);

		return result;
	}

	public static void LocalTextParse(System.Type classType, int id, string attributeName, ref string field)
	{
		eLanguageType languageType = GameOption.Inst.GetOptionData().languageType;
		// Korean keeps the text read by Parse and skips the lookup.
		if (eLanguageType.KOREAN == languageType)
		{
			return;
		}
		
		// The first two characters of the type name are dropped, so DTUnitProperty, id 5,
		// "PropertyName" gives the key "UnitProperty.5.PropertyName".
		field = TextManager.GetLocalText(string.Format("{0}.{1}.{2}", classType.ToString().Substring(2), id, attributeName));
	}
	
	public static void LocalTextParse(System.Type classType, string sid, string attributeName, ref string field)
	{
		eLanguageType languageType = GameOption.Inst.GetOptionData().languageType;
		if (eLanguageType.KOREAN == languageType)
		{
			return;
		}
		
		field = TextManager.GetLocalText(string.Format("{0}.{1}.{2}", classType.ToString().Substring(2), sid, attributeName));
	}
}
