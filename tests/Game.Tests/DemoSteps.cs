using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Shared steps of the UI, visuals and effects tests (J16-J19).
/// </summary>
static class DemoSteps
{
    /// <summary>
    /// The demo with its scenario started (DemoScenario.Start runs in the frame after the load).
    /// </summary>
    public static void Start()
    {
        Demo.Start();
        FrameLoop.Step();
    }

    public static Unit UnitNear(Faction faction, float x, float z) => faction.elements.OfType<Unit>().OrderBy(u => Vector3.Distance(u.position, new Vector3(x, 0, z))).First();

    public static void Near(Vector3 expected, Vector3 actual, float tolerance = 1e-3f)
    {
        Assert.True(Vector3.Distance(expected, actual) < tolerance, "expected " + expected + ", got " + actual);
    }

    public static void Touch(int id, Vector2 point, TouchPhase phase)
    {
        Input.AddTouch(id, point, phase);
        FrameLoop.Step();
    }
}
