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
    public static DemoScenario Start(float snapshotDelay = 1000)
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
}
