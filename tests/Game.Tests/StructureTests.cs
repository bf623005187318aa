/*
 * Exercises structure construction, repair, explosion and the supply limit on the player's first
 * control point in the demo scene. PlayerBase starts the demo and looks platforms up by index.
 * Each test drives the game through FrameLoop.Step, FrameLoop.Run and Demo.RunUntil, whose last
 * argument bounds how long it waits. Each test then asserts on structure and platform state, the
 * constructor's events, the player's statistics and the supply figures. Each test calls
 * PlayerBase.Begin first, so it starts from the demo's own setup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The player's base in the demo: ControlPoint A with 0 Refinery, 1 Factory (forced), 2 Supply
/// (after 1 s), 3 Turret (forced), 4 Armory.
/// </summary>
static class PlayerBase
{
    /// <summary>
    /// The same numbers are also passed to ConstructStructure as the kind of structure to build, so
    /// a supply can be built on the turret's platform.
    /// </summary>
    public const int REFINERY = 0, FACTORY = 1, SUPPLY = 2, TURRET = 3, ARMORY = 4;

    /// <summary>
    /// Starts the demo and runs the frame in which DemoScenario sets up the factions.
    /// </summary>
    public static Faction Begin()
    {
        Demo.Start();
        return Demo.player;
    }

    /// <summary>
    /// The platform is looked up on every call from the first control point, so callers see the
    /// current structure rather than a cached one.
    /// </summary>
    public static Platform Platform(int index) { return Demo.map.controlPoints[0].platforms[index]; }

    /// <summary>
    /// Blows up what stands on the platform, so it is free to build on.
    /// </summary>
    public static Platform Free(int index)
    {
        // The platform must hold a structure here, since Explose is called on it unchecked; after
        // the explosion the platform's structure is null, as the repair test asserts.
        Platform(index).structure.Explose();
        return Platform(index);
    }
}

public class StructureTests
{
    [Fact]
    public void ConstructStructureBuildsOverConstructionTimeThenReportsIt()
    {
        var player = PlayerBase.Begin();
        var platform = PlayerBase.Free(PlayerBase.TURRET);
        var animation = platform.constructionAnimation;
        Structure built = null;
        int reports = 0;
        // The handler compares against the captured variable, which is still null here and is set
        // by the next construction, so only reports for this turret are counted.
        player.constructor.onStructureConstructed += (c, s) => { if (s == built) reports++; };

        // The start time is taken before construction so the elapsed time can be compared with
        // constructionTime to one decimal place.
        float start = Time.time;
        built = player.constructor.ConstructStructure(platform, PlayerBase.TURRET, false);
        var view = built.GetComponentInChildren<StructureView>();
        var bar = built.GetComponentInChildren<StatusBar>();

        Assert.Same(built, platform.structure);
        Assert.Contains(built, player.elements);
        Assert.Equal(Structure.State.Construction, built.state);
        Assert.True(view.stages[0].activeSelf && !view.stages[1].activeSelf);
        Assert.Equal(0, bar.type);
        Assert.Equal(ConstructionAnimation.State.Openning, animation.state);

        // The platform opens, then the heads cast their lasers on the structure.
        Demo.RunUntil(() => animation.laser.meshFilter.sharedMesh.vertices.Any(v => v != Vector3.zero), 3);
        Assert.Equal(ConstructionAnimation.State.Constructing, animation.state);
        Assert.True(animation.laser.show);
        Assert.InRange(bar.status, 0.1f, 0.9f);
        Assert.Equal(built.construtionProgress, bar.status);

        // The count is read before each step, so after the loop it holds the value from the frame
        // before completion, and the +1 below proves the count rose exactly when the structure
        // became ready; 300 steps bound the loop.
        int statistics = 0;
        for (int n = 0; n < 300 && !built.ready; n++)
        {
            statistics = player.statistics.structures;
            FrameLoop.Step();
        }
        Assert.Equal(built.constructionTime, Time.time - start, 1);
        Assert.Equal(Structure.State.Default, built.state);
        Assert.True(view.stages[1].activeSelf && !view.stages[0].activeSelf);
        Assert.Equal(1, bar.type);
        Assert.Equal(1, bar.status);
        Assert.Equal(1, reports);
        Assert.Equal(statistics + 1, player.statistics.structures);
        Assert.Equal(Platform.Mode.Default, platform.mode);
        // The platform animation still needs platformAnimationTime to close after completion; the
        // unchanged report count shows completion is not reported twice.
        FrameLoop.Run(animation.platformAnimationTime + 0.1f);
        Assert.Equal(ConstructionAnimation.State.Default, animation.state);
        Assert.Equal(1, reports);
    }

    [Fact]
    public void DamagedStructureIsRepairedForWhatIsPaidAndExplodesFreeingItsPlatform()
    {
        var player = PlayerBase.Begin();
        var platform = PlayerBase.Platform(PlayerBase.FACTORY);
        var factory = platform.structure;

        var states = new List<Structure.State>();
        // Every state change is recorded, so the assert below also proves the hit raised exactly
        // one change.
        factory.onStateUpdated += (s, state) => states.Add(state);
        factory.Hit(new Damage(100));
        Assert.Equal(new[] { Structure.State.Repairable }, states);
        // The later asserts imply a health of 500 (400 left plus the 100 repaired), so 0.8 is the
        // 400 / 500 of health remaining.
        Assert.Equal(Mathf.RoundToInt(0.8f * factory.refundPriceRate * factory.price), factory.refundPrice);

        int paid = 0, last = player.resources;
        // Only drops in resources count as payments; rises, such as refinery income, are skipped
        // by Max while last still follows the new value.
        player.onResourcesUpdated += (f, value) => { paid += Mathf.Max(0, last - value); last = value; };
        factory.Repair();
        Assert.Equal(Structure.State.Repairing, factory.state);
        Assert.Equal(Platform.Mode.Construction, platform.mode);

        // After a second's pause it heals at repairSpeed, each payment buying health / price a unit.
        FrameLoop.Run(3);
        // One second of pause leaves 2 seconds of healing out of 3, and the 1.8 to 2.2 range
        // allows for frame timing.
        Assert.InRange(factory.hitPoints, 400 + 1.8f * factory.repairSpeed, 400 + 2.2f * factory.repairSpeed);
        Assert.Equal(400 + paid * factory.health / factory.price, factory.hitPoints, 2);

        Demo.RunUntil(() => factory.state == Structure.State.Default, 4);
        Assert.Equal(factory.health, factory.hitPoints);
        // The 100 missing hit points cost 100 × price / health resources in all.
        Assert.Equal(100 * factory.price / factory.health, paid, 1);
        Assert.Equal(Platform.Mode.Default, platform.mode);

        factory.Explose();
        Assert.Null(platform.structure);
        Assert.DoesNotContain(factory, player.elements);
        Assert.False(factory.gameObject.activeSelf);
        // Destroying the factory spawns the effect named StructureExplosionBig.
        Assert.Contains(Object.FindObjectsOfType<StructureExplosionEffect>(), e => e.name == "StructureExplosionBig");
    }

    [Fact]
    public void RepairStopsWhenMoneyRunsOutAndOnlyARepairableStructureIsRepaired()
    {
        var player = PlayerBase.Begin();
        var factoryPlatform = PlayerBase.Platform(PlayerBase.FACTORY);
        var factory = factoryPlatform.structure;
        var refinery = PlayerBase.Platform(PlayerBase.REFINERY).structure;

        // An undamaged structure is not repaired.
        factory.Repair();
        Assert.Equal(Structure.State.Default, factory.state);
        Assert.Equal(Platform.Mode.Default, factoryPlatform.mode);

        // Damage under construction leaves it building; it is repairable once built.
        refinery.Hit(new Damage(40));
        Assert.Equal(Structure.State.Construction, refinery.state);

        // The factory drops to 300 hit points; 10 resources then buy 10 × health / price of them
        // before repair stops for lack of money.
        factory.Hit(new Damage(200));
        player.SetResources(10);
        factory.Repair();
        Demo.RunUntil(() => factory.state != Structure.State.Repairing, 4);
        Assert.Equal(Structure.State.Repairable, factory.state);
        Assert.Equal(Platform.Mode.Default, factoryPlatform.mode);
        Assert.Equal(0, player.resources);
        Assert.Equal(300 + 10f * factory.health / factory.price, factory.hitPoints, 2);

        // The earlier 40 damage turns the refinery repairable as soon as its construction ends.
        Demo.RunUntil(() => refinery.ready, refinery.constructionTime + 0.1f);
        Assert.Equal(Structure.State.Repairable, refinery.state);
    }

    [Fact]
    public void ForcedConstructionIsReportedAtOnce()
    {
        var player = PlayerBase.Begin();
        // The armory's platform, freed while it builds: the pooled clone serves again.
        var platform = PlayerBase.Free(PlayerBase.ARMORY);
        Structure reported = null;
        int reports = 0;
        player.constructor.onStructureConstructed += (c, s) => { reported = s; reports++; };
        int statistics = player.statistics.structures;

        // With the last argument true the armory is complete at once, so the report, statistics
        // and finished view are checked without any frame passing.
        var armory = player.constructor.ConstructStructure(platform, PlayerBase.ARMORY, true);

        Assert.Same(armory, reported);
        Assert.Equal(statistics + 1, player.statistics.structures);
        Assert.Equal(Structure.State.Default, armory.state);
        Assert.True(armory.GetComponentInChildren<StructureView>().stages[1].activeSelf);
        Assert.Equal(1, armory.GetComponentInChildren<StatusBar>().type);
        Assert.Equal(Platform.Mode.Default, platform.mode);
        // Forced construction skips the opening of the platform.
        Assert.NotEqual(ConstructionAnimation.State.Openning, platform.constructionAnimation.state);
        Assert.Contains(armory, player.upgradesController.armories);

        // Reported once: nothing more comes while the demo's supply is still being built.
        FrameLoop.Run(1);
        Assert.Equal(1, reports);
    }

    [Fact]
    public void CompletedSupplyRaisesTheSupplyLimitAndDestroyingItTakesItBack()
    {
        var player = PlayerBase.Begin();
        var platform = PlayerBase.Platform(PlayerBase.SUPPLY);
        // Before any supply is built the limit is just the base supply.
        Assert.Equal(player.baseSupply, player.supplyLimit);

        // The demo builds its supply after a second; it counts once it is complete.
        Demo.RunUntil(() => platform.structure != null, 1.5f);
        var supply = (Supply)platform.structure;
        Assert.Equal(player.baseSupply, player.supplyLimit);
        Demo.RunUntil(() => supply.ready, supply.constructionTime + 0.1f);
        Assert.Equal(player.baseSupply + supply.capacity, player.supplyLimit);

        // Destroying a completed supply removes its capacity again.
        supply.Explose();
        Assert.Equal(player.baseSupply, player.supplyLimit);
    }

    [Fact]
    public void SupplyLimitIsCappedAtMaxSupplyAndAnUnfinishedSupplyTakesNothingBack()
    {
        var player = PlayerBase.Begin();
        var constructor = player.constructor;
        // Three forced supplies are built on the freed turret, armory and factory platforms.
        var supplies = new[] { PlayerBase.TURRET, PlayerBase.ARMORY, PlayerBase.FACTORY }
            .Select(n => constructor.ConstructStructure(PlayerBase.Free(n), PlayerBase.SUPPLY, true)).ToArray();

        // 5 + 3 × 10 is capped at 25.
        Assert.Equal(player.maxSupply, player.supplyLimit);
        supplies[0].Explose();
        // Two supplies remain, and 5 + 2 × 10 is still 25.
        Assert.Equal(25, player.supplyLimit);
        supplies[1].Explose();
        // One supply remains: 5 + 10 = 15.
        Assert.Equal(15, player.supplyLimit);

        // The armory platform is free again after its supply exploded; this supply is left
        // unfinished, so it never added capacity and its loss takes nothing back.
        var unfinished = constructor.ConstructStructure(PlayerBase.Platform(PlayerBase.ARMORY), PlayerBase.SUPPLY, false);
        FrameLoop.Run(1);
        unfinished.Explose();
        Assert.Equal(15, player.supplyLimit);
    }
}
