/*
 * Small numeric helpers for float, int and unsigned types: min, max, absolute value, sign,
 * clamping, linear interpolation, rounding, wrap-around, squared distance on the XZ plane and a
 * scaled sine.
 */
using System;
using UnityEngine;

public static class MathHelper
{
    /// <summary>
    /// Subtracts n until i is below n, so Repeat(7, 3) gives 1; an i already below n, any negative
    /// value included, is returned unchanged.
    /// </summary>
    public static int Repeat(int i, int n)
    {
        for (; i >= n; i -= n) ;
        return i;
    }

    public static float Abs(float a)
    {
        return (a < 0) ? -a : a;
    }
    public static int Abs(int a)
    {
        return (a < 0) ? -a : a;
    }

    public static float Min(float a, float b)
    {
        return (a < b) ? a : b;
    }
    public static int Min(int a, int b)
    {
        return (a < b) ? a : b;
    }
    public static uint Min(uint a, uint b)
    {
        return (a < b) ? a : b;
    }

    public static float Max(float a, float b)
    {
        return (a > b) ? a : b;
    }
    public static int Max(int a, int b)
    {
        return (a > b) ? a : b;
    }
    public static uint Max(uint a, uint b)
    {
        return (a > b) ? a : b;
    }
    public static UInt16 Max(UInt16 a, UInt16 b)
    {
        return (a > b) ? a : b;
    }

    /// <summary>
    /// Zero counts as positive and gives 1.
    /// </summary>
    public static float Sign(float a)
    {
        return (a < 0) ? -1.0f : 1.0f;
    }
    public static int Sign(int a)
    {
        return (a < 0) ? -1 : 1;
    }

	/// <summary>
	/// Clamps a to the range b..c. The upper bound is checked first, so when b &gt; c the result is
	/// c.
	/// </summary>
	public static float Clamp(float a, float b, float c)
	{
		return (a > c) ? c : (a < b) ? b : a;
	}
	public static int Clamp(int a, int b, int c)
	{
		return (a > c) ? c : (a < b) ? b : a;
	}

	public static float Clamp01(float a)
	{
		return (a > 1.0f) ? 1.0f : (a < 0.0f) ? 0.0f : a;
	}
	public static int Clamp01(int a)
	{
		return (a > 1) ? 1 : (a < 0) ? 0 : a;
	}
	/// <summary>
	/// t is clamped to 0..1 before interpolating, so the result never leaves the span between a and
	/// b.
	/// </summary>
	public static float Lerp(float a, float b, float t)
	{
		return a + (b - a) * ((t > 1.0f) ? 1.0f : (t < 0.0f) ? 0.0f : t);
	}

	/// <summary>
	/// Rounds halves upward: 2.5 gives 3 and -2.5 gives -2.
	/// </summary>
	public static int RoundToInt(float v)
	{
		return Mathf.FloorToInt(v + 0.5f);
	}
	public static int RoundToInt(double v)
	{
		return (int)Math.Floor(v + 0.5);
	}

	/// <summary>
	/// Squared distance that ignores height (y), which avoids a square root when comparing
	/// distances.
	/// </summary>
	public static float XZSqrMagnitude(Vector3 a, Vector3 b)
	{
		float dx = b.x - a.x;
		float dz = b.z - a.z;
		return dx * dx + dz * dz;
	}

	/// <summary>
	/// fac is measured in half-turns: fac 0.5 gives pow, and fac 1 gives 0.
	/// </summary>
	public static float Sin(float fac, float pow)
	{
		return Mathf.Sin(fac * Mathf.PI) * pow;
	}
}
