// Stand-in for the Unity engine's time, input, saved settings, logging, gizmos and script
// attributes, written from the game's calls. Input is set by the host program (example/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { Space, F, Escape }

    public static class Time
    {
        internal const float step = 0.02f;

        public static float timeScale = 1f;
        public static float time { get; internal set; }
        internal static float unscaledTime { get; set; }
        /// <summary>
        /// Each frame is a fixed 0.02 s times timeScale here, while Unity measures the real time
        /// between frames.
        /// </summary>
        public static float deltaTime => step * timeScale;
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        private static readonly HashSet<int> buttonsDown = new HashSet<int>();

        /// <summary>
        /// An axis the host never set reads 0 here, while Unity throws for an axis name missing
        /// from its input settings.
        /// </summary>
        public static float GetAxisRaw(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => buttonsDown.Contains(button);

        // Set by the host: an axis holds its value, a press lasts for the next frame only.
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
        public static void PressKey(KeyCode key) => keysDown.Add(key);
        public static void PressMouseButton(int button) => buttonsDown.Add(button);

        internal static void Clear(bool axesToo)
        {
            keysDown.Clear();
            buttonsDown.Clear();
            if (axesToo) axes.Clear();
        }
    }

    public static class PlayerPrefs
    {
        // Kept per user in the temp folder, written out by Save.
        private static readonly string path = Path.Combine(Path.GetTempPath(), "platformer-playerprefs.txt");
        internal static Dictionary<string, int> values;

        private static Dictionary<string, int> Values => values ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static void SetInt(string key, int value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue) => Values.TryGetValue(key, out int v) ? v : defaultValue;
        public static void Save() => File.WriteAllLines(path, Values.Select(p => p.Key + "=" + p.Value));
    }

    public static class Debug
    {
        public static void Log(object message) => Engine.Print(message.ToString());
        public static void LogWarning(object message) => Engine.Print("[warning] " + message);
        public static void LogError(object message, Object context = null) => Engine.Print("[error] " + message);
    }

    // What the editor would draw over the scene view is printed instead.
    public static class Gizmos
    {
        public static void DrawWireCube(Vector3 center, Vector3 size) => Engine.Print($"[gizmo] wire cube at {center} size {size}");
        public static void DrawWireSphere(Vector3 center, float radius) => Engine.Print($"[gizmo] wire sphere at {center} radius {radius}");
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The required type is ignored, so AddComponent here does not add it, unlike Unity, which
        /// adds it first.
        /// </summary>
        public RequireComponent(Type requiredComponent) { }
    }
}
