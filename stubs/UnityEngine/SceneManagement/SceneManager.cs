// Stand-in for Unity's SceneManager. There are no scene files: the start registers a builder for
// each scene name, and loading one destroys the current scene's objects (not those kept by
// DontDestroyOnLoad), prints `scene NAME` and builds the named scene, whose components wake only
// once it is complete, then tells sceneLoaded. The load happens at the start of the next frame,
// as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    // The loaded scene: its root objects (not those kept by DontDestroyOnLoad).
    public struct Scene
    {
        public GameObject[] GetRootGameObjects() { return Engine.Roots().Where(go => !go.keptOnLoad).ToArray(); }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static string pending;

        public static void RegisterBuilder(string sceneName, Action build) { builders[sceneName] = build; }

        public static void LoadScene(string sceneName) { pending = sceneName; }

        internal static void Reset()
        {
            pending = null;
        }

        internal static void LoadPending()
        {
            if (pending == null) return;
            string sceneName = pending;
            pending = null;
            if (!builders.TryGetValue(sceneName, out Action build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it has no builder.");
                return;
            }
            Engine.UnloadScene();
            PlayerLoop.Print("scene " + sceneName);
            Engine.building = true;
            try
            {
                build();
                SceneFiller.Fill(Engine.built);
            }
            catch (Exception e) { Engine.Report(e); }
            Engine.WakeBuilt();
            try { sceneLoaded?.Invoke(new Scene(), LoadSceneMode.Single); }
            catch (Exception e) { Engine.Report(e); }
        }
    }
}
