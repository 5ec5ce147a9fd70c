// Stand-in for Unity's input, time and application services. The host feeds Input each frame: the
// keys that go down, the keys that come up, and the axis values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Return, Escape, Space, Less, Greater, LeftShift,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        public static readonly HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        /// <summary>By Unity's axis names: Horizontal, Vertical, Mouse X, Mouse Y.</summary>
        public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static void Clear()
        {
            down.Clear();
            up.Clear();
            axes.Clear();
        }

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var v) ? v : 0;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
        public static bool anyKeyDown => down.Count > 0;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class QualitySettings
    {
        public static int vSyncCount;
    }

    public static class Application
    {
        /// <summary>Set by Quit; the host stops on it.</summary>
        public static bool quitting;
        public static void Quit() => quitting = true;
    }

    public static class Debug
    {
        public static void LogFormat(string format, params object[] args) => Console.WriteLine(format, args);
    }

    public static class Time
    {
        public static float deltaTime => 0.02f;
        public static float fixedDeltaTime => 0.02f;
        public static float time => Engine.frame * deltaTime;
    }
}
