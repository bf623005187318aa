/*
 * Checks the meshes, models and materials the game generates in the demo scene, and how views
 * change over time. The helpers Active and Materials reduce renderers to element and material
 * names for the asserts. Tests start the demo, advance frames and compare mesh vertices, bounds
 * and world points within the tolerance that Demo.Near allows.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Meshes, models and colours the game generates in the demo scene.
/// </summary>
public class VisualsTests
{
    /// <summary>
    /// Names of the unit renderer's elements whose root object is active, listed as platforms, then
    /// weapons, then structures.
    /// </summary>
    static string[] Active(UnitRenderer renderer) => renderer.platforms.Concat(renderer.weapons).Concat(renderer.structures).Where(e => e.rootElement.activeSelf).Select(e => e.name).ToArray();

    static string[] Materials(params Renderer[] renderers) => renderers.Select(r => r.sharedMaterial.name).ToArray();

    [Fact]
    public void SceneGeneratesBorderMiniMapAndUnitIcon()
    {
        Demo.Start();

        // The border frames the 32 x 24 area in 40 x 32: its triangles face up and cover the frame once.
        var border = Object.FindObjectOfType<MapBorder>().GetComponent<MeshFilter>().sharedMesh;
        var vertices = border.vertices;
        var triangles = border.triangles;
        // 20 vertices and 72 indices, that is 24 triangles.
        Assert.Equal((20, 72), (vertices.Length, triangles.Length));
        Demo.Near(new Vector3(40, 0, 32), border.bounds.size);
        // Half the y of each triangle's edge cross product is its area projected on the ground,
        // positive when the triangle faces up; the sum must be 40 × 32 − 32 × 24 = 512, so no part
        // of the frame is covered twice or left bare.
        float area = 0;
        for (int n = 0; n < triangles.Length; n += 3)
        {
            var cross = Vector3.Cross(vertices[triangles[n + 1]] - vertices[triangles[n]], vertices[triangles[n + 2]] - vertices[triangles[n]]);
            Assert.True(cross.y > 0, "triangle " + n / 3 + " faces down");
            area += cross.y / 2;
        }
        Assert.Equal(40 * 32 - 32 * 24, area, 2);

        // The mini map joins the 48 tile quads where the tiles lie; its points map through its camera.
        var miniMap = Demo.map.miniMap;
        var tiles = miniMap.meshFilter.sharedMesh;
        // Each of the 48 tiles has its own 4 vertices, none shared.
        Assert.Equal(48 * 4, tiles.vertices.Length);
        Demo.Near(new Vector3(-2, 0, -2), tiles.bounds.min);
        Demo.Near(new Vector3(30, 0, 22), tiles.bounds.max);
        // GetWorldPoint maps the viewport corners (0, 0) and (1, 1) to points at height 19.
        Demo.Near(new Vector3(14, 19, 10), miniMap.GetWorldPoint(Vector2.zero));
        Demo.Near(new Vector3(30, 19, 26), miniMap.GetWorldPoint(Vector2.one));

        // The selection icon shows the chosen legs and cannon in the player's colours.
        var unitRenderer = UnitRenderer.Find();
        var camera = unitRenderer.renderCamera;
        Assert.Equal(new[] { "LegsPlatform", "Cannon" }, Active(unitRenderer));
        Assert.Same(((UISelectionButtonView)UIController.Find<HUD>().selectionButton.view).icon, camera.targetTexture);
        // The icon is rendered once, not every frame.
        Assert.Equal(1, camera.renderCount);
        Assert.Equal("LegsPlatform0", unitRenderer.platforms[1].schemesElements[0].renderer.sharedMaterial.name);

        // Rendering a structure switches the renderer to that model alone and to the given
        // texture.
        var texture = new RenderTexture(64, 64, 16);
        unitRenderer.RenderStructure("Factory", texture);
        Assert.Equal(new[] { "Factory" }, Active(unitRenderer));
        Assert.Same(texture, camera.targetTexture);
    }

    [Fact]
    public void ConstructionShowsStagesInFactionColourWithLaserRaysOnTheStructure()
    {
        Demo.Start();
        var platform = PlayerBase.Platform(PlayerBase.REFINERY);
        var animation = platform.constructionAnimation;
        var view = platform.structure.GetComponentInChildren<StructureView>();
        var laser = animation.laser;
        // Only the first stage shows while the structure is under construction.
        Assert.Equal(new[] { true, false }, view.stages.Select(s => s.activeSelf));
        Assert.Equal("Refinery0", view.schemesElements[0].renderer.sharedMaterial.name);

        // A head at its work point casts a quad from its laser point to a vertex of the construction
        // mesh; the sound grows with the rays and sparks fly where they end.
        var mesh = laser.meshFilter.sharedMesh;
        // Two quads, one for each head: 4 vertices and 2 triangles each.
        Assert.Equal((8, 12), (mesh.vertices.Length, mesh.triangles.Length));
        // A head casts a ray when all 4 vertices of its quad are non-zero; an idle head's quad is
        // zeroed.
        System.Func<int[]> cast = () => new[] { 0, 1 }.Where(n => mesh.vertices.Skip(n * 4).Take(4).All(v => v != Vector3.zero)).ToArray();
        Demo.RunUntil(() => cast().Length > 0, 3);
        // The quad is taken to world space so it can be compared with the heads and the
        // construction vertices.
        var quad = mesh.vertices.Select(v => laser.goTransform.TransformPoint(v)).ToArray();
        foreach (int n in cast())
        {
            Demo.Near(animation.heads[n].laserPoint, (quad[n * 4] + quad[n * 4 + 1]) / 2);
            Assert.Contains(view.constructionVertices, v => Vector3.Distance(animation.goTransform.TransformPoint(v), (quad[n * 4 + 2] + quad[n * 4 + 3]) / 2) < 1e-3f);
        }
        // Each cast ray adds 0.25 to the volume.
        Assert.Equal(0.25f * cast().Length, laser.audioSource.volume);

        Demo.RunUntil(() => view.stages[1].activeSelf, 4);
        Assert.False(view.stages[0].activeSelf);
        // Once construction is complete every quad is zeroed and the sound stops.
        Assert.All(mesh.vertices, v => Assert.Equal(Vector3.zero, v));
        Assert.True(laser.effect.system.particleCount > 0);
        Assert.Equal(0f, laser.audioSource.volume);
    }

    [Fact]
    public void CrystalsShrinkWithMineralsAndHiddenOnesAndBeaconsChangeOnlyWhenSeen()
    {
        Demo.Start();
        FrameLoop.Run(0.2f);
        // Crystal 2, which a harvester mines first, lies in the player's sight.
        var own = Demo.map.controlPoints[0].mineralPoint;
        // Each 250 minerals taken from crystal 2 moves it to its next mesh.
        own.GetMinerals(250, 2);
        Assert.Same(own.crystals[2].meshes[1], own.crystals[2].meshFilter.sharedMesh);
        own.GetMinerals(250, 2);
        Assert.Same(own.crystals[2].meshes[2], own.crystals[2].meshFilter.sharedMesh);
        var beacon = Demo.map.controlPoints[0].GetComponentInChildren<Beacon>();
        // Suffix 0 marks the player's colours.
        Assert.Equal(new[] { "BeaconModel0", "BeaconLight0", "BeaconMiniMap0" }, Materials(beacon.modelRenderer, beacon.lightRenderer, beacon.miniMapRenderer));

        // The enemy's crystal and beacon lie in fog: they keep their look until the dispeller comes.
        var enemyPoint = Demo.map.controlPoints[1];
        var crystal = enemyPoint.mineralPoint.crystals[0];
        beacon = enemyPoint.GetComponentInChildren<Beacon>();
        enemyPoint.mineralPoint.GetMinerals(250, 0);
        FrameLoop.Run(0.2f);
        Assert.Same(crystal.meshes[0], crystal.meshFilter.sharedMesh);
        // In fog the enemy beacon keeps its unchanged Model material.
        Assert.Equal("Model", beacon.modelRenderer.sharedMaterial.name);

        // Placing the dispeller between the crystal and the beacon brings both into sight.
        Object.FindObjectOfType<DemoFogDispeller>().position = (crystal.position + beacon.position) / 2;
        FrameLoop.Run(0.5f);
        Assert.Same(crystal.meshes[1], crystal.meshFilter.sharedMesh);
        // Once seen, the beacon takes the enemy's colours, suffix 1.
        Assert.Equal(new[] { "BeaconModel1", "BeaconLight1", "BeaconMiniMap1" }, Materials(beacon.modelRenderer, beacon.lightRenderer, beacon.miniMapRenderer));
    }

    [Fact]
    public void HarvesterViewCastsItsLaserWhileMiningAndRaisesToolsWithTheCrystal()
    {
        Demo.Start();
        Harvester harvester = null;
        // The harvester is assigned inside the predicate, so the loop ends holding the first one
        // found.
        Demo.RunUntil(() => (harvester = Demo.enemy.elements.OfType<Harvester>().FirstOrDefault()) != null, 2);
        var view = harvester.view;
        var laser = view.laser;
        Assert.False(laser.rayElement.show || view.crystal.show);

        Demo.RunUntil(() => laser.isAnimate, 3);
        // The ray shows first; the effect starts only once the ray has reached full scale.
        Assert.True(laser.rayElement.show && !laser.effect.isPlaying);
        Assert.InRange(laser.audioSource.pitch, 0.8f, 1.2f);
        FrameLoop.Run(0.6f);
        Demo.Near(Vector3.one, laser.rayElement.localScale);
        Assert.True(laser.effect.isPlaying);

        Demo.RunUntil(() => view.crystal.show, 4);
        Assert.False(laser.rayElement.show || laser.effect.isPlaying);
        FrameLoop.Run(0.6f);
        // While carrying a crystal the tools tilt −30 degrees about x, and they return to no
        // rotation once it is dropped.
        Assert.True(Quaternion.Angle(Quaternion.Euler(-30, 0, 0), view.toolsTransform.localRotation) < 0.1f);
        Demo.RunUntil(() => !view.crystal.show, 6);
        FrameLoop.Run(0.6f);
        Assert.True(Quaternion.Angle(Quaternion.identity, view.toolsTransform.localRotation) < 0.1f);
    }
}
