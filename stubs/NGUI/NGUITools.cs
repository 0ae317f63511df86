// Stand-in for NGUI's NGUITools and NGUIMath helpers (headless NGUI stand-in).
using UnityEngine;

public static class NGUITools
{
	// The component T on go if it has one; unlike GetComponent it never makes one up on a placeholder.
	internal static T FindComponent<T>(GameObject go) where T : Component
	{
		T c = null;
		if (go != null) go.TryGetComponent<T>(out c);
		return c;
	}

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T c = FindComponent<T>(t.gameObject);
			if (c != null) return c;
		}
		return null;
	}

	public static T FindInParents<T>(Transform trans) where T : Component
	{
		return trans != null ? FindInParents<T>(trans.gameObject) : null;
	}

	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		Attach(parent, go);
		return go;
	}

	// An instance of prefab under parent, at its origin, on the parent's layer.
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		Attach(parent, go);
		return go;
	}

	static void Attach(GameObject parent, GameObject go)
	{
		if (go == null || parent == null) return;
		Transform t = go.transform;
		t.SetParent(parent.transform, false);
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	public static T AddWidget<T>(GameObject go) where T : UIWidget
	{
		return AddChild(go).AddComponent<T>();
	}

	// A new UI root (UIRoot) with a "Camera" child (Camera, UICamera) and a "Panel" child whose
	// UIPanel is returned. In Unity it is what the scene held, so here all three are placeholders.
	public static UIPanel CreateUI(bool advanced3D, int layer)
	{
		GameObject root = new GameObject("UI Root");
		Engine.MarkPlaceholder(root);
		root.layer = layer;
		root.AddComponent<UIRoot>();
		GameObject cam = AddChild(root);
		Engine.MarkPlaceholder(cam);
		cam.name = "Camera";
		cam.AddComponent<Camera>();
		cam.AddComponent<UICamera>();
		GameObject panel = AddChild(root);
		Engine.MarkPlaceholder(panel);
		panel.name = "Panel";
		return panel.AddComponent<UIPanel>();
	}

	public static bool GetActive(GameObject go)
	{
		return go != null && go.activeInHierarchy;
	}

	public static bool GetActive(Behaviour mb)
	{
		return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go == null) return;
		if (state)
		{
			go.SetActive(true);
			for (int i = 0; i < go.transform.childCount; ++i) SetActive(go.transform.GetChild(i).gameObject, true);
		}
		else
		{
			go.SetActive(false);
		}
	}

	public static void SetActiveSelf(GameObject go, bool state)
	{
		if (go != null && go.activeSelf != state) go.SetActive(state);
	}

	// Widgets find their panel again on their own here; nothing to do.
	public static void MarkParentAsChanged(GameObject go) { }

	// No colliders are sized headlessly.
	public static void UpdateWidgetCollider(GameObject go) { }

	// Sound is not played headlessly.
	public static AudioSource PlaySound(AudioClip clip)
	{
		return null;
	}

	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		return null;
	}
}

public static class NGUIMath
{
	// Moves from toward to like a spring of the given strength over deltaTime seconds.
	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
	{
		float dt = Mathf.Clamp01(deltaTime);
		return Vector3.Lerp(from, to, 1f - Mathf.Exp(-strength * dt));
	}
}
