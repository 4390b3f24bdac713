// Stand-in for the Unity engine's scene loading (UnityEngine.SceneManagement): scenes are builders the host registers.
namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public static class SceneManager {
		// Deferred to the end of the frame; an unregistered name loads an empty scene.
		public static void LoadScene(string sceneName) {
			Engine.loads.Add((sceneName, LoadSceneMode.Single, null));
		}

		public static AsyncOperation LoadSceneAsync(string sceneName) {
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		// Done at the end of the frame; null (and an error) for a scene nobody registered.
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
			if (!Engine.scenes.ContainsKey(sceneName)) {
				Engine.Error("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
				return null;
			}
			var op = new AsyncOperation();
			Engine.loads.Add((sceneName, mode, op));
			return op;
		}
	}
}
