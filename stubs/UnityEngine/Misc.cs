// Stand-in for the Unity engine: Debug, Gizmos, Screen, Physics (the ground plane y = 0) and the attributes the scripts carry.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // The host or tests set this to silence the log.
        public static bool silent;

        static void Write(string kind, object message) { if (!silent) Console.Error.WriteLine(kind + (message ?? "Null")); }
        public static void Log(object message) => Write("", message);
        public static void LogError(object message) => Write("Error: ", message);
    }

    // Editor drawing: nothing is drawn.
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Physics
    {
        // Hits the ground plane y = 0 when the ray reaches it within maxDistance.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
        {
            hitInfo = default;
            Vector3 d = ray.direction;
            if (Mathf.Abs(d.y) < 1E-8f) return false;
            float t = -ray.origin.y / d.y;
            if (t < 0f || t > maxDistance) return false;
            hitInfo.point = ray.GetPoint(t);
            hitInfo.point.y = 0f;
            hitInfo.normal = Vector3.up;
            hitInfo.distance = t;
            return true;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute { public readonly string menuItem; public ContextMenu(string itemName) { menuItem = itemName; } }

    // AddComponent adds the required components first.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }
}
