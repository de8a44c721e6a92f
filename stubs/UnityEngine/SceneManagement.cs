// Stand-in for Unity's UnityEngine.SceneManagement (engine replacement; see README).
namespace UnityEngine.SceneManagement {
	public partial struct Scene {
		public string name { get; internal set; }
	}

	// There is one scene, built in code by the start; a load keeps every object and finishes on a later frame.
	public static partial class SceneManager {
		private static Scene active = new Scene { name = "Main" };

		public static Scene GetActiveScene() { return active; }

		public static AsyncOperation LoadSceneAsync(string sceneName) {
			AsyncOperation op = new AsyncOperation(() => active = new Scene { name = sceneName });
			EngineLoop.pendingOperations.Add(op);
			return op;
		}
	}
}
