// Stand-in for the Unity engine's SceneManager: scenes are built by the host's EngineHost.SceneBuilder,
// build indices come from EngineHost.BuildScenes; a load takes effect at the end of the frame.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; buildIndex = Array.IndexOf(EngineHost.BuildScenes, name); }
        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        internal const string DontDestroyScene = "DontDestroyOnLoad";
        internal static string active = "", building, pendingLoad;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) => pendingLoad = sceneName;

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            string name = Name(sceneBuildIndex);
            return name == null ? null : EngineHost.Later(() => Build(name, mode));
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex)
        {
            string name = Name(sceneBuildIndex);
            return name == null ? null : EngineHost.Later(() =>
            {
                foreach (GameObject g in EngineHost.Objects.Where(g => g.Parent == null && g.scene == name).ToArray())
                    EngineHost.DestroyNow(g);
            });
        }

        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(Name(buildIndex));

        /// <summary>
        /// Any scene with a name becomes active, whether or not it has been built, whereas Unity
        /// returns false for a scene that is not loaded.
        /// </summary>
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.name == null) return false;
            active = scene.name;
            return true;
        }

        public static Scene GetActiveScene() => new Scene(active);

        static string Name(int buildIndex)
        {
            if (buildIndex >= 0 && buildIndex < EngineHost.BuildScenes.Length) return EngineHost.BuildScenes[buildIndex];
            Debug.EngineError("Scene with build index " + buildIndex + " couldn't be loaded because it has not been added to the build settings");
            return null;
        }

        internal static void EndOfFrame()
        {
            if (pendingLoad == null) return;
            string name = pendingLoad;
            pendingLoad = null;
            Build(name, LoadSceneMode.Single);
        }

        // Objects created while the builder runs belong to the scene being built.
        static void Build(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject g in EngineHost.Objects.Where(g => g.Parent == null && g.scene != DontDestroyScene).ToArray())
                    EngineHost.DestroyNow(g);
                active = name;
            }
            building = name;
            try
            {
                EngineHost.SceneBuilder?.Invoke(name);
                sceneLoaded?.Invoke(new Scene(name), mode);
            }
            catch (Exception e) { EngineHost.Report(e); }
            finally { building = null; }
        }
    }
}
