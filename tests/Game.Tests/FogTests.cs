/*
 * Checks fog of war visibility as player scouts approach and leave enemy elements in the started
 * demo scene. Units are built with CombatTests.Build and driven by MoveTo. Visibility is checked
 * both through the element's visible flag and its renderers' enabled state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Fog of war. The factions are not at war here, so nothing fights.
/// </summary>
public class FogTests
{
    [Fact]
    public void EnemyUnitStaysHiddenUntilAlliedUnitComesWithinDispelRange()
    {
        Demo.Start();
        // The two units start 8 apart along x, farther than the scout's dispel range.
        var enemy = CombatTests.Build(Demo.enemy, 4, 20);
        var scout = CombatTests.Build(Demo.player, 12, 20);
        var range = scout.fogController.dispellRange;
        Assert.False(enemy.visible);
        Assert.False(enemy.weapon.componentRenderers[0].enabled);

        scout.MoveTo(new Vector3(6, 0, 20));
        Demo.RunUntil(() => enemy.visible, 6);
        // The enemy appears in the last half unit before the scout's range, so visibility follows
        // the distance frame by frame.
        Assert.InRange(Vector3.Distance(scout.position, enemy.position), range - 0.5f, range);
        Assert.True(enemy.weapon.componentRenderers[0].enabled);

        scout.MoveTo(new Vector3(12, 0, 20));
        Demo.RunUntil(() => !enemy.visible, 6);
        Assert.InRange(Vector3.Distance(scout.position, enemy.position), range, range + 0.5f);
    }

    [Fact]
    public void SeenEnemyStructureStaysDrawnUnderFogUntilItsPlaceIsSeenAfterDestruction()
    {
        Demo.Start();
        var refinery = Demo.enemy.elements.OfType<Refinery>().Single();
        var view = refinery.GetComponentInChildren<StructureView>();
        // The scout starts level with the refinery at z = 5, too far away to see it.
        var scout = CombatTests.Build(Demo.player, refinery.position.x, 5);
        Assert.False(refinery.visible);
        Assert.All(view.renderers, r => Assert.False(r.enabled));

        scout.MoveTo(refinery.position + new Vector3(0, 0, -3));
        Demo.RunUntil(() => refinery.visible, 6);
        Assert.All(view.renderers, r => Assert.True(r.enabled));

        scout.MoveTo(new Vector3(refinery.position.x, 0, 5));
        Demo.RunUntil(() => !refinery.visible, 6);
        // After it leaves the scout's view, the refinery remains drawn under the fog as last seen.
        Assert.All(view.renderers, r => Assert.True(r.enabled));

        refinery.Explose();
        FrameLoop.Run(0.5f);
        Assert.True(view.gameObject.activeSelf);
        // After the explosion, the view is detached from the refinery and left at its place.
        Assert.Null(view.parent);
        Assert.Equal(refinery.position, view.position);

        scout.MoveTo(refinery.position + new Vector3(0, 0, -3));
        // The leftover view is hidden only once the scout comes back within dispel range of that
        // spot.
        Demo.RunUntil(() => !view.gameObject.activeSelf, 6);
        Assert.True(Vector3.Distance(scout.position, view.position) <= scout.fogController.dispellRange);
    }
}
