// Stand-in for the Unity engine: touch input that the host or a test queues for the next frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> queued = new List<Touch>(), current = new List<Touch>();

        public static int touchCount => current.Count;
        public static Touch GetTouch(int index) => current[index];

        // Queued touches are what Input reports during the next FrameLoop.Step(); they are cleared at its end.
        public static void AddTouch(Touch touch) => queued.Add(touch);
        public static void AddTouch(int fingerId, Vector2 position, TouchPhase phase) =>
            AddTouch(new Touch { fingerId = fingerId, position = position, phase = phase });

        internal static void BeginFrame() { current.Clear(); current.AddRange(queued); queued.Clear(); }
        internal static void EndFrame() => current.Clear();
        internal static void Reset() { queued.Clear(); current.Clear(); }
    }
}
