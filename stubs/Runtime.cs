// Stand-in for the Unity engine: time, logging, input, screen, immediate-mode GUI and settings.
// Written from what the game's scripts call; not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; } = 1f / 60f;
        internal const float fixedDeltaTime = 0.02f;
        internal static int frameCount;
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Debug
    {
        public static void Log(object message) => Write(message, LogType.Log);
        public static void LogWarning(object message) => Write(message, LogType.Warning);
        public static void LogError(object message) => Write(message, LogType.Error);
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DebugBreak() { }

        static void Write(object message, LogType type)
        {
            string text = message is null ? "Null" : message.ToString();
            if (Host.printLog)
                Console.WriteLine(type == LogType.Log ? text : type.ToString().ToUpperInvariant() + ": " + text);
            Application.Report(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static bool isPlaying { get; internal set; }
        public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        internal static void Report(string text, LogType type) => logMessageReceived?.Invoke(text, "", type);
    }

    public enum KeyCode { None = 0, A = 97, D = 100, E = 101, Q = 113, S = 115, W = 119, LeftShift = 304 }

    /// <summary>
    /// Keys, axes and the mouse as the host sets them; a key is down on the first frame it is held
    /// and up on the first frame it is not.
    /// </summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> heldLastFrame = new HashSet<KeyCode>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKey(string name) => GetKey((KeyCode)Enum.Parse(typeof(KeyCode), name, true));
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldLastFrame.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && heldLastFrame.Contains(key);
        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    /// <summary>A button is pressed when the host's click of this frame falls inside it.</summary>
    public static class GUI
    {
        internal static Vector2? click;
        public static bool Button(Rect position, string text) => click.HasValue && position.Contains(click.Value);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }

    public sealed class GraphicsBuffer { }
}
