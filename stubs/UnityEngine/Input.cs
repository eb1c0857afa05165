// Stand-in for the Unity engine (UnityEngine): Input (mouse, axes, touches) and Screen, as set by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only two of Unity's five touch phases exist here.
    /// </summary>
    public enum TouchPhase
    {
        Began,
        Moved
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        const int ButtonCount = 3;

        static readonly bool[] held = new bool[ButtonCount];
        static readonly bool[] pressedPending = new bool[ButtonCount];
        static readonly bool[] releasedPending = new bool[ButtonCount];
        static readonly bool[] pressedThisFrame = new bool[ButtonCount];
        static readonly bool[] releasedThisFrame = new bool[ButtonCount];
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Touch[] touches = new Touch[0];

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetMouseButton(int button) => held[button];
        public static bool GetMouseButtonDown(int button) => pressedThisFrame[button];
        public static bool GetMouseButtonUp(int button) => releasedThisFrame[button];
        /// <summary>
        /// An axis never set gives 0 here, while Unity throws an ArgumentException for an axis
        /// missing from the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float value) ? value : 0f;
        /// <summary>
        /// Returns the same value as GetAxis; in Unity only GetAxisRaw skips the smoothing applied
        /// to keyboard and joystick axes.
        /// </summary>
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];

        internal static void SetButton(int button, bool down)
        {
            if (held[button] != down)
            {
                held[button] = down;
                (down ? pressedPending : releasedPending)[button] = true;
            }
        }

        // A press or release made between frames shows as Down/Up during the next frame only.
        internal static void BeginFrame()
        {
            Array.Copy(pressedPending, pressedThisFrame, ButtonCount);
            Array.Copy(releasedPending, releasedThisFrame, ButtonCount);
            Array.Clear(pressedPending);
            Array.Clear(releasedPending);
        }

        internal static void EndFrame()
        {
            Array.Clear(pressedThisFrame);
            Array.Clear(releasedThisFrame);
        }

        internal static void Reset()
        {
            Array.Clear(held);
            Array.Clear(pressedPending);
            Array.Clear(releasedPending);
            EndFrame();
            axes.Clear();
            touches = new Touch[0];
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 960;
        public static int height { get; internal set; } = 640;
    }
}
