// Stands in for the Unity engine's SceneManager: scenes are builders the host registers by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded => name != null;
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<string> order = new List<string>();
        static readonly List<(string scene, AsyncOperation op)> loads = new List<(string, AsyncOperation)>();
        static string active, pending;

        /// <summary>Host: the code that creates the named scene's objects, as the scene file would.</summary>
        public static void Register(string sceneName, Action build)
        {
            builders[sceneName] = build;
            if (!order.Contains(sceneName)) order.Add(sceneName);
        }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { name = active, buildIndex = order.IndexOf(active) };

        /// <summary>Loads at the end of the frame (or at the next frame when called between frames).</summary>
        public static void LoadScene(string sceneName) { Check(sceneName); pending = sceneName; }
        public static void LoadScene(int sceneBuildIndex) => LoadScene(order[sceneBuildIndex]);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Check(sceneName);
            var op = new AsyncOperation();
            loads.Add((sceneName, op));
            return op;
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(order[sceneBuildIndex]);

        static void Check(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
                throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been registered.");
        }

        /// <summary>Once a frame: a pending load happens; an async load reaches 0.9, then loads when allowed.</summary>
        internal static void Step()
        {
            if (pending != null) { string s = pending; pending = null; Build(s); }
            foreach (var (scene, op) in loads.ToArray())
            {
                if (op.progress < 0.9f) { op.SetProgress(0.9f); continue; }
                if (!op.allowSceneActivation) continue;
                loads.Remove((scene, op));
                Build(scene);
                op.Finish();
            }
        }

        static void Build(string sceneName)
        {
            foreach (var go in GameObject.all.Where(g => g.transform.parent == null && !g.keepOnLoad).ToArray())
                PlayerLoop.DestroyNow(go);
            active = sceneName;
            builders[sceneName]();
            sceneLoaded?.Invoke(GetActiveScene(), LoadSceneMode.Single);
        }

        internal static void Reset() { active = pending = null; loads.Clear(); }
    }

    public enum LoadSceneMode { Single, Additive }
}
