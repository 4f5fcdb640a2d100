using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// What Unity's editor would hold: builds objects from the components the game's files declare.
/// Fill creates each unset serialized reference of a game component as a child object, reusing
/// a shared object or an ancestor's component of that type, so a scene sets by hand only what
/// the code needs beyond that.
/// </summary>
public static class Build
{
	static List<Component> shared = new List<Component>();

	public static GameObject Object(string name, GameObject parent)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
		}
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component
	{
		return Add<T>(go, null);
	}

	public static T Add<T>(GameObject go, Action<T> setup) where T : Component
	{
		T component = go.AddComponent<T>();
		if (setup != null)
		{
			setup(component);
		}
		Fill(component);
		return component;
	}

	public static T Child<T>(GameObject parent, string name) where T : Component
	{
		return Add<T>(Object(name, parent));
	}

	public static T Child<T>(GameObject parent, string name, Action<T> setup) where T : Component
	{
		return Add<T>(Object(name, parent), setup);
	}

	public static void Share(Component component)
	{
		shared.RemoveAll(delegate(Component c) { return c.GetType() == component.GetType(); });
		shared.Add(component);
	}

	public static void Fill(Component component)
	{
		Assembly game = typeof(TTCommon).Assembly;
		for (Type t = component.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
		{
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (f.IsInitOnly || (!f.IsPublic && (t.Assembly != game || !f.IsDefined(typeof(SerializeField), true))) || f.GetValue(component) != null)
				{
					continue;
				}
				if (f.FieldType == typeof(GameObject))
				{
					f.SetValue(component, Object(f.Name, component.gameObject));
				}
				else if (f.FieldType == typeof(Transform))
				{
					f.SetValue(component, Object(f.Name, component.gameObject).transform);
				}
				else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract)
				{
					f.SetValue(component, Find(f.FieldType, component.transform) ?? Filled(Object(f.Name, component.gameObject).AddComponent(f.FieldType)));
				}
			}
		}
	}

	static Component Filled(Component component)
	{
		Fill(component);
		return component;
	}

	static Component Find(Type type, Transform from)
	{
		foreach (Component c in shared)
		{
			if (type.IsInstanceOfType(c))
			{
				return c;
			}
		}
		for (Transform t = from; t != null; t = t.parent)
		{
			Component c = t.GetComponent(type);
			if (c != null)
			{
				return c;
			}
		}
		return null;
	}
}
