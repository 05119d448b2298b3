// Stand-in for the Unity engine's core services (UnityEngine.Debug, Time, Application, Screen, Input,
// Resources, Random, attributes): only the members the LorviZa.View3D scripts call. Values that the engine
// would supply (time, screen size, input state) are plain settable fields a host can fill.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static readonly List<string> Messages = new List<string>();
        public static void Log(object message) { Messages.Add(message?.ToString()); }
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Log(message);
        public static void LogWarning(object message, Object context) => Log(message);
        public static void LogError(object message) => Log(message);
        public static void LogError(object message, Object context) => Log(message);
    }

    public static class Time
    {
        public static float deltaTime = 1f / 60f;
        public static float time;
        public static float timeScale = 1f;
    }

    public static class Random
    {
        private static readonly System.Random s_Random = new System.Random();
        public static float Range(float min, float max) => min + (float)s_Random.NextDouble() * (max - min);
        public static int Range(int min, int max) => min >= max ? min : s_Random.Next(min, max);
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class DefaultExecutionOrder : Attribute { public DefaultExecutionOrder(int order) { this.order = order; } public int order { get; } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }

    public class ScriptableObject : Object
    {
    }
}
