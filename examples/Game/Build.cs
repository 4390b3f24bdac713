using UnityEngine;

// What the scene builders share: a named object under a parent, and such an object with a component.
public static class Build {
	public static GameObject Go(string name, Transform parent = null, bool active = true) {
		GameObject g = new GameObject(name);
		g.transform.parent = parent;
		g.SetActive(active);
		return g;
	}

	public static T Add<T>(string name, Transform parent = null) where T : Component {
		return Go(name, parent).AddComponent<T>();
	}
}
