// Stand-in for the Unity engine's scene manager, written from the game's calls; Engine.Load does
// the loading.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        internal Scene(int buildIndex, string name) { this.buildIndex = buildIndex; this.name = name; }

        public int buildIndex { get; }
        public string name { get; }
    }

    public static class SceneManager
    {
        internal static Scene active;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => active;

        // Loads at the end of the frame, as the engine does.
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScenes.Add(sceneBuildIndex);

        internal static void Loaded() => sceneLoaded?.Invoke(active, LoadSceneMode.Single);

        internal static void Clear() => sceneLoaded = null;
    }
}
