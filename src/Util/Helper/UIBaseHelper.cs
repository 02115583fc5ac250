/*
 * Looks up UIBase methods by name through reflection and invokes them, caching each lookup per
 * concrete type and method name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
public static class UIBaseHelper
{
    /// <summary>
    /// Keyed first by the concrete runtime type, then by method name. An entry is stored even when
    /// no method was found, so a missing name is looked up only once.
    /// </summary>
    [HideInInspector]
    /// <summary>
    /// UIBase : target class
    /// Dictionary<string, MethodInfo> : target method info
    /// </summary>
    public static Dictionary<Type, Dictionary<string, MethodInfo>> tmis = new Dictionary<Type, Dictionary<string, MethodInfo>>();

    public static MethodInfo GetMethod(this UIBase target, string method)
    {
        Type type = target.GetType();

        MethodInfo mi;
        Dictionary<string, MethodInfo> _mis;

        if (!tmis.TryGetValue(type, out _mis))
        {
            _mis = new Dictionary<string, MethodInfo>();
            tmis.Add(type, _mis);
        }
        if (!_mis.TryGetValue(method, out mi))
        {
            // The search covers public and non-public instance methods; static methods are not
            // found.
            mi = type.GetMethod(method, BindingFlags.NonPublic
                         | BindingFlags.Public
                         | BindingFlags.Instance);
            tmis[type].Add(method, mi);
        }
        return mi;
    }

    /// <summary>
    /// Returns the method's result, or null when the method is missing, returns nothing, or throws,
    /// as does any other exception in the lookup or call; callers can't tell these cases apart.
    /// </summary>
    public static object Invoke(this UIBase target, string method, params object[] args)
    {
        try
        {
            MethodInfo mi = target.GetMethod(method);
            if (mi != null)
                return mi.Invoke(target, args);
            else
                return null;
        }
        catch
        {
            return null;
        }
    }
}
