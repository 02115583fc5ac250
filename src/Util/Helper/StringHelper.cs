/*
 * Extension methods that parse a string into a char or a numeric type and return defaultValue for
 * a null or empty string. The emptiness test is ContainerHelper.IsNullOrEmpty, applied to the
 * string as a sequence of characters.
 */
using System;

public static class StringHelper
{
	public static char ToChar(this string str, char defaultValue = '\0')
	{
		// Any non-empty input goes to Parse, so whitespace or invalid text throws instead of
		// returning the default; Char.Parse needs exactly one character.
		return str.IsNullOrEmpty() ? defaultValue : System.Char.Parse(str);
	}

	public static Int16 ToInt16(this string str, Int16 defaultValue = 0)
	{
		return str.IsNullOrEmpty() ? defaultValue : System.Int16.Parse(str);
	}

	public static Int32 ToInt32(this string str, Int32 defaultValue = 0)
	{
		return str.IsNullOrEmpty() ? defaultValue : Int32.Parse(str);
	}

	public static Int64 ToInt64(this string str, Int64 defaultValue = 0)
	{
		return str.IsNullOrEmpty() ? defaultValue : Int64.Parse(str);
	}

	public static UInt16 ToUInt16(this string str, UInt16 defaultValue = 0)
	{
		return str.IsNullOrEmpty() ? defaultValue : UInt16.Parse(str);
	}

	public static UInt32 ToUInt32(this string str, UInt32 defaultValue = 0)
	{
		return str.IsNullOrEmpty() ? defaultValue : UInt32.Parse(str);
	}

	public static UInt64 ToUInt64(this string str, UInt64 defaultValue = 0)
	{
		return str.IsNullOrEmpty() ? defaultValue : UInt64.Parse(str);
	}

	public static float ToFloat(this string str, float defaultValue = 0)
	{
		return str.IsNullOrEmpty() ? defaultValue : float.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
	}

	public static double ToDouble(this string str, double defaultValue = 0)
	{
		return str.IsNullOrEmpty() ? defaultValue : double.Parse(str, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The string fills {0} in format: "5".ToFormat("Lv.{0}") gives "Lv.5".
	/// </summary>
	public static string ToFormat(this string str, string format)
	{
		return string.Format(format, str);
	}
}
