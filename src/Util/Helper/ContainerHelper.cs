/*
 * Extension methods for iterating collections with null checks. Most Each overloads do nothing on
 * a null or empty container. Some stop early when the callback returns true or a non-null value,
 * and some also pass a zero-based index. The counting helpers use LINQ Count, which may walk the
 * whole sequence.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public static class ContainerHelper
{
	/// <summary>
	/// Returns true at the first element for which func is true; an empty container gives false,
	/// and foreach over a null one throws.
	/// </summary>
	public static bool IsCondition<T>(this IEnumerable<T> container, Func<T, bool> func)
	{
		foreach (T e in container)
		{
			if (func(e) == true)
				return true;
		}
		return false;
	}

	public static bool IsNullOrEmpty<T>(this IEnumerable<T> container)
	{
		if (container == null)
			return true;

		if (container.Count() < 1)
			return true;

		return false;
	}

	/// <summary>
	/// Returns the first non-null result of func and stops there; returns null when no element
	/// yields one.
	/// </summary>
	public static object Each<T>(this IEnumerable<T> container, Func<T, object> func)
	{
		if (IsNullOrEmpty(container) == true)
			return null;
		object result = null;
		foreach (T e in container)
		{
			if ((result = func(e)) != null)
				return result;
		}
		return null;
	}

	public static void Each<T>(this IEnumerable<T> container, Action<T> act)
	{
		if (IsNullOrEmpty(container) == true)
			return;
		foreach (T e in container)
		{
			act(e);
		}
	}

	public static void EachList<T>(this IList<T> container, Action<T> act)
	{
		if (IsNullOrEmpty(container) == true)
			return;
		for(int i = 0; i < container.Count; i++)
		{
			act(container[i]);
		}
	}

	/// <summary>
	/// Stops at the first element for which act returns true.
	/// </summary>
	public static void Each<T>(this IEnumerable<T> container, Func<T, bool> act)
	{
		if (IsNullOrEmpty(container) == true)
			return;
		foreach (T e in container)
		{
			if (act(e) == true)
				break;
		}
	}

	/// <summary>
	/// null is empty
	/// </summary>
	public static T GetLastElement<T>(this IList<T> list) where T : class
	{
		if (list == null || list.Count == 0)
			return null;
		return list[list.Count - 1];
	}

	public static bool IsSameCount<T>(this IEnumerable<T> container, int count)
	{
		if (container == null)
			return false;

		return container.Count() == count;
	}

	public static void Each<T>(this IEnumerable<T> container, Action<T, int> act)
	{
		if (IsNullOrEmpty(container) == true)
			return;
		// Starts at -1 so that the pre-increment gives the first element index 0.
		int i = -1;
		foreach (T e in container)
		{
			act(e, ++i);
		}
    }

	public static void Each<T>(this IEnumerable<T> container, Func<T, int, bool> act)
	{
		if (IsNullOrEmpty(container) == true)
			return;
		int i = -1;
		foreach (T e in container)
		{
			if (act(e, ++i) == true)
				break;
		}
	}
	
	/// <summary>
	/// Visits from startIndex to the end; a startIndex at or past Count visits nothing.
	/// </summary>
	public static void Each<T>(this List<T> container, int startIndex, Action<T> act)
	{
		if (container.IsNullOrEmpty() == true)
			return;
		for (int i = startIndex; i < container.Count(); i++)
		{
			act(container[i]);
		}
	}
	
	public static void Each<T>(this List<T> container, int startIndex, int loopCount, Action<T> act)
	{
		if (container.IsNullOrEmpty() == true)
			return;
		// Stops after loopCount elements or at the end of the list, whichever comes first:
		// startIndex 2 and loopCount 3 on a list of four visits indices 2 and 3.
		for (int i = startIndex, loop = 0; loop < loopCount && i < container.Count(); i++, loop++)
		{
			act(container[i]);
		}
	}
}
