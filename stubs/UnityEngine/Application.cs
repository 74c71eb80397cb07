// Stand-in for Unity's Application, Screen, Cursor, QualitySettings, RenderSettings and the
// SceneManager: values are kept; loading a level asks the engine loop (Engine.cs) to load it at the
// end of the frame; OpenURL logs the address; Quit asks the host to stop.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform { LinuxPlayer = 13, WindowsPlayer = 2 }

    public static class Application
    {
        public static string loadedLevelName { get { return Engine.CurrentScene; } }
        public static bool isPlaying { get { return true; } }
        /// <summary>
        /// Always LinuxPlayer here, unlike Unity, which reports the platform it runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static void LoadLevel(string name) { Engine.RequestScene(name); }
        /// <summary>
        /// Only logs the address; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class QualitySettings
    {
        static int level = 3;
        public static string[] names { get; } = { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = Mathf.Clamp(index, 0, names.Length - 1); }
        public static int GetQualityLevel() { return level; }
    }

    public static class RenderSettings
    {
        public static float ambientIntensity { get; set; } = 1f;
        public static float reflectionIntensity { get; set; } = 1f;
        public static Material skybox { get; set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        static SceneManager() { Engine.Resetting += () => sceneLoaded = null; }
        public static Scene GetActiveScene() { return new Scene { name = Engine.CurrentScene }; }
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
        /// <summary>
        /// The mode is ignored: an Additive load replaces the scene here, unlike Unity, which keeps
        /// the loaded one.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestScene(sceneName); }
        internal static void OnLoaded(string name) { sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single); }
    }
}
