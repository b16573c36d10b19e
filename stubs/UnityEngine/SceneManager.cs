// Stands in for the Unity engine's SceneManager: scenes are builders the host registers by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(string scene, AsyncOperation op)> loads = new List<(string, AsyncOperation)>();
        static string active, pending;

        /// <summary>Host: the code that creates the named scene's objects, as the scene file would.</summary>
        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        public static Scene GetActiveScene() => new Scene { name = active };

        /// <summary>Loads at the end of the frame (or at the next frame when called between frames).</summary>
        public static void LoadScene(string sceneName) { Check(sceneName); pending = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Check(sceneName);
            var op = new AsyncOperation();
            loads.Add((sceneName, op));
            return op;
        }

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
        }

        internal static void Reset() { active = pending = null; loads.Clear(); }
    }
}
