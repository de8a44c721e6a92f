/*
 * Loads a scene asynchronously through a short-lived GameObject that runs the loading coroutine
 * and reports start, progress and completion through static events. LoadScene stores the target
 * name and an optional finish callback in static fields. The coroutine then frees unused assets
 * and collects garbage when memory is low, and reports progress from 0 to 100 while the scene
 * loads. Completion is signalled from OnDestroy by setting onLoading to false, which raises
 * onSceneLoaded and then runs the stored callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace CALVENEX
{
    public class SceneLoader : MonoBehaviour
    {
        /// <summary>
        /// Static, so a second LoadScene before the first ends overwrites the name that is logged
        /// and reported at completion.
        /// </summary>
        private static string sceneToLoad = null;
        private static Action onLoadFinishCallback = null;

        public static Action<string> onSceneLoaded;
        public static Action<float> onSceneLoadProgress;
        public static Action<string> onSceneLoadStarted;

        static bool _onLoading = false;
        public static bool onLoading
        {
            get
            {
                return _onLoading;
            }
            private set
            {
                _onLoading = value;
                if (value == false)
                {
                    Logger.Log("SceneLoader: loaded scene: " + sceneToLoad + ".");
                    if (onSceneLoaded != null)
                        onSceneLoaded(sceneToLoad);
                    if (onLoadFinishCallback != null)
                    {
                        // The callback is cleared before it runs, so a later load does not repeat
                        // it and a load that it starts keeps its own callback.
                        Action callback = onLoadFinishCallback;
                        onLoadFinishCallback = null;
                        callback();
                    }
                }
            }
        }

        public static string currentScene
        {
            get
            {
                return SceneManager.GetActiveScene().name;
            }
        }

        public static void LoadScene(string scene, Action onFinish = null)
        {
            // A null onFinish keeps any callback already pending rather than clearing it.
            if (onFinish != null)
                onLoadFinishCallback = onFinish;

            GameObject go = new GameObject("SceneLoader");
            SceneLoader loader = go.AddComponent<SceneLoader>();
            sceneToLoad = scene;
            loader.LoadSceneAsync(scene);
        }

        private void LoadSceneAsync(string scene)
        {
            if (onSceneLoadStarted != null)
                onSceneLoadStarted(scene);

            StartCoroutine(LoadSceneAsyncCoroutine(scene));
        }

        public static GameObject sceneRoot;

        private IEnumerator LoadSceneAsyncCoroutine(string sceneName)
        {
            onLoading = true;

            if (onSceneLoadProgress != null)
                onSceneLoadProgress(0);

            if (TechManager.lowMemory)
            {

                CoreManager.loadStage = LoadingAction.clearMemory;
                Logger.Log("SceneLoader: starting unload assets and garbage collect.");
                yield return Resources.UnloadUnusedAssets();
                System.GC.Collect();
            }

            CoreManager.loadStage = LoadingAction.loadScene;
            Logger.Log("SceneLoader: unload assets and garbage collect are finished. Starting load scene " + sceneName + ".");
            AsyncOperation load = SceneManager.LoadSceneAsync(sceneName);
            while (load.isDone == false)
            {
                // Yielding a bool makes the coroutine wait one frame before it reads progress
                // again.
                yield return load.isDone;

                if (onSceneLoadProgress != null)
                {
                    // Unity reports progress from 0 to 1, so 0.9 is sent to listeners as 90.
                    onSceneLoadProgress(load.progress * 100);
                }
            }
            GameObject.Destroy(this.gameObject);
        }

        /// <summary>
        /// Runs however the object goes away, so the end-of-load events fire here rather than
        /// inside the coroutine.
        /// </summary>
        void OnDestroy()
        {
            onLoading = false;
        }
    }
}
