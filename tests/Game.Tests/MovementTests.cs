/*
 * Checks that a unit's speed is its platform's plus its weapon's, that it holds on arrival, and
 * that a legged walker jumps across an off-mesh link. Speeds are set on the faction's constructor
 * before the units are built. The jump is forced by setting a link on the agent after the first
 * move frame.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>
/// Movement: the agent's speed, arriving and holding, and a jump across an off-mesh link.
/// </summary>
public class MovementTests
{
    [Fact]
    public void UnitMovesAtPlatformPlusWeaponSpeedHoldsOnArrivalAndLegsJumpOffMeshLinks()
    {
        Demo.Start();
        var constructor = Demo.player.constructor;
        // A weapon that adds speed tells a sum from a difference.
        constructor.platforms[0].weapons[0].speed = 0.5f;
        // Built after the speed change, so the new unit carries the 0.5 bonus.
        var unit = CombatTests.Build(Demo.player, 4, 20);

        unit.MoveTo(new Vector3(10, 0, 20));
        FrameLoop.Run(1);
        // One second moves x from 4 to 6, that is two units per second, checked to one decimal.
        Assert.Equal(6, unit.position.x, 1);
        Assert.Equal(UnitController.State.Follow, unit.controller.state);
        // Within 2.5 more seconds the controller holds, inside stoppingDistance of the goal.
        Demo.RunUntil(() => unit.controller.state == UnitController.State.Hold, 2.5f);
        Assert.InRange(Vector3.Distance(new Vector3(10, 0, 20), unit.position), 0, unit.movement.stoppingDistance);
        Assert.Equal(Movement.State.Staying, unit.movement.state);

        // Legs without the tracks effect leave no tracks and raise no dust.
        ((LegsPlatfromAnimation)constructor.platforms[1].platformAnimation).tracksEffect = false;
        var walker = CombatTests.Build(Demo.player, 4, 16, 1);
        var states = new List<Movement.State>();
        walker.movement.onStateUpdated += (m, s) => states.Add(s);
        walker.MoveTo(new Vector3(10, 0, 16));
        FrameLoop.Step();
        var agent = walker.movement.navMeshAgent;
        // A link two units east, starting where the walker stands after its first frame of
        // movement.
        agent.SetOffMeshLink(new OffMeshLinkData { startPos = walker.position, endPos = walker.position + new Vector3(2, 0, 0) });
        var start = walker.position.x;
        FrameLoop.Run(0.3f);
        Assert.Equal(Movement.State.Jumping, walker.movement.state);
        // After 0.3 seconds the walker is mid-jump, between 0.5 and 1.5 units along the link.
        Assert.InRange(walker.position.x, start + 0.5f, start + 1.5f);

        Demo.RunUntil(() => walker.controller.state == UnitController.State.Hold, 6);
        // Every state change is recorded, so any extra state between these would fail the test.
        Assert.Equal(new[] { Movement.State.Moving, Movement.State.Jumping, Movement.State.Landing, Movement.State.Moving, Movement.State.Staying }, states);
        Assert.False(agent.isOnOffMeshLink);
        Assert.InRange(Vector3.Distance(new Vector3(10, 0, 16), walker.position), 0, walker.movement.stoppingDistance);
    }
}
