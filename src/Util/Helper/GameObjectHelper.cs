/*
 * Extension and static helpers that walk a Unity transform hierarchy. They collect components,
 * find descendants by name, tag or component, find a component on an object or its ancestors,
 * instantiate a prefab as a child, and set a layer across a subtree. The downward searches are
 * recursive depth-first walks in child index order and return the first match found. Some walks
 * include the starting object and some look only at its descendants; the comment on each method
 * says which.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class GameObjectHelper
{
	/// <summary>
	/// Adds T from go and from every descendant, depth-first in child order with each parent before
	/// its children; outList is appended to, never cleared.
	/// </summary>
	public static void GetComponentsInHierarchy<T>(this GameObject go, IList<T> outList) where T : Component
	{
		T comp = go.GetComponent<T>();
		if(comp != null)
		{
			outList.Add(comp);
		}

		for(int i = 0; i < go.transform.childCount; i++)
		{
			GetComponentsInHierarchy(go.transform.GetChild(i).gameObject, outList);
		}
	}

	public static void GetComponentsInHierarchy<T>(this Transform go, IList<T> outList) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp != null)
		{
			outList.Add(comp);
		}

		for (int i = 0; i < go.childCount; i++)
		{
			GetComponentsInHierarchy(go.GetChild(i), outList);
		}
	}

	/// <summary>
	/// Calls cb on the start transform first, then recursively on each descendant in child order.
	/// </summary>
	public static void VisitChildsInHierarchy(this Transform go, Action<Transform> cb)
	{
		cb(go);
		for (int i = 0; i < go.childCount; i++)
		{
            VisitChildsInHierarchy(go.GetChild(i), cb);
		}
	}

	/// <summary>
	/// Searches descendants only, never go itself. Each child's name is checked before its own
	/// subtree, so the first match in depth-first order wins; null is returned when nothing
	/// matches.
	/// </summary>
	public static Transform GetTransformInHierarchy(this GameObject go, string targetName)
	{
		for(int i=0; i<go.transform.childCount; i++)
		{
			if(targetName.Equals(go.transform.GetChild(i).name))
			{
				return go.transform.GetChild(i);
			}
			
			Transform retTrans = GetTransformInHierarchy(go.transform.GetChild(i).gameObject, targetName);
			if(retTrans != null)
				return retTrans;
		}
		
		return null;
	}
	
	/// <summary>
	/// Uses the same descendant-only depth-first search as GetTransformInHierarchy but returns only
	/// whether a match exists.
	/// </summary>
	public static bool IsHaveChildByName(this GameObject go, string strName)
	{
		for(int i = 0; i < go.transform.childCount; i++)
		{
			GameObject child = go.transform.GetChild(i).gameObject;
			if(child.name.Equals(strName) || IsHaveChildByName(child, strName))
				return true;
		}
		return false;
	}
	
	/// <summary>
	/// True if any descendant has a T component; go itself is not checked.
	/// </summary>
	public static bool IsHaveChildByComponent<T>(this GameObject go) where T : Component
	{
		for(int i = 0; i < go.transform.childCount; i++)
		{
			GameObject child = go.transform.GetChild(i).gameObject;
			T comp = child.GetComponent<T>();
			if(comp != null || IsHaveChildByComponent<T>(child))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// find T component in child gameobject
	/// </summary>
	public static T FindInChild<T>(GameObject go) where T : Component
	{
		return go.GetComponentInChildren<T>();
	}

	public static T FindInChild<T>(Transform trans) where T : Component
	{
		return trans.GetComponentInChildren<T>();
	}

	/// <summary>
	/// Looks on go first, then walks up through each parent until one has T; returns null for a
	/// null go or when no ancestor has T.
	/// </summary>
	public static T FindInParent<T>(GameObject go) where T : Component
	{
		if (go == null)
			return null;
		object comp = go.GetComponent<T>();

		if (comp == null)
		{
			Transform t = go.transform.parent;
			while (t != null && comp == null)
			{
				comp = t.gameObject.GetComponent<T>();
				t = t.parent;
			}
		}
		return (T)comp;
	}

	public static T FindInParent<T>(Transform trans) where T : Component
	{
		if (trans == null)
			return null;
		object comp = trans.GetComponent<T>();

		if (comp == null)
		{
			Transform t = trans.transform.parent;
			while (t != null && comp == null)
			{
				comp = t.gameObject.GetComponent<T>();
				t = t.parent;
			}
		}
		return (T)comp;
	}

	/// <summary>
	/// Unlike GetTransformInHierarchy, trans itself is checked first, so a matching root is
	/// returned.
	/// </summary>
	public static Transform FindChildObjectTag(Transform trans, string tag)
	{
		if (trans.CompareTag(tag) == true)
			return trans;
		Transform t = null;
		for (int i = 0; i < trans.childCount; i++)
		{
			Transform child = trans.GetChild(i);
			t = FindChildObjectTag(child, tag);
			if (t != null)
				return t;
		}
		return null;
	}

	/// <summary>
	/// Includes trans itself and returns the first transform named name in depth-first order.
	/// </summary>
	public static Transform FindChildObject(Transform trans, string name)
	{
		if (trans.name == name)
			return trans;
		Transform t = null;
		for (int i = 0; i < trans.childCount; i++)
		{
			Transform child = trans.GetChild(i);
			t = FindChildObject(child, name);
			if (t != null)
				return t;
		}
		return null;
	}

	/// <summary>
	/// Uses the same search order as FindInParent, written as an extension method.
	/// </summary>
	public static T FindInParents<T>(this GameObject go) where T : Component
	{
		if (go == null) return null;
		var comp = go.GetComponent<T>();

		if (comp == null)
		{
			Transform t = go.transform.parent;
			while (t != null && comp == null)
			{
				comp = t.gameObject.GetComponent<T>();
				t = t.parent;
			}
		}
		return comp;
	}
	
	/// <summary>
	/// The instance is parented first and then its local position, rotation and scale are reset, so
	/// it sits at the parent's origin with the parent's orientation and scale whatever the prefab's
	/// own transform was.
	/// </summary>
	public static GameObject AddChild(Transform parent, GameObject prefab)
	{
		GameObject go = GameObject.Instantiate(prefab) as GameObject;
		go.transform.SetParent(parent);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}
	
	public static T AddChild<T>(Transform parent, GameObject prefab) where T : MonoBehaviour
	{
		GameObject go = GameObject.Instantiate(prefab) as GameObject;

		go.transform.SetParent(parent);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		// Returns null when the new object's root has no T component; the instance is still
		// created and parented.
		return go.GetComponent<T>();
	}
	
	public static T AddChild<T>(this MonoBehaviour monoBehaviour, GameObject prefab) where T : MonoBehaviour
	{
		GameObject go = GameObject.Instantiate(prefab) as GameObject;
		go.transform.SetParent(monoBehaviour.transform);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go.GetComponent<T>();
	}
	
	/// <summary>
	/// Sets the layer on go and on every descendant.
	/// </summary>
	public static void ChangeLayers(GameObject go, int layer)
	{
		go.layer = layer;
		foreach (Transform t in go.transform)
		{
			ChangeLayers(t.gameObject, layer);
		}
	}
}
