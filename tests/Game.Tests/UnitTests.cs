/*
 * Tests unit construction, the factory order queue, orders disabled by a missing armory, and
 * armory upgrades, all within the demo. Each test starts through PlayerBase.Begin and then either
 * changes the demo's data or cancels the demo's orders. Frames are advanced with FrameLoop and
 * Demo.RunUntil, and the tests read supply, reserved supply and the upgrade state at each step.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class UnitTests
{
    /// <summary>
    /// Platform and weapon component indices, as used by constructor.platforms and GetUnitParams.
    /// </summary>
    const int GROUND = 0, LEGS = 1, MGUN = 0, CANNON = 1, ROCKETS = 2;

    [Fact]
    public void ConstructUnitSumsPlatformAndWeaponAndCountsTheUnit()
    {
        var player = PlayerBase.Begin();
        var constructor = player.constructor;
        // The demo's weapons have no speed of their own; give the cannon some.
        constructor.platforms[LEGS].weapons[CANNON].speed = 0.3f;
        // Upgrade levels are set before construction; the unit takes weapon level 1, and armour
        // level 2 gives 0.2, which is 0.1 per level as the upgrade test also shows at level 1.
        player.upgradesController.weaponsUpgrade.level = 1;
        player.upgradesController.armorsUpgrade.level = 2;
        // The parameters are computed before construction, so the asserts below compare them with
        // the unit actually built.
        var unitParams = constructor.GetUnitParams(LEGS, CANNON);
        Unit reported = null;
        constructor.onUnitConstructed += (c, u) => reported = u;
        int supply = player.supply, units = player.statistics.units;

        var unit = constructor.ConstructUnit(new Vector3(8, 0, 6), Quaternion.identity, LEGS, CANNON);

        Assert.Same(unit, reported);
        Assert.Equal(140 + 20, unit.health);
        Assert.Equal(unitParams.health, unit.health);
        Assert.Equal(unitParams.supply, unit.supply);
        Assert.Equal(1.5f, unitParams.speed, 4);
        Assert.Equal(unitParams.speed, unit.movement.navMeshAgent.speed, 4);
        Assert.Equal(supply + unit.supply, player.supply);
        Assert.Contains(unit, player.elements);
        Assert.Equal(units + 1, player.statistics.units);
        Assert.Equal(1, unit.weapon.upgradeLevel);
        Assert.Equal(0.2f, unit.armor, 4);
        // A player's unit uses colour scheme 0, while the enemy's unit below uses scheme 1.
        Assert.Same(unit.platform.colorSchemes[0], unit.platform.schemesRenderers[0].sharedMaterial);
        Assert.NotNull(unit.GetComponentInChildren<StatusBar>());

        // An enemy unit wears the enemy's colours and has no status bar.
        var enemyUnit = Demo.enemy.constructor.ConstructUnit(new Vector3(20, 0, 16), Quaternion.identity, GROUND, MGUN);
        Assert.Same(enemyUnit.weapon.colorSchemes[1], enemyUnit.weapon.schemesRenderers[0].sharedMaterial);
        Assert.Null(enemyUnit.GetComponentInChildren<StatusBar>());
    }

    [Fact]
    public void QueuedOrderIsBuiltByAReadyFactoryAtItsSpawnPoint()
    {
        var player = PlayerBase.Begin();
        var orders = player.orderController;
        var factory = (Factory)PlayerBase.Platform(PlayerBase.FACTORY).structure;
        Unit built = null;
        var builtAt = Vector3.zero;
        player.constructor.onUnitConstructed += (c, u) => { built = u; builtAt = u.position; };

        // The demo's orders are cancelled: their supply is freed and the factory builds nothing.
        Demo.RunUntil(() => factory.unitOrder != null, 0.5f);
        // Cancelling index 0 removes the head each time until the queue is empty.
        while (orders.orders.Count > 0)
            orders.CancelOrder(0);
        Assert.Equal(0, orders.reservedSupply);
        Assert.Null(factory.unitOrder);

        // The total supply includes the supply reserved by queued orders, as the assert after
        // AddNewOrder shows.
        int totalSupply = player.totalSupply;
        var unitParams = player.constructor.GetUnitParams(GROUND, CANNON);
        orders.AddNewOrder(unitParams);
        var order = orders.orders.Single();
        Assert.Equal(unitParams.supply, orders.reservedSupply);
        Assert.Equal(totalSupply + unitParams.supply, player.totalSupply);

        Demo.RunUntil(() => order.factory == factory, 0.5f);
        // The wait allows the order's construction time plus 0.2 s of slack.
        Demo.RunUntil(() => built != null, unitParams.constructTime + 0.2f);
        Assert.Equal(GROUND, built.platform.componentIndex);
        Assert.Equal(CANNON, built.weapon.componentIndex);
        // The unit appears at the factory's spawn point, which lies more than 1 unit from the
        // factory itself.
        Assert.True(Vector3.Distance(factory.spawnPoint.position, builtAt) < 0.01f);
        Assert.True(Vector3.Distance(factory.position, builtAt) > 1);
        Assert.Empty(orders.orders);
        Assert.Equal(0, orders.reservedSupply);
        // Once the unit is built, its supply replaces the reserved supply, leaving the total
        // unchanged.
        Assert.Equal(totalSupply + built.supply, player.totalSupply);
        Assert.Null(factory.unitOrder);
    }

    [Fact]
    public void OrderIsDisabledWhenItsRequiredStructureIsLostAndEnabledWhenOneIsBuilt()
    {
        var player = PlayerBase.Begin();
        var orders = player.orderController;
        var factory = (Factory)PlayerBase.Platform(PlayerBase.FACTORY).structure;
        // The queue is copied first because CancelOrder removes entries from it.
        foreach (var demoOrder in orders.orders.ToArray())
            orders.CancelOrder(demoOrder);
        var platform = PlayerBase.Free(PlayerBase.ARMORY);
        var armory = player.constructor.ConstructStructure(platform, PlayerBase.ARMORY, true);

        // Rockets need an armory.
        orders.AddNewOrder(Target.Type.Ground, GROUND, ROCKETS, 75, 1, 5);
        var order = orders.orders.Single();
        Demo.RunUntil(() => order.factory == factory, 0.5f);
        UnitOrder disabled = null;
        // The handler is added after the order is assigned, so it only sees the disabling.
        orders.onOrderDisabled += (c, o) => disabled = o;

        // Losing another structure leaves it enabled.
        PlayerBase.Free(PlayerBase.TURRET);
        Assert.False(order.disabled);

        armory.Explose();
        Assert.True(order.disabled);
        Assert.Same(order, disabled);
        // A disabled order is taken from its factory, and the factory does not take it back during
        // the next half second.
        Assert.Null(order.factory);
        Assert.Null(factory.unitOrder);
        FrameLoop.Run(0.5f);
        Assert.Null(order.factory);

        // An armory still under construction meets no requirement; a built one does.
        var next = player.constructor.ConstructStructure(platform, PlayerBase.ARMORY, false);
        FrameLoop.Run(0.5f);
        Assert.True(order.disabled);
        Demo.RunUntil(() => next.ready, next.constructionTime + 0.1f);
        Assert.False(order.disabled);
        Demo.RunUntil(() => order.factory == factory, 0.5f);
    }

    [Fact]
    public void ArmoryUpgradesRaiseWeaponDamageAndArmourAndALostArmoryLeavesTheList()
    {
        var player = PlayerBase.Begin();
        var upgrades = player.upgradesController;
        var weapons = upgrades.weaponsUpgrade;
        var armors = upgrades.armorsUpgrade;
        // The first player unit that carries a machine gun.
        var gunner = player.elements.OfType<Unit>().First(u => u.weapon.componentIndex == MGUN);

        // The demo's armory is still being built: it takes no upgrade.
        upgrades.StartUpgrade(weapons);
        upgrades.StartUpgrade(armors);
        FrameLoop.Run(0.3f);
        Assert.Null(weapons.armory);

        var first = player.constructor.ConstructStructure(PlayerBase.Free(PlayerBase.ARMORY), PlayerBase.ARMORY, true);
        var second = player.constructor.ConstructStructure(PlayerBase.Free(PlayerBase.TURRET), PlayerBase.ARMORY, true);
        // Armories are listed in the order they were built.
        Assert.Equal(new[] { first, second }, upgrades.armories);
        Demo.RunUntil(() => weapons.armory != null && armors.armory != null, 0.5f);
        // The two upgrades are taken by different armories at the same time.
        Assert.NotSame(weapons.armory, armors.armory);

        // Just before the upgrade time has passed the level is still 0.
        FrameLoop.Run(weapons.time - 0.3f);
        Assert.Equal(0, weapons.level);
        Demo.RunUntil(() => weapons.level == 1 && armors.level == 1, 0.5f);
        // Armour upgrade level 1 gives the unit 0.1 armour.
        Assert.Equal(0.1f, gunner.armor, 4);

        // The gunner's 5 damage lands as 5.5.
        var target = Demo.map.controlPoints[1].platforms[1].structure;
        gunner.weapon.Attack(target);
        FrameLoop.Run(1);
        // The injury matches the weapon damage raised by 10 percent, to three decimals.
        Assert.Equal(gunner.weapon.damage * 1.1f, target.injury, 3);

        // A lost armory leaves the list; the upgrade it held waits for the other one.
        upgrades.StartUpgrade(weapons);
        Demo.RunUntil(() => weapons.armory != null, 0.5f);
        var holder = weapons.armory;
        // Whichever armory took the upgrade is destroyed, and the other one should take it over.
        var other = holder == first ? second : first;
        holder.Explose();
        Assert.Equal(new[] { other }, upgrades.armories);
        Assert.Null(weapons.armory);
        Demo.RunUntil(() => weapons.armory == other, 0.5f);
    }
}
