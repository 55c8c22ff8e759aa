// Stand-in for NGUI's NGUITools (plain GUI stand-in; child and widget creation).
using UnityEngine;

public static class NGUITools
{
	// A copy of the prefab under parent, at the parent's origin and on its layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab) as GameObject;
		Attach(parent, go);
		return go;
	}

	// A new child object carrying a new widget of type T.
	public static T AddWidget<T>(this GameObject go, int depth) where T : UIWidget
	{
		GameObject child = new GameObject(typeof(T).Name);
		Attach(go, child);
		T widget = child.AddComponent<T>();
		widget.depth = depth;
		return widget;
	}

	private static void Attach(GameObject parent, GameObject go)
	{
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}
}
