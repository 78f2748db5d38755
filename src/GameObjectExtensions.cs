/*
 * Fetches a component of type T, adding one only when the GameObject lacks it.
 */
using UnityEngine;

public static class GameObjectExtensions {
	public static T GetOrAddComponent<T>(this GameObject go) where T : Component
	{
		T component = go.GetComponent<T>();
		if (component == null)
		{
			component = go.AddComponent<T>();
		}
		
		return component;
	}

	public static T GetOrAddComponent<T>(this Component component) where T : Component
	{
		// Searches the whole GameObject, so a T beside this component is returned.
		return component.gameObject.GetOrAddComponent<T>();
	}
}
