/*
 * Checks what Boot and DemoScenario set up in the first frames. It covers debug mode and scene
 * loading, then faction ownership, fog, HUD labels, the unit snapshot camera, the game camera's
 * aim, and the starting elements. The second test changes scenario settings after Load but before
 * the Start frame. It then runs timed frames to see delayed attacks, the flyer's expiry, the
 * supply build and the time scale stop.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void BootSetsDebugModeAndLoadsItsScene()
    {
        // Clears debug mode first, so the later check shows that Boot set it.
        Game.debugMode = false;
        Debug.silent = true;
        FrameLoop.Reset();
        DemoScene.Register();
        var boot = DemoScene.StartBoot();
        // Nothing is loaded until the first frame runs Boot.
        Assert.Null(Map.Find());

        FrameLoop.Step();

        Assert.True(Game.debugMode);
        // Uses == rather than Assert.Null because a destroyed Unity object equals null only
        // through its overloaded operator.
        Assert.True(boot == null);
        // The scene's objects woke: the map gathered its tiles in Awake.
        Assert.Equal(48, Map.Find().tiles.Length);
    }

    [Fact]
    public void DemoScenarioSetsUpFactionsHudCameraAndElements()
    {
        // A snapshot delay of 3 and a flyer lifetime of 2 are set before the Start frame reads
        // them.
        var scenario = Demo.Load(snapshotDelay: 3);
        var flyer = scenario.playerSettings.elements.OfType<DemoUnit>().First(e => e.platform == 2);
        flyer.lifeTime = 2;
        FrameLoop.Step();

        var player = Demo.player;
        Assert.True(player.player && player.ally);
        Assert.Equal(scenario.resources, player.resources);
        Assert.All(scenario.playerSettings.controlPoint.platforms, p => Assert.Equal(player, p.faction));
        Assert.True(FogOfWar.Find().CheckVisibility(scenario.playerSettings.controlPoint.position));

        var hud = UIController.Find<HUD>();
        Assert.True(hud.show);
        Assert.Equal(scenario.resources.ToString(), hud.resourcesBar.resourcesLabel.text);
        // The supply label reads limit, a slash, then maxLimit.
        var supplyFigures = scenario.limit + "/" + scenario.maxLimit;
        Assert.Equal(supplyFigures, hud.resourcesBar.supplyLabel.text);
        Assert.Equal(player.orderController.orders.Count, hud.orderBar.orderLabels.Count(l => l.show));
        var view = (UISelectionButtonView)hud.selectionButton.view;
        Assert.Equal(scenario.selectionUnitsCount.ToString(), view.countLabel.text);
        var unitRenderer = UnitRenderer.Find();
        Assert.Equal(view.icon, unitRenderer.renderCamera.targetTexture);
        // The snapshot camera has rendered once, into the selection button's icon texture.
        Assert.Equal(1, unitRenderer.renderCamera.renderCount);
        Assert.True(unitRenderer.platforms[scenario.selectionUnitPlatform].rootElement.activeSelf);
        Assert.False(unitRenderer.platforms[0].rootElement.activeSelf);

        // The game camera looks at the screen location.
        var cameraTransform = Camera.main.transform;
        RaycastHit hit;
        // A ray along the main camera's view hits within 0.01 of screenLocation.
        Assert.True(Physics.Raycast(new Ray(cameraTransform.position, cameraTransform.forward), out hit, 1000));
        Assert.True(Vector3.Distance(scenario.screenLocation.position, hit.point) < 0.01f);

        var units = player.elements.OfType<Unit>().ToList();
        var gunner = scenario.playerSettings.elements.OfType<DemoUnit>().First(e => e.target != null);
        var walker = scenario.playerSettings.elements.OfType<DemoUnit>().First(e => e.healthRate < 1);
        Assert.Contains(units, u => u.position == gunner.transform.position);
        // The walker unit is matched by its starting health rate, since that is what sets it
        // apart.
        Assert.Contains(units, u => Mathf.Abs(u.heathRate - walker.healthRate) < 0.001f);
        var structures = player.elements.OfType<Structure>().ToList();
        Assert.Contains(structures, s => s.state == Structure.State.Construction);
        Assert.Contains(structures, s => s.state == Structure.State.Default);

        var enemy = Demo.enemy;
        Assert.False(enemy.ally);
        // The enemy has one element per entry in its settings.
        Assert.Equal(scenario.enemySettings.elements.Count, enemy.elements.Count);

        FrameLoop.Run(2.5f);
        // The gunner attacks its target after attackDelay, the flyer explodes after its lifeTime,
        // the delayed supply is built.
        var gunnerUnit = units.First(u => u.controller.target == gunner.target);
        // After 2.5 seconds the gunner attacks, the flyer's expiry counts as one loss, and the
        // delayed supply exists.
        Assert.Equal(UnitController.State.Attack, gunnerUnit.controller.state);
        Assert.Equal(1, player.statistics.lost);
        Assert.Contains(player.elements, e => e is Supply);
        Assert.Equal(1f, Time.timeScale);

        FrameLoop.Run(0.6f);
        // At 3.1 seconds, past the snapshot delay of 3 given to Load, the time scale is zero.
        Assert.Equal(0f, Time.timeScale);
        // Income moves the resources figure; the supply figures stay the scenario's after the
        // faction's supply changed.
        player.Income(25);
        FrameLoop.Run(0.6f);
        // Income of 25 reaches the resources label within 0.6 seconds even with time stopped.
        Assert.Equal((scenario.resources + 25).ToString(), hud.resourcesBar.resourcesLabel.text);
        Assert.Equal(supplyFigures, hud.resourcesBar.supplyLabel.text);
    }
}
