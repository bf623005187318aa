using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene in static state, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the demo scene as the program does: Boot loads it through the host's builder, then the
/// frame loop runs.
/// </summary>
static class Demo
{
    /// <summary>
    /// Loads the scene; DemoScenario.Start has not run yet, so its settings can still be changed.
    /// </summary>
    public static DemoScenario Load(float snapshotDelay = 1000)
    {
        Debug.silent = true;
        FrameLoop.Reset();
        DemoScene.snapshotDelay = snapshotDelay;
        DemoScene.Register();
        DemoScene.StartBoot();
        // Boot.Start loads the scene; its objects wake. DemoScenario.Start runs on the next frame.
        FrameLoop.Step();
        return Object.FindObjectOfType<DemoScenario>();
    }

    /// <summary>
    /// Loads the scene and runs the frame in which DemoScenario sets up the factions.
    /// </summary>
    public static DemoScenario Start()
    {
        var scenario = Load();
        FrameLoop.Step();
        return scenario;
    }

    public static Map map { get { return Map.Find(); } }

    public static Faction player { get { return map.controlPoints[0].faction; } }

    public static Faction enemy { get { return map.controlPoints[1].faction; } }

    /// <summary>
    /// Runs frames until the condition holds, failing after the given game seconds.
    /// </summary>
    public static void RunUntil(System.Func<bool> condition, float seconds)
    {
        for (int n = Mathf.RoundToInt(seconds / 0.02f); n > 0; n--)
        {
            if (condition())
                return;
            FrameLoop.Step();
        }
        Assert.True(condition(), "condition not met in time");
    }

    public static Unit UnitNear(Faction faction, float x, float z) => faction.elements.OfType<Unit>().OrderBy(u => Vector3.Distance(u.position, new Vector3(x, 0, z))).First();

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
    }

    /// <summary>
    /// Queues a touch and runs the frame that hands it on.
    /// </summary>
    public static void Touch(int id, Vector2 point, TouchPhase phase)
    {
        Input.AddTouch(id, point, phase);
        FrameLoop.Step();
    }
}
