/*
 * Stages fights on the running demo and checks their outcomes through units, controllers, weapons
 * and factions. Most tests call StartAtWar, place units with Build at chosen points, then advance
 * time with FrameLoop.Step, FrameLoop.Run, or Demo.RunUntil, which is called with a condition and
 * a bound. The expected values follow from the weapon ranges and damages noted above Build and
 * from the distances between the staged units.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Unit commands and combat, and turrets. The fights are staged in the empty north of the map,
/// away from the demo's own units and turrets.
/// </summary>
public class CombatTests
{
    // Platforms 0 Ground, 2 Air; ground weapons 0 MGun (range 3), 1 Cannon (range 4, 25 damage), 2 Rockets.
    internal static Unit Build(Faction faction, float x, float z, int platform = 0, int weapon = 0)
    {
        // Places the unit on the ground plane (y 0) with no rotation; platform and weapon are the
        // indices listed above.
        return faction.constructor.ConstructUnit(new Vector3(x, 0, z), Quaternion.identity, platform, weapon);
    }

    static void StartAtWar()
    {
        Demo.Start();
        // Each faction is added as the other's enemy, with one call per side.
        Demo.player.AddEnemy(Demo.enemy);
        Demo.enemy.AddEnemy(Demo.player);
    }

    [Fact]
    public void AttackOrderClosesFiresAndHitLandsLaterLessArmourThenKillLeavesFaction()
    {
        StartAtWar();
        var player = Demo.player;
        var enemy = Demo.enemy;
        var attacker = Build(player, 4, 20, 0, 1);
        var victim = Build(enemy, 10, 20);
        // Armour 0.2 turns the cannon's 25 damage into 20 per hit, which takes the injury from 90
        // to 110 below; the 90 comes from the 0.25 health rate.
        victim.armor = 0.2f;
        victim.SetHealthRate(0.25f);
        var supply = enemy.supply;

        attacker.Attack(victim);
        // The attacker starts 6 away, beyond the cannon's range of 4, so it must close in before
        // weapon.ready turns false on the first shot.
        Demo.RunUntil(() => !attacker.weapon.ready, 5);

        // Fired from within range; the shell is still flying.
        Assert.Equal(UnitController.State.Attack, attacker.controller.state);
        Assert.True(Vector3.Distance(attacker.position, victim.position) <= attacker.weapon.range);
        Assert.Equal(90, victim.injury, 3);
        // The injury is unchanged two frames after the shot, which shows that the hit lands later.
        FrameLoop.Step();
        FrameLoop.Step();
        Assert.Equal(90, victim.injury, 3);

        Demo.RunUntil(() => victim.injury > 90, 0.5f);
        Assert.Equal(110, victim.injury, 3);

        Demo.RunUntil(() => !victim.alive, 3);
        Assert.DoesNotContain(victim, enemy.elements);
        Assert.DoesNotContain(victim, player.targets);
        Assert.Equal(supply - victim.supply, enemy.supply);
        Assert.Equal(1, enemy.statistics.lost);
        FrameLoop.Step();
        Assert.Equal(UnitController.State.Hold, attacker.controller.state);
    }

    [Fact]
    public void CompletedTurretDestroysEnemyOfItsWeaponTypeAndReleasesDeadOrLeavingTargets()
    {
        StartAtWar();
        var turret = Demo.player.elements.OfType<Turret>().Single();
        var weapon = turret.GetComponentInChildren<TurretWeapon>();
        // AntiGround makes the tank and runner fit targets, while the flyer, on platform 2, should
        // be left alone.
        weapon.type = TurretWeapon.Type.AntiGround;

        // The flyer ranks higher, but it is not of the weapon's type.
        var flyer = Build(Demo.enemy, 16, 6, 2);
        flyer.attackPriority = 5;
        var tank = Build(Demo.enemy, 16, 7);
        tank.SetHealthRate(0.25f);
        var runner = Build(Demo.enemy, 16, 5);
        foreach (var unit in new[] { flyer, tank })
            unit.MoveTo(turret.position + new Vector3(3.5f, 0, 0));

        Demo.RunUntil(() => !tank.alive, 8);
        Assert.True(flyer.alive);
        Assert.Equal(0, flyer.injury);
        FrameLoop.Run(0.2f);
        Assert.False(weapon.aimed);

        // The runner is hit at least once and then sent 10 away. Once it is more than range plus
        // 0.5 off, the weapon must drop it and deal no further damage.
        runner.MoveTo(turret.position + new Vector3(3.5f, 0, -1));
        Demo.RunUntil(() => runner.injury > 0, 6);
        runner.MoveTo(turret.position + new Vector3(10, 0, -1));
        Demo.RunUntil(() => Vector3.Distance(runner.position, turret.position) > weapon.range + 0.5f, 5);
        FrameLoop.Run(0.5f);
        var injury = runner.injury;
        Assert.False(weapon.aimed);
        FrameLoop.Run(2);
        Assert.Equal(injury, runner.injury);
    }

    [Fact]
    public void HoldingUnitPicksHighestPriorityEnemyInRange()
    {
        StartAtWar();
        // The holder has the MGun, range 3. Low, high and low2 each stand 2 away, while far stands
        // 4.5 away, so far's priority of 9 does not count.
        var holder = Build(Demo.player, 4, 20);
        var low = Build(Demo.enemy, 6, 20);
        var high = Build(Demo.enemy, 4, 22);
        high.attackPriority = 3;
        var low2 = Build(Demo.enemy, 2, 20);
        var far = Build(Demo.enemy, 4, 15.5f);
        far.attackPriority = 9;

        Demo.RunUntil(() => holder.controller.target != null, 1);
        Assert.Same(high, holder.controller.target);
        Demo.RunUntil(() => high.injury > 0, 2);
        Assert.Equal(UnitController.State.Hold, holder.controller.state);
        Assert.Equal(0, low.injury + low2.injury);
        Assert.Equal(0, far.injury);
    }

    [Fact]
    public void HiddenAttackerDealsWholeDamageAtOnce()
    {
        StartAtWar();
        var victim = Build(Demo.player, 4, 20);
        // The rockets stand 4.5 from the victim. Their 40 damage less 25% armour gives the 30
        // expected after the first shot.
        victim.armor = 0.25f;
        // Rockets out of the victim's sight: visible, they would split 40 over delayed rockets.
        var rockets = Build(Demo.enemy, 8.5f, 20, 0, 2);
        Assert.False(rockets.visible);

        Demo.RunUntil(() => !rockets.weapon.ready, 2);
        Assert.Equal(30, victim.injury, 3);
    }

    [Fact]
    public void HoldingUnitHitDefendsItselfOnlyWithDefenceEnabled()
    {
        StartAtWar();
        // Both cannons stand 3.8 from their targets. That is within the cannon's range of 4 but
        // beyond the MGun's range of 3, so neither holder can answer from where it stands.
        var defender = Build(Demo.player, 4, 20);
        var cannon = Build(Demo.enemy, 4, 23.8f, 0, 1);
        var passive = Build(Demo.player, 14, 20);
        passive.controller.enableDefence = false;
        var otherCannon = Build(Demo.enemy, 14, 23.8f, 0, 1);

        Demo.RunUntil(() => defender.injury > 0 && passive.injury > 0, 3);
        FrameLoop.Step();
        Assert.Equal(UnitController.State.Defence, defender.controller.state);
        Assert.Same(cannon, defender.controller.target);
        Demo.RunUntil(() => cannon.injury > 0, 3);

        Assert.Equal(UnitController.State.Hold, passive.controller.state);
        Assert.Null(passive.controller.target);
        Assert.Equal(new Vector3(14, 0, 20), passive.position);
        Assert.Equal(0, otherCannon.injury);
    }

    [Fact]
    public void DemoTargetIgnoresTheGunnersHits()
    {
        var scenario = Demo.Start();
        // The demo's own target comes from the DemoUnit in the player settings that names one. The
        // gunner is found by its demo spawn point (9, 0, 9).
        var target = scenario.playerSettings.elements.OfType<DemoUnit>().First(e => e.target != null).target;
        var gunner = Demo.player.elements.OfType<Unit>().First(u => u.position == new Vector3(9, 0, 9));

        Demo.RunUntil(() => !gunner.weapon.ready, 4);
        FrameLoop.Run(1.5f);
        Assert.Same(target, gunner.controller.target);
        Assert.Equal(0, target.injury);
        Assert.True(target.alive);
    }

    [Fact]
    public void FactionFindTargetReturnsNearestWithinRangeOrNull()
    {
        StartAtWar();
        var player = Demo.player;
        var scout = Demo.enemy.elements.OfType<Unit>().First(u => u.position == new Vector3(17, 0, 13));
        var turret = Demo.enemy.elements.OfType<Turret>().Single();

        // The scout is 0.5 from the first point and 2 from (15, 0, 13), so it is found with radius
        // 2.5 but not with 1.5. The second point is expected to lie nearer the enemy turret than
        // the scout.
        Assert.Same(scout, player.FindTarget(new Vector3(17, 0, 13.5f), 10));
        Assert.Same(turret, player.FindTarget(new Vector3(19.5f, 0, 15), 10));
        Assert.Same(scout, player.FindTarget(new Vector3(15, 0, 13), 2.5f));
        Assert.Null(player.FindTarget(new Vector3(15, 0, 13), 1.5f));
    }
}
