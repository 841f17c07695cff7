// Stand-in for the Unity engine's input, log, application, scene manager, event system and UI
// types: the host sets the input each frame; nothing else comes from a device. Not Unity's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        UpArrow,
        DownArrow,
        RightArrow,
        LeftArrow
    }

    public static class Input
    {
        static bool held, pressed;
        static float wheel;
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetMouseButton(int button) => button == 0 && held;

        public static bool GetMouseButtonDown(int button) => button == 0 && pressed;

        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? wheel : 0f;

        public static bool GetKey(KeyCode key) => keys.Contains(key);

        /// <summary>
        /// Host: where the mouse is, whether the left button is held and the wheel's turn this frame.
        /// </summary>
        public static void SetMouse(Vector3 position, bool buttonHeld, float scroll = 0f)
        {
            mousePosition = position;
            pressed |= buttonHeld && !held;
            held = buttonHeld;
            wheel = scroll;
        }

        /// <summary>
        /// Host: holds or lets go of a key.
        /// </summary>
        public static void SetKey(KeyCode key, bool down)
        {
            if (down)
            {
                keys.Add(key);
            }
            else
            {
                keys.Remove(key);
            }
        }

        internal static void EndFrame()
        {
            pressed = false;
            wheel = 0f;
        }

        internal static void Clear()
        {
            held = pressed = false;
            wheel = 0f;
            keys.Clear();
            mousePosition = Vector3.zero;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Log(message?.ToString());
        }

        /// <summary>
        /// Nothing is drawn here.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
        {
        }
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit()
        {
            quitting?.Invoke();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { buildIndex = Engine.activeScene };

        /// <summary>
        /// Takes effect at the end of the frame.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex)
        {
            Engine.pendingScene = sceneBuildIndex;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        /// <summary>
        /// Host: whether the pointer is over a UI element.
        /// </summary>
        public static bool pointerOverUI;

        void Awake()
        {
            current = this;
        }

        public bool IsPointerOverGameObject() => pointerOverUI;
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }
}
