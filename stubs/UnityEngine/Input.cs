// Stand-in for the Unity engine (headless): Time, Screen, Input (touches and keys set by the player) and TouchScreenKeyboard.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Unlike Unity, which restarts this count when a scene is loaded, this stub returns the
        /// whole scaled time since the last Reset.
        /// </summary>
        public static float timeSinceLevelLoad { get { return time; } }

        public static float timeScale { get; set; } = 1f;

        internal static void Advance(float dt)
        {
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
        }

        internal static void Reset()
        {
            deltaTime = time = unscaledTime = 0;
            timeScale = 1f;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1024;
        public static int height { get; private set; } = 768;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum KeyCode
    {
        Escape = 27
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        private static Touch[] _touches = new Touch[0];

        public static bool GetKeyDown(KeyCode key)
        {
            return KeysDown.Contains(key);
        }

        public static int touchCount { get { return _touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return _touches[index];
        }

        public static void SetKeyDown(KeyCode key)
        {
            KeysDown.Add(key);
        }

        public static void SetTouches(params Touch[] touches)
        {
            _touches = (Touch[])touches.Clone();
        }

        /// <summary>
        /// All touches are dropped each frame, so a finger held on the screen must be set again
        /// every frame; in Unity an ongoing touch stays in the list until it ends.
        /// </summary>
        internal static void EndFrame()
        {
            KeysDown.Clear();
            _touches = new Touch[0];
        }
    }

    public class TouchScreenKeyboard
    {
        public static bool hideInput { get; set; }
    }
}
