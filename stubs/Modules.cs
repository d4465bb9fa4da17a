// Stand-in for Unity's scene manager, input system, UI and TextMeshPro: not Unity itself, only the
// members that the game's scripts and the example host call.
using System;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
        public int buildIndex;
    }

    public static class SceneManager
    {
        // Set by the host: the build list, and what builds a scene once it is loaded.
        public static string[] buildList = { };
        public static Action<string> builder;
        internal static int active = -1;
        internal static int? pending;

        public static int sceneCountInBuildSettings => buildList.Length;
        public static Scene GetActiveScene() => new Scene { name = active < 0 ? null : buildList[active], buildIndex = active };

        // Takes effect at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) => pending = sceneBuildIndex;

        public static void LoadScene(string sceneName)
        {
            int index = Array.IndexOf(buildList, sceneName);
            if (index < 0) Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
            else pending = index;
        }
    }
}

namespace UnityEngine.InputSystem
{
    public class InputAction
    {
        private object value;
        public bool enabled { get; private set; }
        public event Action<CallbackContext> performed;

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;
        public TValue ReadValue<TValue>() where TValue : struct => enabled && value is TValue v ? v : default;

        // The host's input: performed is raised only while the action is enabled.
        public void Perform() { if (enabled) performed?.Invoke(default); }
        public void SetValue(object newValue) => value = newValue;

        public struct CallbackContext { }
    }

    public class Keyboard
    {
        public static readonly Keyboard current = new Keyboard();
        public readonly KeyControl escapeKey = new KeyControl();
    }

    // Set by the host for one frame.
    public class KeyControl
    {
        public bool wasPressedThisFrame;
    }
}

namespace UnityEngine.UI
{
    // The scripts only name this namespace; a type must stand in it for their using to compile.
    public class Button : Behaviour { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text;
    }
}
