// Stand-in for the NGUI UI package's NGUITools: adding a copy of a template under a parent, and destroying.
using UnityEngine;

public static class NGUITools
{
	/// <summary>A copy of the template (its local position, rotation and scale kept) as the last child of
	/// parent, on parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject template)
	{
		GameObject go = (GameObject)Object.Instantiate(template);
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>Destroys the object at the end of the frame.</summary>
	public static void Destroy(Object obj) { Object.Destroy(obj); }

	/// <summary>The object's component of type T, if it has one (none is added).</summary>
	internal static T Existing<T>(GameObject go) where T : Component
	{
		foreach (Component c in go.m_components)
			if (c is T t && !c.m_destroyed) return t;
		return null;
	}
}
