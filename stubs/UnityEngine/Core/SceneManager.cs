// Stand-in for Unity: SceneManagement (scenes are built by builders that the host registers; loads at the end of the frame).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly List<string> order = new List<string>();
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        // Stand-in's own, for the host: the code that creates the root objects of a scene.
        public static void RegisterBuilder(string sceneName, Action build)
        {
            if (!order.Contains(sceneName)) order.Add(sceneName);
            builders[sceneName] = build;
        }

        /// <summary>
        /// Until a Single load has run, this gives a default Scene with a null name and build index
        /// 0; in Unity the first scene is already loaded and active.
        /// </summary>
        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return;
            if (EngineLoop.inFrame) pending.Add((sceneName, mode, null));
            else Load(sceneName, mode, null);
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!Known(sceneName)) return null;
            var op = new AsyncOperation();
            pending.Add((sceneName, mode, op));
            return op;
        }

        static bool Known(string sceneName)
        {
            if (sceneName != null && builders.ContainsKey(sceneName)) return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
            return false;
        }

        internal static void RunPending()
        {
            while (pending.Count > 0)
            {
                var p = pending[0];
                pending.RemoveAt(0);
                Load(p.name, p.mode, p.op);
            }
        }
        internal static void ResetState() { pending.Clear(); active = default; }

        static void Load(string sceneName, LoadSceneMode mode, AsyncOperation op)
        {
            var build = builders[sceneName];
            if (mode == LoadSceneMode.Single)
                foreach (var go in GameObject.all.ToArray())
                    if (go.transform.parentT == null && !go.dontDestroy) Life.DestroyNow(go);
            var scene = new Scene { name = sceneName, buildIndex = order.IndexOf(sceneName) };
            if (mode == LoadSceneMode.Single) active = scene;
            build();
            sceneLoaded?.Invoke(scene, mode);
            // The whole load finishes in one step when pending loads run, so the operation never
            // shows partial progress as Unity's can.
            op?.Complete();
        }
    }
}
