/*
 * Tests that the enemy's control point can be challenged, loses and regains power, and changes
 * hands. Each test loads the demo scene and adds units around the point with CombatTests.Build. It
 * then steps frames and reads the point's challenger, occupants, power and faction.
 * StartWithPointB must come first because it resets the frame loop and sets the enemy flag before
 * DemoScenario.Start runs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Control points: challenge, power and hand-over. ControlPoint B (22, 14) is the enemy's.
/// </summary>
public class ControlPointTests
{
    /// <summary>
    /// Sets enableEnemy between loading and the scenario's Start, then steps the one frame in which
    /// Start gives the points their factions; control point 1 is point B.
    /// </summary>
    static ControlPoint StartWithPointB(bool enableEnemy = true)
    {
        Demo.Load().enableEnemy = enableEnemy;
        FrameLoop.Step();
        return Demo.map.controlPoints[1];
    }

    /// <summary>
    /// Lines the units up along x from two units left of the point, 0.8 apart, offset by z from its
    /// centre. For example, eight units span x from -2 to +3.6 relative to the point.
    /// </summary>
    static void Occupy(Faction faction, ControlPoint point, int count, int platform = 0, int weapon = 0, float z = -1)
    {
        for (int n = 0; n < count; n++)
            CombatTests.Build(faction, point.position.x - 2 + n * 0.8f, point.position.z + z, platform, weapon);
    }

    [Fact]
    public void EnemyOutnumberingOwnerTakesPointOnlyWithoutStructures()
    {
        var point = StartWithPointB();
        var player = Demo.player;
        var enemy = Demo.enemy;
        enemy.AddEnemy(player);
        // Air units, so the enemy guard's cannon at (24, 17) cannot fight them. Eight outnumber all
        // the enemy has in range, but its structures hold the point.
        Occupy(player, point, 8, 2);
        // Half a second is enough time for a challenge to begin, yet with its structures standing
        // the point has no challenger and keeps full power.
        FrameLoop.Run(0.5f);
        Assert.Null(point.challenger);
        Assert.Equal(1, point.power);

        foreach (var platform in point.platforms.Where(p => p.structure != null))
            platform.structure.Explose();
        Demo.RunUntil(() => point.challenger != null, 0.5f);
        Assert.Same(player, point.challenger);
        // Occupants counts the challenger's units less the owner's units in range: eight player
        // flyers against one enemy unit give 7.
        Assert.Equal(7, point.occupants);
        // A spot 5.5 units north of the point stays fogged while the enemy owns it, and becomes
        // visible once the player takes it.
        var edge = point.position + new Vector3(0, 0, 5.5f);
        Assert.False(FogOfWar.Find().CheckVisibility(edge));

        Demo.RunUntil(() => point.faction == player, 6);
        Assert.All(point.platforms, p => Assert.Same(player, p.faction));
        Assert.True(FogOfWar.Find().CheckVisibility(edge));
        Assert.True(point.progressBar.barRenderer.enabled);
        Assert.Null(point.challenger);
        Assert.Equal(1, point.power);
    }

    [Fact]
    public void NeutralPointTakesItsFactionsFromScenarioAndFallsToTheFactionInRange()
    {
        // With the enemy disabled, point B starts with no faction at all.
        var point = StartWithPointB(enableEnemy: false);
        Assert.Null(point.faction);
        var scenario = new GameObject("Scenario").AddComponent<Scenario>();
        scenario.factions = new List<Faction> { Demo.player };
        point.Init(scenario);
        // Init keeps the scenario's own list instance rather than a copy.
        Assert.Same(scenario.factions, point.factions);

        // Five ground units with nobody defending give five occupants.
        Occupy(Demo.player, point, 5);
        Demo.RunUntil(() => point.challenger != null, 0.5f);
        Assert.Same(Demo.player, point.challenger);
        Assert.Equal(5, point.occupants);
        Demo.RunUntil(() => point.faction == Demo.player, 5);
        Assert.All(point.platforms, p => Assert.Same(Demo.player, p.faction));
    }

    [Fact]
    public void ChallengedPointLosesAndRecoversPowerByOccupantsForceCurve()
    {
        var point = StartWithPointB();
        var player = Demo.player;
        var enemy = Demo.enemy;
        enemy.AddEnemy(player);
        foreach (var platform in point.platforms.Where(p => p.structure != null))
            platform.structure.Explose();
        // Air challengers against ground defenders with cannons: neither side can hurt the other.
        Occupy(player, point, 5, 2);
        Demo.RunUntil(() => point.challenger != null, 0.5f);
        // Five player units against the one enemy unit left give 4.
        Assert.Equal(4, point.occupants);

        var power = point.power;
        FrameLoop.Run(0.5f);
        // Power drains at occupantsForceCurve.Evaluate(4 / maxOccupants) per second, so half a
        // second takes off half that value, checked to three decimals.
        Assert.Equal(power - point.occupantsForceCurve.Evaluate(4 / point.maxOccupants) * 0.5f, point.power, 3);

        // Eight enemy ground units with weapon 1 are placed one unit north of the point, so they
        // stand apart from the player's row.
        Occupy(enemy, point, 8, 0, 1, 1);
        Demo.RunUntil(() => point.occupants < 0, 0.5f);
        // Occupants becomes 5 - 1 - 8 = -4; a negative count means the owner outnumbers the
        // challenger.
        Assert.Equal(5 - 1 - 8, point.occupants);
        power = point.power;
        FrameLoop.Run(0.5f);
        // At the same magnitude of 4, power climbs back at the rate it fell.
        Assert.Equal(power + point.occupantsForceCurve.Evaluate(4 / point.maxOccupants) * 0.5f, point.power, 3);

        // Once power is full again, the challenge ends and the enemy keeps the point.
        Demo.RunUntil(() => point.challenger == null, 5);
        Assert.Equal(1, point.power);
        Assert.Same(enemy, point.faction);
    }
}
