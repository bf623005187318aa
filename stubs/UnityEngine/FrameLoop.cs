// Stand-in for the Unity engine: the frame loop the host and tests drive, Time, Invoke timers and SceneManager.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        internal const float Step = 0.02f, Tolerance = 1E-4f; // timers fire when due within the tolerance
        static float scale = 1f;
        public static float timeScale { get => scale; set => scale = value; }
        public static float deltaTime => Step * scale;
        public static float unscaledDeltaTime => Step;
        internal static double timeD;
        public static float time => (float)timeD;
        public static int frameCount { get; internal set; }

        internal static void Reset() { scale = 1f; timeD = 0.0; frameCount = 0; }
    }

    public static class FrameLoop
    {
        internal class PendingInvoke { public MonoBehaviour target; public string method; public float time; }
        internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();

        internal static void AddInvoke(MonoBehaviour target, string method, float delay) =>
            invokes.Add(new PendingInvoke { target = target, method = method, time = Time.time + delay });

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabledState;

        // One frame: Start, FixedUpdate, agents, Update, due Invokes, LateUpdate.
        public static void Step()
        {
            Time.frameCount++;
            Time.timeD += 0.02 * Time.timeScale;
            Input.BeginFrame();

            var behaviours = Registry.behaviours.ToArray();
            foreach (var mb in behaviours)
                if (!mb.started && Live(mb)) { mb.started = true; Messages.Send(mb, Messages.Start); }
            if (Time.timeScale != 0f)
                foreach (var mb in behaviours) if (mb.started && Live(mb)) Messages.Send(mb, Messages.FixedUpdate);
            foreach (var agent in Registry.agents.ToArray()) if (agent.isActiveAndEnabled) agent.Move(Time.deltaTime);
            foreach (var mb in behaviours) if (mb.started && Live(mb)) Messages.Send(mb, Messages.Update);
            RunInvokes();
            foreach (var mb in behaviours) if (mb.started && Live(mb)) Messages.Send(mb, Messages.LateUpdate);

            Registry.Prune();
            Input.EndFrame();
        }

        // Invokes due at this frame's scaled time, earliest first; one scheduled during this phase waits for the next frame.
        static void RunInvokes()
        {
            var due = invokes.FindAll(i => i.time <= Time.time + Time.Tolerance);
            due.Sort((a, b) => a.time.CompareTo(b.time));
            foreach (var inv in due)
            {
                if (!invokes.Contains(inv)) continue;
                if (inv.target.destroyed) { invokes.Remove(inv); continue; }
                if (!inv.target.gameObject.activeInHierarchy) continue;
                invokes.Remove(inv);
                var m = Messages.Find(inv.target.GetType(), inv.method);
                if (m == null) Debug.LogError("Trying to Invoke method: " + inv.target.GetType().Name + "." + inv.method + " couldn't be called.");
                else Messages.Call(inv.target, m);
            }
            invokes.RemoveAll(i => i.target.destroyed);
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds / Time.Step);
            for (int i = 0; i < frames; i++) Step();
        }

        // Forgets every object (no callbacks), timers, input; time back to 0, timeScale 1, Random seeded with 1.
        public static void Reset()
        {
            Registry.Clear();
            invokes.Clear();
            Input.Reset();
            Time.Reset();
            Random.InitState(1);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        static readonly Dictionary<string, Action> loaders = new Dictionary<string, Action>();

        // The host registers the code that builds a scene under its name.
        public static void Register(string name, Action loader) => loaders[name] = loader;

        // Destroys every object, builds the scene with Awake/OnEnable held back, then wakes what was built.
        public static void LoadScene(string name)
        {
            if (!loaders.TryGetValue(name, out var loader)) throw new ArgumentException("Scene '" + name + "' is not registered with SceneManager.Register.");
            foreach (var g in Registry.gameObjects.ToArray())
                if (!g.destroyed && g.transform.parent == null) Registry.DestroyNow(g);
            FrameLoop.invokes.Clear();
            Registry.Prune();
            Registry.loading = true;
            try { loader(); }
            finally { Registry.loading = false; }
            foreach (var g in Registry.gameObjects.ToArray())
                foreach (var c in g.components.ToArray())
                    if (c is MonoBehaviour mb) mb.Sync();
        }
    }
}
