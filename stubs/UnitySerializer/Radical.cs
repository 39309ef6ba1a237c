/*
 * Stand-in for Radical, the static helper class that ships with the Unity Serializer plug-in (global
 * namespace): parenting a GameObject, removing a component by type, and finding a child by name whether it
 * is active or not.
 */
using System;
using UnityEngine;

public static class Radical
{
	/// <summary>Puts child under parent, keeping the child's local position, rotation and scale.</summary>
	public static void SetParent(GameObject child, GameObject parent)
	{
		child.transform.SetParent(parent == null ? null : parent.transform, false);
	}

	public static void RemoveComponent(GameObject gameObject, Type componentType)
	{
		Component component = gameObject.GetComponent(componentType);
		if (component != null)
		{
			UnityEngine.Object.Destroy(component);
		}
	}

	/// <summary>Depth-first search of the descendants of parent, active or not, for one with the given name.</summary>
	public static Transform FindChildIncludingDeactivated(this Transform parent, string name)
	{
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform child = parent.GetChild(i);
			if (child.gameObject.name == name)
			{
				return child;
			}
			Transform found = FindChildIncludingDeactivated(child, name);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}
}
