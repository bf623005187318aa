/*
 * Follows a refinery's harvester from its first spawn through mining and income delivery to
 * respawn, then checks that destroying the refinery destroys the harvester. HarvesterOf finds the
 * faction's harvester, if any, among live objects. The timings come from the refinery's own
 * construction time and spawn and respawn delays.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class HarvestingTests
{
    static Harvester HarvesterOf(Faction faction)
    {
        // Returns null when the faction has no harvester.
        return Object.FindObjectsOfType<Harvester>().FirstOrDefault(h => h.faction == faction);
    }

    [Fact]
    public void RefineryHarvesterMinesAndUploadsIncomeAndRespawnsWhenLost()
    {
        var player = PlayerBase.Begin();
        player.incomeTax = 0.2f;
        var refinery = (Refinery)PlayerBase.Platform(PlayerBase.REFINERY).structure;
        // One load big enough to shrink the crystal it is taken from.
        refinery.harveseterIncome = 300;
        var minerals = Demo.map.controlPoints[0].mineralPoint;

        Demo.RunUntil(() => refinery.ready, refinery.constructionTime + 0.1f);
        // The harvester spawns within 0.1 seconds either side of harvesterSpawnDelay after the
        // refinery is ready.
        FrameLoop.Run(refinery.harvesterSpawnDelay - 0.1f);
        Assert.Null(HarvesterOf(player));
        Demo.RunUntil(() => HarvesterOf(player) != null, 0.2f);
        var harvester = HarvesterOf(player);

        Demo.RunUntil(() => harvester.state == Harvester.State.Mining, 5);
        // The mined crystal is looked up by the mining point's id, and the harvester aims at its
        // position.
        var crystal = minerals.crystals[harvester.miningPoint.id];
        Assert.Equal(crystal.position, harvester.miningPoint.point);
        Assert.Same(crystal.meshes[0], crystal.meshFilter.sharedMesh);

        int resources = player.resources, statistics = player.statistics.minerals;
        Demo.RunUntil(() => player.resources != resources, 10);
        // An income tax of 0.2 takes 60 of the 300 loaded, so resources rise by 240, while the
        // statistics count the full 300.
        Assert.Equal(resources + 300 - 60, player.resources);
        Assert.Equal(statistics + 300, player.statistics.minerals);
        // Once the load is taken, the crystal's mesh switches to the second, smaller one.
        Assert.Same(crystal.meshes[1], crystal.meshFilter.sharedMesh);
        Assert.Equal(Harvester.State.Follow, harvester.state);

        harvester.Explose();
        // A lost harvester is replaced after harvesterRespawnDelay, not the first spawn delay.
        FrameLoop.Run(refinery.harvesterRespawnDelay - 0.1f);
        Assert.Null(HarvesterOf(player));
        Demo.RunUntil(() => HarvesterOf(player) != null, 0.2f);

        // A destroyed refinery blows its harvester up.
        harvester = HarvesterOf(player);
        refinery.Explose();
        Assert.Null(HarvesterOf(player));
        Assert.DoesNotContain(harvester, player.elements);
        Assert.Contains(Object.FindObjectsOfType<HarvesterExplosionEffect>(), e => e.gameObject.activeSelf);
    }
}
