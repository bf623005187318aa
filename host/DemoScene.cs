/*
 * Builds the whole "Demo" scene in code, on the Unity GameObject and Component API, instead of
 * loading it from a scene file. Register hands Build to SceneManager under NAME. Build creates the
 * camera, the managers, the UI and the map with its tiles, control points, key points, minimap,
 * border and water. It then builds the scenario and finally the unit icon renderer, which reads
 * the player faction that BuildScenario creates, so that call must come last. One FactionPrefabs
 * instance holds the inactive prefab objects, and both factions are built from it. Small helpers
 * (Make, Prefab, Add, Mat, Model, Curve, Quad, Box) create every object, renderer, material and
 * mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The scene "Demo", built in code: the objects a scene file would hold, wired as the inspector
/// would. Art is a blank placeholder (empty materials, clips and textures, quad meshes where code
/// reads vertices). Prefabs are inactive root objects outside the scene's active objects.
/// </summary>
public static class DemoScene
{
    /// <summary>
    /// Passed to SceneManager.Register and copied into Boot.sceneName, so the registered name and
    /// the name Boot loads stay the same.
    /// </summary>
    public const string NAME = "Demo";

    /// <summary>
    /// Game seconds after which DemoScenario stops game time (its snapshotDelya).
    /// </summary>
    public static float snapshotDelay = 20;

    /// <summary>
    /// Must run before anything loads NAME, because the scene's contents exist only as the Build
    /// delegate passed here.
    /// </summary>
    public static void Register()
    {
        SceneManager.Register(NAME, Build);
    }

    /// <summary>
    /// The Boot object of the start scene; its Start loads "Demo" on the first frame.
    /// </summary>
    public static Boot StartBoot()
    {
        // Boot sits at the world origin with no parent; Make sets localPosition, which for a root
        // object is its world position.
        var boot = Add<Boot>(Make("Boot", null, Vector3.zero));
        boot.sceneName = NAME;
        boot.debugMode = true;
        return boot;
    }

    public static void Build()
    {
        BuildCamera();
        Add<FogOfWar>(Make("FogOfWar", null, Vector3.zero));
        Add<HitController>(Make("HitController", null, Vector3.zero));
        Add<MovementManager>(Make("MovementManager", null, Vector3.zero));
        BuildSound();
        BuildEffects();
        BuildUI();

        // Map is a root object, and every map part below (light, tiles, control points, key
        // points, minimap, border, water) is parented under its transform.
        var map = Add<Map>(Make("Map", null, Vector3.zero));
        // The light sits 10 units above the map and is pitched 50° down and turned 30° about the
        // vertical axis.
        map.lightingTransform = Make("Light", map.transform, Vector3.up * 10).transform;
        map.lightingTransform.rotation = Quaternion.Euler(50, 30, 0);

        var tiles = Make("Tiles", map.transform, Vector3.zero).transform;
        // An 8 × 6 grid gives 48 tiles, spaced MapTile.SIZE apart along x and z from the map
        // origin. Each is named after its position, so the tile at x = 1, z = 2 is called "Tile "
        // + SIZE + "x" + 2·SIZE.
        for (int x = 0; x < 8; x++)
            for (int z = 0; z < 6; z++)
                MakeTile(tiles, new Vector3(x * MapTile.SIZE, 0, z * MapTile.SIZE));

        // The two bases face each other. A at (6,0,6) points toward B at (22,0,14), and B points
        // back toward A. Each base's minerals lie on its outer side: x 2.5 for A and x 25.5 for B.
        var pointA = MakeControlPoint("ControlPoint A", map.transform, new Vector3(6, 0, 6), new Vector3(22, 0, 14), new Vector3(2.5f, 0, 10));
        var pointB = MakeControlPoint("ControlPoint B", map.transform, new Vector3(22, 0, 14), new Vector3(6, 0, 6), new Vector3(25.5f, 0, 10));
        // The same two ControlPoint components serve as both the map's control points and its
        // start points; the start configuration reuses those instances.
        map.controlPoints = new[] { pointA, pointB };
        map.startConfiguration = new Map.StartConfiguration { startPoints = new[] { pointA, pointB } };

        // The base key points reuse the control point's position and keep a reference to it. The
        // South and Air key points have no control point.
        var keyA = MakeKeyPoint("KeyPoint A", map.transform, pointA.position, Target.Type.Ground, pointA);
        var keyB = MakeKeyPoint("KeyPoint B", map.transform, pointB.position, Target.Type.Ground, pointB);
        var keySouth = MakeKeyPoint("KeyPoint South", map.transform, new Vector3(14, 0, 2), Target.Type.Ground, null);
        var keyAir = MakeKeyPoint("KeyPoint Air", map.transform, new Vector3(14, 0, 10), Target.Type.Air, null);
        // The resulting graph has two routes from A to B: a ground route through South at (14,0,2)
        // and an air route through Air at (14,0,10). No link joins A directly to B.
        Link(keyA, keySouth);
        Link(keySouth, keyB);
        Link(keyA, keyAir);
        Link(keyAir, keyB);
        // keyPaths stays empty here; nothing in this file fills it.
        map.keyPoints = new[] { keyA, keyB, keySouth, keyAir };

        // Placed at the map centre (14,10), one unit below the ground plane.
        var miniMap = Add<MiniMap>(Make("MiniMap", map.transform, new Vector3(14, -1, 10)));
        miniMap.meshFilter = Add<MeshFilter>(miniMap.gameObject);
        Add<MeshRenderer>(miniMap.gameObject).material = Mat("MiniMap");
        // The camera sits 20 units above the minimap, and Euler(90,0,0) points it straight down.
        // Orthographic size 16 covers 32 units vertically, the same as border.size.y.
        miniMap.miniMapCamera = Add<Camera>(Make("MiniMapCamera", miniMap.transform, Vector3.up * 20));
        miniMap.miniMapCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
        miniMap.miniMapCamera.orthographic = true;
        miniMap.miniMapCamera.orthographicSize = 16;
        map.miniMap = miniMap;

        // Three sizes are given in map units, all centred on (14,10): size 40 × 32, area 32 × 24
        // and border 2 × 2. The difference between size and area is 8 on each axis.
        var border = Add<MapBorder>(Make("MapBorder", map.transform, new Vector3(14, 0, 10)));
        border.size = new Vector2(40, 32);
        border.area = new Vector2(32, 24);
        border.border = new Vector2(2, 2);
        // No MeshRenderer is added to this object here, so GetComponent reads one that the object
        // already carries once MapBorder is added; the material is set on that renderer.
        border.GetComponent<MeshRenderer>().material = Mat("MapBorder");

        // The water plane lies half a unit below the ground, centred like the minimap and border.
        Add<Water>(Make("Water", map.transform, new Vector3(14, -0.5f, 10))).material = Mat("Water");

        // BuildScenario must finish first, because BuildUnitRenderer reads
        // scenario.playerSettings.faction.constructor.
        BuildUnitRenderer(BuildScenario(pointA, pointB));
    }

    #region Scene

    static void BuildCamera()
    {
        // The camera sits at (10,14,-2) and is pitched 55° down, looking across the south-west
        // base at A (6,0,6).
        var cameraObject = Make("Main Camera", null, new Vector3(10, 14, -2));
        // The "MainCamera" tag is what Camera.main looks up, so this camera is the one found
        // through that property.
        cameraObject.tag = "MainCamera";
        cameraObject.transform.rotation = Quaternion.Euler(55, 0, 0);

        var camera = Add<Camera>(cameraObject);
        camera.orthographic = true;
        // With orthographic size 8 the view is 16 units tall, half as much as the minimap camera
        // shows.
        camera.orthographicSize = 8;

        // The player controller and its dynamic camera share the camera's object, and the
        // controller gets the DynamicCamera reference straight from Add.
        Add<PlayerContoller>(cameraObject).dynamicCamera = Add<DynamicCamera>(cameraObject);
    }

    static void BuildSound()
    {
        var soundManager = Add<SoundManager>(Make("SoundManager", null, Vector3.zero));
        soundManager.audioSource = Add<AudioSource>(soundManager.gameObject);
        // One clip, named "Notification0", because Clips appends the index to the name.
        soundManager.clips = Clips("Notification", 1);
    }

    static void BuildEffects()
    {
        var effects = Add<EffectsLibrary>(Make("EffectsLibrary", null, Vector3.zero));
        // Enum.GetNames lists the names ordered by their underlying values, so systems[n] holds a
        // child object named types[n]. The array length follows the enum, so adding an effect type
        // adds a system automatically.
        var types = System.Enum.GetNames(typeof(EffectsLibrary.EffectType));
        effects.systems = new ParticleSystem[types.Length];

        for (int n = 0; n < types.Length; n++)
            effects.systems[n] = Add<ParticleSystem>(Make(types[n], effects.transform, Vector3.zero));
    }

    static void BuildUI()
    {
        // The UI root sits 50 units behind the world origin on z, and its camera a further 10 back
        // (world z -60), looking along +z.
        var ui = Add<UIController>(Make("UI", null, new Vector3(0, 0, -50)));
        ui.uiCamera = Add<Camera>(Make("UICamera", ui.transform, Vector3.back * 10));
        ui.uiCamera.orthographic = true;
        // Orthographic size 5 gives a view 10 units tall. The HUD offsets below (±4.5 vertically,
        // up to ±7.5 horizontally) sit inside that view.
        ui.uiCamera.orthographicSize = 5;

        var hud = Add<HUD>(Make("HUD", ui.transform, Vector3.zero));

        hud.resourcesBar = Add<UIResourcesBar>(Make("ResourcesBar", hud.transform, new Vector3(-6, 4.5f, 0)));
        hud.resourcesBar.resourcesLabel = Label("Resources", hud.resourcesBar.transform, Vector3.zero);
        // Both labels belong to the resources bar: "Supply" is placed 2 units right of
        // "Resources".
        hud.resourcesBar.supplyLabel = Label("Supply", hud.resourcesBar.transform, Vector3.right * 2);

        hud.orderBar = Add<UIOrderBar>(Make("OrderBar", hud.transform, new Vector3(-4, -4.5f, 0)));
        // Five order labels spaced 1.5 units apart give local x values 0, 1.5, 3, 4.5 and 6,
        // starting from the bar at (-4,-4.5).
        hud.orderBar.orderLabels = new UIText[5];
        for (int n = 0; n < hud.orderBar.orderLabels.Length; n++)
            hud.orderBar.orderLabels[n] = Label("Order " + n, hud.orderBar.transform, Vector3.right * 1.5f * n);

        hud.selectionButton = Add<UITabButton>(Make("SelectionButton", hud.transform, new Vector3(7.5f, -3.5f, 0)));
        hud.selectionButton.size = new Vector2(2, 2);
        // elementDepth differs between the selection button (10) and the tutorial messenger (5).
        hud.selectionButton.elementDepth = 10;
        var selectionView = Add<UISelectionButtonView>(Make("View", hud.selectionButton.transform, Vector3.zero));
        selectionView.countLabel = Label("Count", selectionView.transform, new Vector3(0.6f, -0.6f, 0));
        // A 128 × 128 render texture with a 16-bit depth buffer is created for the selection icon.
        // Nothing in this file draws into it.
        selectionView.icon = new RenderTexture(128, 128, 16) { name = "SelectionIcon" };
        hud.selectionButton.view = selectionView;

        hud.buildingScreen = Add<UIContainer>(Make("BuildingScreen", hud.transform, Vector3.zero));
        // Both screens start hidden; only the HUD children above are shown at start.
        hud.buildingScreen.show = false;
        hud.constructorScreen = Add<UIContainer>(Make("ConstructorScreen", hud.transform, Vector3.zero));
        hud.constructorScreen.show = false;

        var elements = Add<InteractiveElementController>(Make("InteractiveElementController", ui.transform, Vector3.zero));
        elements.size = new Vector2(20, 12);
        // The element list starts empty and the controller owns it.
        elements.elements = new List<InteractiveElement>();
        // Two separate ElementTouch instances are created, rather than two references to one.
        elements.touches = new[] { new InteractiveElementController.ElementTouch(), new InteractiveElementController.ElementTouch() };

        var messenger = Add<UITutorialMessenger>(Make("TutorialMessenger", ui.transform, new Vector3(0, 3, 0)));
        messenger.elementDepth = 5;
        var message = Add<UITaskMessage>(Make("TaskMessage", messenger.transform, Vector3.zero));
        message.labelView = Label("Label", message.transform, Vector3.zero);
        // The UITextRenderer goes on the label's own object, so the message's label and its text
        // renderer share a GameObject.
        message.textRenderer = Add<UITextRenderer>(message.labelView.gameObject);
        message.textRenderer.characterWidth = 0.2f;
        message.backgroundView = View("Background", message.transform);
        message.backgroundEditor = Add<MeshEditor>(message.backgroundView.gameObject);
        // The background mesh size is 4 × 0.8. The border, icon size and icon offset values below
        // use the same units.
        message.backgroundEditor.meshSize = new Vector2(4, 0.8f);
        message.iconView = View("Icon", message.transform);
        message.borderOffset = 0.2f;
        message.iconSize = 0.5f;
        message.iconOffset = 0.2f;
        // A linear fade from 0 to 1; animationTime is set to 0.3.
        message.fadeAnimationCurve = Curve(0, 1);
        message.animationTime = 0.3f;
        messenger.message = message;

        var fps = Add<FPSCounter>(Make("FPSCounter", ui.transform, new Vector3(7.5f, 4.5f, 0)));
        // The FPS label sits in the top-right corner at (7.5,4.5), the mirror of the resources bar
        // at (-6,4.5).
        fps.textLabel = Label("Label", fps.transform, Vector3.zero);
    }

    static void MakeTile(Transform parent, Vector3 position)
    {
        // The tile's transform sits at the grid position under "Tiles", and its children are
        // placed relative to it.
        var tile = Add<MapTile>(Make("Tile " + position.x + "x" + position.z, parent, position));
        // Each tile has one placeholder "Ground" renderer as its only tile object. tilePrefabs and
        // shadowsMeshs are left as empty arrays rather than null.
        tile.tiles = new[] { Model("Ground", tile.transform, Vector3.zero).gameObject };
        tile.tilePrefabs = new GameObject[0];
        // The minimap mesh is a square of side MapTile.SIZE centred on the tile origin, so
        // neighbouring tiles meet edge to edge.
        tile.miniMapMesh = Quad(MapTile.SIZE);
        tile.miniMapTransfrom = Make("MiniMap", tile.transform, Vector3.zero).transform;
        tile.shadowsMeshs = new Mesh[0];
    }

    /// <summary>
    /// A control point with five platforms facing toward, its beacon, circle bar and mineral point.
    /// </summary>
    static ControlPoint MakeControlPoint(string name, Transform parent, Vector3 position, Vector3 toward, Vector3 minerals)
    {
        // The control point is created under the map at the given world position. Its platforms,
        // rally point, bar and beacon are its children, so their offsets are relative to it.
        var point = Add<ControlPoint>(Make(name, parent, position));
        // Schemes("Zone") yields the materials Zone0 and Zone1, one per colour scheme id.
        point.colorSchemes = Schemes("Zone");
        // The curve rises linearly from 0.1 at t = 0 to 1 at t = 1.
        point.occupantsForceCurve = Curve(0.1f, 1);
        point.controlRange = 5;
        point.vistionRange = 6;
        point.factions = new List<Faction>();

        // For A, toward − position = (16,0,8), which normalises to about (0.894,0,0.447). For B
        // the same vector is reversed.
        var direction = (toward - position).normalized;
        // The rally point sits 4 units from the point toward the enemy. For A that is a local
        // position of about (3.58,0,1.79).
        point.rallyPoint = Make("RallyPoint", point.transform, direction * 4).transform;

        point.progressBar = Add<UICircleBar>(Make("ProgressBar", point.transform, Vector3.up * 0.05f));
        point.progressBar.barRenderer = Renderer(point.progressBar.gameObject, "ProgressBar");

        // The offsets are mirrored between the two bases, so platform 0 is the one nearest the minerals.
        var side = Mathf.Sign(minerals.x - position.x);
        // Mathf.Sign returns -1 or 1, and 1 when the difference is zero. For A, 2.5 − 6 = -3.5
        // gives side -1, and the offsets are multiplied by 1, so platform 0 sits at local
        // (0,0,2.5). For B, 25.5 − 22 gives side 1, the offsets are negated, and platform 0 sits
        // at (0,0,-2.5).
        var offsets = new[] { new Vector3(0, 0, 2.5f), new Vector3(-2.5f, 0, 0), new Vector3(0, 0, -2.5f), new Vector3(2.5f, 0, 0), new Vector3(-2.5f, 0, -2.5f) };
        point.platforms = new Platform[offsets.Length];
        // All five platforms get the same facing direction and a name of the form "<point>
        // Platform <n>". DemoConstructionAt later picks platforms by this index n.
        for (int n = 0; n < offsets.Length; n++)
            point.platforms[n] = MakePlatform(name + " Platform " + n, point.transform, offsets[n] * -side, direction);

        // The beacon is placed at the point's origin and keeps a back reference to the point. Each
        // of its three renderers gets its own two-scheme material pair.
        var beacon = Add<Beacon>(Make(name + " Beacon", point.transform, Vector3.zero));
        beacon.controlPoint = point;
        beacon.modelRenderer = Model("Model", beacon.transform, Vector3.zero);
        beacon.modelColorSchemes = Schemes("BeaconModel");
        beacon.lightRenderer = Model("Light", beacon.transform, Vector3.up * 2);
        beacon.lightColorSchemes = Schemes("BeaconLight");
        beacon.miniMapRenderer = Model("MiniMap", beacon.transform, Vector3.zero);
        beacon.miniMapColorSchemes = Schemes("BeaconMiniMap");

        // The mineral point is parented to the map, not to the control point, and is placed at the
        // given world position. The control point keeps the only link to it.
        point.mineralPoint = Add<MineralPoint>(Make(name + " Minerals", parent, minerals));
        point.mineralPoint.crystals = new CrystalView[3];
        for (int n = 0; n < 3; n++)
        {
            // For n = 0, 1 and 2 the x offsets are -1, 0 and 1. Only the middle crystal gets a z
            // offset, 0.6 × -side, which places it 0.6 further out for A (side -1) and 0.6 further
            // in for B.
            var crystalPosition = minerals + new Vector3(n - 1, 0, (n == 1 ? 0.6f : 0) * -side);
            // Children use local positions, so the mineral position is subtracted back out. For
            // A's middle crystal: (2.5,0,10.6) − (2.5,0,10) = (0,0,0.6).
            var crystal = Add<CrystalView>(Make("Crystal " + n, point.mineralPoint.transform, crystalPosition - minerals));
            // The rotation comes from the vector from the crystal to the control point, so each
            // crystal faces its base.
            crystal.goTransform.rotation = Quaternion.LookRotation(position - crystalPosition);
            crystal.meshFilter = Add<MeshFilter>(crystal.gameObject);
            Add<MeshRenderer>(crystal.gameObject).material = Mat("Crystal");
            // Three boxes of decreasing size: 0.6 wide by 1 tall, 0.5 by 0.6, and 0.4 by 0.2. The
            // MeshFilter gets no mesh here; only the meshes list is filled.
            crystal.meshes = new[] { Box(0.6f, 1), Box(0.5f, 0.6f), Box(0.4f, 0.2f) };
            crystal.miningOffset = Vector3.forward * 0.8f;
            point.mineralPoint.crystals[n] = crystal;
        }

        return point;
    }

    static Platform MakePlatform(string name, Transform parent, Vector3 position, Vector3 direction)
    {
        var platform = Add<Platform>(Make(name, parent, position));
        // A platform's bound is 1.2, the same as a structure's bound set in MakeStructure.
        platform.bound = 1.2f;
        platform.direction = direction;
        platform.lightRenderer = Model("Light", platform.transform, Vector3.up * 0.05f);
        platform.lightTransform = platform.lightRenderer.transform;
        // The light renderer's transform is stored separately in lightTransform and also drives
        // the PlatformLight0/1 colour schemes.
        platform.colorSchemes = Schemes("PlatformLight");
        platform.selection = Add<UICursor>(Make("Selection", platform.transform, Vector3.up * 0.05f));

        var animation = Add<ConstructionAnimation>(Make("Construction", platform.transform, Vector3.zero));
        // Head heights are drawn from 0.8–1.6, and head update delays from 0.5–1, as Interval
        // ranges.
        animation.headHeightRange = new Interval(0.8f, 1.6f);
        animation.headUpdateDelay = new Interval(0.5f, 1);
        animation.constructionPlatform = Make("Base", animation.transform, Vector3.zero).transform;
        animation.platformConstructionPosition = Vector3.up * 0.2f;
        animation.heads = new ConstructionAnimation.ConstructionHead[2];
        // Two heads at local x -0.9 and 0.9 (n·1.8 − 0.9), both 1.2 high.
        for (int n = 0; n < 2; n++)
        {
            animation.heads[n] = new ConstructionAnimation.ConstructionHead
            {
                transform = Make("Head " + n, animation.transform, new Vector3(n * 1.8f - 0.9f, 1.2f, 0)).transform,
                laserOffset = Vector3.down * 0.1f,
                speed = 0.3f
            };
        }
        // The animation's three clips (open, move head, close) share one AudioSource. The laser
        // gets its own AudioSource below.
        animation.audioSource = Add<AudioSource>(animation.gameObject);
        animation.openPlatformClip = Clip("OpenPlatform");
        animation.moveHeadClip = Clip("MoveHead");
        animation.closePlatformClip = Clip("ClosePlatform");

        // The laser object carries the mesh, the renderer, a LocalParticleSystem that wraps a
        // ParticleSystem on the same object, and an AudioSource.
        var laser = Add<ConstructionLaser>(Make("Laser", animation.transform, Vector3.zero));
        laser.meshFilter = Add<MeshFilter>(laser.gameObject);
        laser.meshRendere = Add<MeshRenderer>(laser.gameObject);
        laser.meshRendere.material = Mat("Laser");
        laser.effect = Add<LocalParticleSystem>(laser.gameObject);
        laser.effect.system = Add<ParticleSystem>(laser.gameObject);
        // The bounds are centred one unit up with size 3 on each axis, so they span y -0.5 to 2.5
        // around the platform.
        laser.bounds = new Bounds(Vector3.up, Vector3.one * 3);
        laser.audioSource = Add<AudioSource>(laser.gameObject);
        animation.laser = laser;

        platform.constructionAnimation = animation;
        return platform;
    }

    static KeyPoint MakeKeyPoint(string name, Transform parent, Vector3 position, Target.Type type, ControlPoint controlPoint)
    {
        var keyPoint = Add<KeyPoint>(Make(name, parent, position));
        keyPoint.type = type;
        keyPoint.controlPoint = controlPoint;
        // connections and keyPaths start empty and are never null, so Link can add to connections
        // at once.
        keyPoint.connections = new List<KeyPoint>();
        keyPoint.keyPaths = new List<List<KeyPoint.KeyPath>>();
        return keyPoint;
    }

    /// <summary>
    /// Connections are two-way, as the editor keeps them.
    /// </summary>
    static void Link(KeyPoint a, KeyPoint b)
    {
        // List.Add does not check for duplicates, so linking the same pair twice would list each
        // point twice.
        a.connections.Add(b);
        b.connections.Add(a);
    }

    /// <summary>
    /// The scenario with its elements: the player's base, units and orders in the south-west, the
    /// enemy's to the north-east; a fog dispeller shows part of the enemy base.
    /// </summary>
    static DemoScenario BuildScenario(ControlPoint pointA, ControlPoint pointB)
    {
        // Only one FactionPrefabs instance is created, so both factions' constructors point at the
        // same unit, platforms, harvester and structure objects.
        var prefabs = new FactionPrefabs();
        var playerFaction = MakeFaction("PlayerFaction", 0, Color.blue, 0, prefabs);
        // Faction resources start at 0 for the player and 500 for the enemy. Colour scheme ids 0
        // and 1 select the first and second material of each Schemes pair.
        var enemyFaction = MakeFaction("EnemyFaction", 1, Color.red, 500, prefabs);

        var scenario = Add<DemoScenario>(Make("DemoScenario", null, Vector3.zero));
        scenario.selectionUnitsCount = 2;
        scenario.selectionUnitPlatform = 1;
        scenario.selectionUnitWeapon = 1;
        scenario.resources = 300;
        scenario.limit = 5;
        scenario.maxLimit = 10;
        scenario.screen = DemoScenario.DemoScreen.HUD;
        // The value of snapshotDelay is copied when Build runs, so it must be set before the scene
        // is built; changing it afterwards has no effect on this scenario.
        scenario.snapshotDelya = snapshotDelay;
        scenario.enableEnemy = true;
        // The screen location is a child of the scenario at (10,0,8), near the main camera's view
        // centre.
        scenario.screenLocation = Make("ScreenLocation", scenario.transform, new Vector3(10, 0, 8)).transform;

        var root = scenario.transform;

        // The target stands between the bases at (13,0,10). The gunner is given it as its target
        // below.
        var target = Add<DemoTarget>(Make("DemoTarget", root, new Vector3(13, 0, 10)));
        target.type = Target.Type.Ground;
        target.health = 1000;
        Model("Model", target.transform, Vector3.zero);

        // The dispeller at (18,0,12) with range 3 reaches the enemy scout at (17,0,13), about 1.41
        // away. It also reaches B's platform 3 at world (19.5,0,14), which is 2.5 away, where the
        // enemy turret stands. The guard at (24,0,17) is about 7.8 away.
        var dispeller = Add<DemoFogDispeller>(Make("DemoFogDispeller", root, new Vector3(18, 0, 12)));
        dispeller.range = 3;
        dispeller.dynamic = true;

        // The last two arguments are the platform index and weapon index passed to DemoUnitAt;
        // they index the constructor's platforms (ground, legs, air) and that platform's weapons.
        var gunner = DemoUnitAt("Player Gunner", root, new Vector3(9, 0, 9), 0, 0);
        gunner.target = target;
        gunner.attackDelay = 1;
        gunner.selected = true;
        var walker = DemoUnitAt("Player Walker", root, new Vector3(8, 0, 2.5f), 1, 1);
        walker.healthRate = 0.6f;
        var flyer = DemoUnitAt("Player Flyer", root, new Vector3(3, 0, 4), 2, 1);
        flyer.lifeTime = 15;

        // Both orders are at the scenario origin. The short order keeps the default platform,
        // weapon and price, while the long order uses platform 1, weapon 1, price 125 and time 30.
        var order = Add<DemoOrder>(Make("Player Order", root, Vector3.zero));
        order.type = Target.Type.Ground;
        order.time = 5;
        var longOrder = Add<DemoOrder>(Make("Player Long Order", root, Vector3.zero));
        longOrder.type = Target.Type.Ground;
        longOrder.platform = 1;
        longOrder.weapon = 1;
        longOrder.price = 125;
        longOrder.time = 30;

        var playerPoint = Add<DemoControlPoint>(Make("Player ControlPoint", root, Vector3.zero));
        playerPoint.controlPoint = pointA;

        // The supply is created before the list because its delay is set first, but it is placed
        // third in the list, keeping the structures in platform order.
        var supply = DemoConstructionAt("Player Supply", root, pointA.platforms[2], FactionPrefabs.SUPPLY, false);
        supply.delay = 1;

        // Element order within each list is the order of creation. Structures come first, placed
        // by platform index, and each carries a structureIndex that is independent of its platform
        // index.
        scenario.playerSettings = new DemoScenario.Setting
        {
            faction = playerFaction,
            controlPoint = pointA,
            elements = new List<DemoElement>
            {
                DemoConstructionAt("Player Refinery", root, pointA.platforms[0], FactionPrefabs.REFINERY, false),
                DemoConstructionAt("Player Factory", root, pointA.platforms[1], FactionPrefabs.FACTORY, true),
                supply,
                DemoConstructionAt("Player Turret", root, pointA.platforms[3], FactionPrefabs.TURRET, true),
                DemoConstructionAt("Player Armory", root, pointA.platforms[4], FactionPrefabs.ARMORY, false),
                gunner,
                walker,
                flyer,
                order,
                longOrder,
                playerPoint
            }
        };

        // The enemy turret and scout stand within the dispeller's range; the rest stays in fog.
        scenario.enemySettings = new DemoScenario.Setting
        {
            faction = enemyFaction,
            controlPoint = pointB,
            elements = new List<DemoElement>
            {
                DemoConstructionAt("Enemy Refinery", root, pointB.platforms[0], FactionPrefabs.REFINERY, true),
                DemoConstructionAt("Enemy Supply", root, pointB.platforms[1], FactionPrefabs.SUPPLY, true),
                DemoConstructionAt("Enemy Factory", root, pointB.platforms[2], FactionPrefabs.FACTORY, false),
                DemoConstructionAt("Enemy Turret", root, pointB.platforms[3], FactionPrefabs.TURRET, true),
                DemoUnitAt("Enemy Scout", root, new Vector3(17, 0, 13), 0, 0),
                DemoUnitAt("Enemy Guard", root, new Vector3(24, 0, 17), 1, 1)
            }
        };

        // The scenario is returned to Build, which passes it straight to BuildUnitRenderer.
        return scenario;
    }

    static DemoUnit DemoUnitAt(string name, Transform parent, Vector3 position, int platform, int weapon)
    {
        // platform and weapon are stored as plain indices; nothing here checks them against the
        // prefab arrays.
        var unit = Add<DemoUnit>(Make(name, parent, position));
        unit.platform = platform;
        unit.weapon = weapon;
        return unit;
    }

    static DemoConstruction DemoConstructionAt(string name, Transform parent, Platform platform, int structureIndex, bool forced)
    {
        // The construction is placed at the platform's position under the scenario root, and it
        // also keeps a reference to the platform itself.
        var construction = Add<DemoConstruction>(Make(name, parent, platform.position));
        construction.platform = platform;
        construction.structureIndex = structureIndex;
        // The enemy uses FACTORY on platform 2 and SUPPLY on platform 1, so structureIndex and
        // platform index need not match.
        construction.forced = forced;
        return construction;
    }

    /// <summary>
    /// The icon renderer: one model a platform, weapon and structure of the player's prefabs.
    /// </summary>
    static void BuildUnitRenderer(DemoScenario scenario)
    {
        // Only the player's constructor is read. Because both factions share the same prefabs,
        // that is also the enemy's.
        var constructor = scenario.playerSettings.faction.constructor;
        // The renderer root sits 50 units below the origin; its camera is 2 up and 3 back from it.
        var unitRenderer = Add<UnitRenderer>(Make("UnitRenderer", null, Vector3.down * 50));
        unitRenderer.renderCamera = Add<Camera>(Make("RenderCamera", unitRenderer.transform, new Vector3(0, 2, -3)));

        var platforms = new List<string>();
        var weapons = new List<string>();
        // There is one weaponsMap entry per platform, in constructor.platforms order.
        unitRenderer.weaponsMap = new UnitRenderer.WeaponsMap[constructor.platforms.Length];

        for (int n = 0; n < constructor.platforms.Length; n++)
        {
            var platform = constructor.platforms[n];
            platforms.Add(platform.name);
            unitRenderer.weaponsMap[n] = new UnitRenderer.WeaponsMap { weaponIndexes = new int[platform.weapons.Length] };

            // Weapons are deduplicated by object name. Ground gives MGun 0, Cannon 1, Rockets 2.
            // Legs shares the same array, so it maps to 0, 1, 2 again. Air adds AirMGun 3 and
            // AirRockets 4. The result is five weapon models for three platforms.
            for (int w = 0; w < platform.weapons.Length; w++)
            {
                if (!weapons.Contains(platform.weapons[w].name))
                    weapons.Add(platform.weapons[w].name);
                // IndexOf finds the first entry with that name, so two weapons with the same name
                // would share one model.
                unitRenderer.weaponsMap[n].weaponIndexes[w] = weapons.IndexOf(platform.weapons[w].name);
            }
        }

        var structures = new List<string>();
        for (int n = 0; n < constructor.structures.Length; n++)
            structures.Add(constructor.structures[n].name);

        // Every model is created directly under the renderer root, at its origin.
        unitRenderer.platforms = RenderElements(unitRenderer.transform, platforms);
        unitRenderer.weapons = RenderElements(unitRenderer.transform, weapons);
        unitRenderer.structures = RenderElements(unitRenderer.transform, structures);
    }

    static UnitRenderer.RenderersElement[] RenderElements(Transform parent, List<string> names)
    {
        // The result has exactly one element per name, in list order.
        var elements = new UnitRenderer.RenderersElement[names.Count];

        for (int n = 0; n < names.Count; n++)
        {
            // Model names its object, material and schemes after the element name, so "MGun"
            // yields the materials MGun, MGun0 and MGun1.
            var model = Model(names[n], parent, Vector3.zero);
            elements[n] = new UnitRenderer.RenderersElement
            {
                name = names[n],
                rootElement = model.gameObject,
                schemesElements = new[] { new UnitRenderer.SchemesElement { renderer = model, colorSchemes = Schemes(names[n]) } }
            };
        }

        return elements;
    }

    #endregion

    #region Prefabs

    /// <summary>
    /// The prefabs both factions build from: one unit, its platforms with their weapons, the
    /// harvester and the structures (in UnitConstructor.structures order).
    /// </summary>
    class FactionPrefabs
    {
        /// <summary>
        /// These are positions in the structures array built at the end of the constructor, and
        /// they are passed to DemoConstructionAt as structureIndex.
        /// </summary>
        public const int REFINERY = 0;
        public const int FACTORY = 1;
        public const int SUPPLY = 2;
        public const int TURRET = 3;
        public const int ARMORY = 4;

        public Unit unit;
        public UnitPlatform[] platforms;
        public Harvester harvester;
        public Structure[] structures;

        /// <summary>
        /// Every object created here goes through Prefab, so each one is an inactive root object.
        /// Their children are made with Make and take their active state from that root.
        /// </summary>
        public FactionPrefabs()
        {
            // One status bar prefab, 1.5 units up, is shared by the unit and by all five
            // structures.
            var statusBar = Add<StatusBar>(Prefab("StatusBar", Vector3.up * 1.5f));
            statusBar.bar = Model("Bar", statusBar.transform, Vector3.zero).transform;
            statusBar.barRenderer = statusBar.bar.GetComponent<MeshRenderer>();
            // Material 0 is the construction bar and material 1 is the health bar.
            statusBar.typeMaterials = new[] { Mat("ConstructionBar"), Mat("HealthBar") };
            statusBar.selection = Make("Selection", statusBar.transform, Vector3.zero);

            unit = MakeUnit(statusBar);
            harvester = MakeHarvester();

            // The rocket prefab is passed to both rocket weapons. Its explosion sound is a
            // separate prefab with a one-second lifetime.
            var rocket = Add<RocketAnimation>(Prefab("Rocket", Vector3.zero));
            rocket.audioSource = Add<AudioSource>(rocket.gameObject);
            rocket.soundExplosionEffect = Add<Effect>(Prefab("RocketExplosionSound", Vector3.zero));
            rocket.soundExplosionEffect.lifeTime = 1;
            Add<AudioSource>(rocket.soundExplosionEffect.gameObject);
            Model("Model", rocket.transform, Vector3.zero);

            // One component explosion prefab is shared by every platform and weapon built below.
            var componentExplosion = Add<UnitComponentExplosionEffect>(Prefab("ComponentExplosion", Vector3.zero));
            componentExplosion.lifeTime = 1;

            // componentIndex comes from each builder (MGun 0, Cannon 1, Rockets 2), not from the
            // array position. AirRockets therefore sits at air-array position 1 with
            // componentIndex 2.
            var groundWeapons = new[] { MGun("MGun", componentExplosion), Cannon("Cannon", componentExplosion), Rockets("Rockets", rocket, componentExplosion) };
            var airWeapons = new[] { MGun("AirMGun", componentExplosion), Rockets("AirRockets", rocket, componentExplosion) };

            var ground = Add<UnitPlatform>(Prefab("GroundPlatform", Vector3.zero));
            // The arguments set index 0, title "Tracks", price 50, construction time 4, supply 1,
            // speed 1.5 and health 100.
            SetComponent(ground, 0, "Tracks", 50, 4, 1, 1.5f, 100, componentExplosion);
            var tracks = Add<PlatformDefaultAnimation>(ground.gameObject);
            tracks.shadowTransform = Make("Shadow", ground.transform, Vector3.zero).transform;
            tracks.tracksEffect = true;
            // The two track points sit behind the centre, at ±0.3 on x and -0.3 on z.
            tracks.points = new[] { new Vector3(-0.3f, 0, -0.3f), new Vector3(0.3f, 0, -0.3f) };
            ground.platformAnimation = tracks;

            var legs = Add<UnitPlatform>(Prefab("LegsPlatform", Vector3.zero));
            // The arguments set index 1, title "Legs", price 75, time 6, supply 1, speed 1.2 and
            // health 140.
            SetComponent(legs, 1, "Legs", 75, 6, 1, 1.2f, 140, componentExplosion);
            legs.jumping = true;
            var steps = Add<LegsPlatfromAnimation>(legs.gameObject);
            steps.leftLegTransform = Make("LeftLeg", legs.transform, Vector3.left * 0.3f).transform;
            steps.rightLegTransform = Make("RightLeg", legs.transform, Vector3.right * 0.3f).transform;
            // The rise-and-fall curve has keys at t = 0, 0.5 and 1 with values 0, 1 and 0.
            steps.animationCurve = Curve(0, 1, 0);
            steps.animationSpeed = 2;
            steps.legAnimationAngle = new Vector3(20, 0, 0);
            steps.shadowAnimationAngle = new Vector3(0, 0, 5);
            steps.shadowTransform = Make("Shadow", legs.transform, Vector3.zero).transform;
            // The shadow curve dips to 0.7 halfway through and returns to 1.
            steps.shadowJumpAnimationCurve = Curve(1, 0.7f, 1);
            steps.tracksEffect = true;
            steps.trackPoints = new[] { new Vector3(-0.3f, 0, 0), new Vector3(0.3f, 0, 0) };
            legs.platformAnimation = steps;

            var air = Add<UnitAirPlatform>(Prefab("AirPlatform", Vector3.zero));
            // The arguments set index 2, title "Copter", price 100, time 8, supply 2, speed 2.5
            // and health 80.
            SetComponent(air, 2, "Copter", 100, 8, 2, 2.5f, 80, componentExplosion);
            var flight = Add<AirPlatformAnimation>(air.gameObject);
            // The model floats 1.2 above the object while its shadow stays at ground level; the
            // two engines are children of the model.
            flight.modelTransform = Make("Model", air.transform, Vector3.up * 1.2f).transform;
            flight.shadowTransform = Make("Shadow", air.transform, Vector3.zero).transform;
            flight.engineTransfroms = new[] { Make("EngineL", flight.modelTransform, Vector3.left * 0.5f).transform, Make("EngineR", flight.modelTransform, Vector3.right * 0.5f).transform };
            air.platformAnimation = flight;

            // Ground and legs receive the same array instance, so changing an element of one
            // changes the other.
            ground.weapons = groundWeapons;
            legs.weapons = groundWeapons;
            air.weapons = airWeapons;
            // Only the air platform's type is set here; the ground and legs platforms keep
            // whatever type their component starts with.
            air.type = Target.Type.Air;
            platforms = new UnitPlatform[] { ground, legs, air };

            var smallExplosion = StructureExplosion("StructureExplosionSmall");
            var bigExplosion = StructureExplosion("StructureExplosionBig");
            // The two explosion prefabs are shared by every structure view.
            var explosions = new[] { smallExplosion, bigExplosion };

            // The arguments set health 400, construction time 4 and price 150.
            var refinery = MakeStructure<Refinery>("Refinery", 400, 4, 150, statusBar, MakeView("Refinery", explosions));
            refinery.harvesterSpawnDelay = 1;
            refinery.harvesterRespawnDelay = 10;
            refinery.harvesterMiningTime = 3;
            refinery.harveseterIncome = 25;

            // The factory builds ground units; its spawn point is 2 units in front of it.
            var factory = MakeStructure<Factory>("Factory", 500, 6, 200, statusBar, MakeView("Factory", explosions));
            factory.constructionType = Target.Type.Ground;
            factory.spawnPoint = Make("SpawnPoint", factory.transform, Vector3.forward * 2).transform;

            var supply = MakeStructure<Supply>("Supply", 250, 5, 100, statusBar, MakeView("Supply", explosions));
            supply.capacity = 10;

            // The turret's weapon sits on its view prefab rather than on the Turret structure. It
            // reuses the two-barrel cannon animation on its own "Head", 1 unit up.
            var turretView = MakeView("Turret", explosions);
            var turretWeapon = Add<TurretWeapon>(turretView.gameObject);
            turretWeapon.type = TurretWeapon.Type.Universal;
            turretWeapon.range = 5;
            turretWeapon.cooldown = 1.5f;
            turretWeapon.damage = 20;
            turretWeapon.rotateSpeed = 120;
            turretWeapon.attackAngle = 10;
            turretWeapon.rootElement = Make("Head", turretView.transform, Vector3.up).transform;
            turretWeapon.fireAnimation = CannonAnimation(turretView.gameObject, turretWeapon.rootElement);
            var turret = MakeStructure<Turret>("Turret", 300, 5, 125, statusBar, turretView);

            var armory = MakeStructure<Armory>("Armory", 350, 6, 175, statusBar, MakeView("Armory", explosions));

            // The array order must match the REFINERY…ARMORY constants above.
            structures = new Structure[] { refinery, factory, supply, turret, armory };

            // These lines must come after SetComponent, MakeStructure and the weapon builders,
            // which create the requiredStructrures lists. Legs require a factory, and only the
            // ground Rockets require an armory; AirRockets requires nothing.
            legs.requiredStructrures.Add(factory);
            groundWeapons[2].requiredStructrures.Add(armory);
        }

        Unit MakeUnit(StatusBar statusBar)
        {
            var unit = Add<Unit>(Prefab("Unit", Vector3.zero));
            // The unit has no health set here; it gets attackPriority 1, below a structure's 2.
            unit.bound = 0.6f;
            unit.attackPriority = 1;
            unit.center = Vector3.up * 0.3f;
            unit.statusBarPrefab = statusBar;

            unit.explosionEffect = Add<UnitExplosionEffect>(Prefab("UnitExplosion", Vector3.zero));
            unit.explosionEffect.lifeTime = 1;
            unit.explosionEffect.schemesRenderers = new Renderer[] { Model("Model", unit.explosionEffect.transform, Vector3.zero) };
            unit.explosionEffect.colorSchemes = Schemes("UnitExplosion");

            // Movement and NavMeshAgent share the unit's object. The agent keeps its default speed
            // here, while the harvester sets 2.
            unit.movement = Add<Movement>(unit.gameObject);
            unit.movement.navMeshAgent = Add<NavMeshAgent>(unit.gameObject);
            unit.movement.stopOnStuck = true;
            unit.movement.jumpingSpeed = 3;
            unit.movement.jumpingAnimationCurve = Curve(0, 1, 0);

            unit.controller = Add<UnitController>(unit.gameObject);
            // The controller, the fog controller and the minimap view are all given their unit
            // explicitly.
            unit.controller.unit = unit;
            unit.controller.enableDefence = true;
            unit.controller.defenceDistance = 3;

            unit.fogController = Add<TargetFogController>(unit.gameObject);
            unit.fogController.target = unit;
            unit.fogController.dispellRange = 4;

            // The minimap view is a child object with its own quad renderer and UnitMiniMap
            // materials.
            unit.miniMapView = Add<UnitMiniMapView>(Make("MiniMapView", unit.transform, Vector3.zero));
            unit.miniMapView.miniMapRenderer = Renderer(unit.miniMapView.gameObject, "UnitMiniMap");
            unit.miniMapView.miniMapColorSchemes = Schemes("UnitMiniMap");

            return unit;
        }

        Harvester MakeHarvester()
        {
            var harvester = Add<Harvester>(Prefab("Harvester", Vector3.zero));
            // The harvester's sight range is 3, one less than a unit's.
            harvester.health = 150;
            harvester.bound = 0.6f;
            harvester.center = Vector3.up * 0.3f;
            harvester.miningTime = 3;
            harvester.uploadTime = 1;

            harvester.movement = Add<Movement>(harvester.gameObject);
            harvester.movement.navMeshAgent = Add<NavMeshAgent>(harvester.gameObject);
            harvester.movement.navMeshAgent.speed = 2;
            // A flat curve, 0 at both ends; no jumping speed is set for the harvester.
            harvester.movement.jumpingAnimationCurve = Curve(0, 0);

            harvester.fogController = Add<TargetFogController>(harvester.gameObject);
            harvester.fogController.target = harvester;
            harvester.fogController.dispellRange = 3;

            var view = Add<HarvesterView>(Make("View", harvester.transform, Vector3.zero));
            view.mainRenderer = Model("Body", view.transform, Vector3.zero);
            view.colorSchemes = Schemes("Harvester");
            view.miniMapRenderer = Model("MiniMap", view.transform, Vector3.zero);
            view.miniMapColorSchemes = Schemes("HarvesterMiniMap");
            // renderers holds both the body and the minimap renderer, the same objects stored in
            // the two named fields.
            view.renderers = new Renderer[] { view.mainRenderer, view.miniMapRenderer };
            view.audioSource = Add<AudioSource>(view.gameObject);
            // The tools sit 0.4 up and 0.4 forward. The laser and crystal are children of the
            // tools, so they follow them.
            view.toolsTransform = Make("Tools", view.transform, new Vector3(0, 0.4f, 0.4f)).transform;
            view.shadowTransform = Make("Shadow", view.transform, Vector3.zero).transform;
            view.loadedAgnle = new Vector3(-30, 0, 0);
            view.animationTime = 0.5f;
            view.tracksEffect = true;

            view.laser = Add<HarvesterLaser>(Make("Laser", view.toolsTransform, Vector3.zero));
            view.laser.effect = Add<ParticleSystem>(view.laser.gameObject);
            // The ray is a child of the laser; it is scaled along forward (z) by a curve rising
            // from 0 to 1.
            view.laser.rayElement = Add<AObject>(Make("Ray", view.laser.transform, Vector3.zero));
            view.laser.rayScaleAnimationCurve = Curve(0, 1);
            view.laser.rayScaleVector = Vector3.forward;
            view.laser.audioSource = Add<AudioSource>(view.laser.gameObject);
            view.laser.rayAnimationTime = 0.5f;

            view.crystal = Add<HarvesterCrystal>(Make("Crystal", view.toolsTransform, Vector3.up * 0.2f));
            Model("Model", view.crystal.transform, Vector3.zero);

            // The harvester explosion is its own prefab root, not a child of the harvester.
            view.explosionEffect = Add<HarvesterExplosionEffect>(Prefab("HarvesterExplosion", Vector3.zero));
            view.explosionEffect.lifeTime = 1;
            view.explosionEffect.schemesRenderers = new Renderer[] { Model("Model", view.explosionEffect.transform, Vector3.zero) };
            view.explosionEffect.colorSchemes = Schemes("HarvesterExplosion");

            harvester.view = view;
            return harvester;
        }

        static void SetComponent(UnitComponent component, int index, string title, int price, float time, float supply, float speed, float health, UnitComponentExplosionEffect explosion)
        {
            // title is the display text, while colour schemes are named after the object name, so
            // the ground platform has title "Tracks" and materials GroundPlatform0/1.
            component.componentIndex = index;
            component.title = title;
            component.price = price;
            component.constructionTime = time;
            component.supply = supply;
            component.speed = speed;
            component.health = health;
            // One renderer serves as both the component renderer and the scheme renderer.
            var model = Model("Model", component.transform, Vector3.up * 0.3f);
            component.componentRenderers = new Renderer[] { model };
            component.schemesRenderers = new Renderer[] { model };
            component.colorSchemes = Schemes(component.name);
            // Every component starts with an empty requiredStructrures list. Requirements can only
            // be added after this call.
            component.requiredStructrures = new List<Structure>();
            component.explosionEffect = explosion;

            // Only platforms get a "Mount" root 0.4 up and a centre. Weapons set their own
            // "Turret" root in Weapon.
            var platform = component as UnitPlatform;
            if (platform != null)
            {
                platform.rootElement = Make("Mount", platform.transform, Vector3.up * 0.4f).transform;
                platform.center = Vector3.up * 0.3f;
            }
        }

        static UnitWeapon Weapon(string name, int index, UnitWeapon.Type type, float range, float cooldown, float damage, UnitComponentExplosionEffect explosion)
        {
            var weapon = Add<UnitWeapon>(Prefab(name, Vector3.zero));
            // Every weapon costs 25, takes 2 to build, uses no supply, has speed 0 and health 20.
            SetComponent(weapon, index, name, 25, 2, 0, 0, 20, explosion);
            weapon.type = type;
            weapon.range = range;
            weapon.cooldown = cooldown;
            weapon.damage = damage;
            weapon.rotateSpeed = 180;
            weapon.attackAngle = 15;
            // The turret is 0.2 up. Fire points and barrels are made under it by the animation
            // builders.
            weapon.rootElement = Make("Turret", weapon.transform, Vector3.up * 0.2f).transform;
            return weapon;
        }

        static UnitWeapon MGun(string name, UnitComponentExplosionEffect explosion)
        {
            // The machine gun is Universal, with range 3, cooldown 0.5 and damage 5.
            var weapon = Weapon(name, 0, UnitWeapon.Type.Universal, 3, 0.5f, 5, explosion);
            var fire = Add<MGunFireAnimation>(weapon.gameObject);
            fire.firePoints = new[] { Make("FirePoint", weapon.rootElement, Vector3.forward * 0.5f).transform };
            fire.animatedElements = new[] { Make("Barrel", weapon.rootElement, Vector3.forward * 0.3f).transform };
            // The barrel spins 720° about z for each 0.2-second animation.
            fire.rotateAngle = new Vector3(0, 0, 720);
            fire.animationTime = 0.2f;
            fire.mountSpeed = 20;
            fire.audioSources = new[] { Add<AudioSource>(weapon.gameObject) };
            // The clips are named after the weapon, so the air version gets AirMGun0 and AirMGun1.
            fire.audioClips = Clips(name, 2);
            weapon.fireAnimation = fire;
            return weapon;
        }

        static UnitWeapon Cannon(string name, UnitComponentExplosionEffect explosion)
        {
            // The cannon is AntiGround, with range 4, cooldown 1.5 and damage 25.
            var weapon = Weapon(name, 1, UnitWeapon.Type.AntiGround, 4, 1.5f, 25, explosion);
            weapon.fireAnimation = CannonAnimation(weapon.gameObject, weapon.rootElement);
            return weapon;
        }

        static CannonFireAnimation CannonAnimation(GameObject owner, Transform root)
        {
            // The animation is added to owner, which may be a weapon or a turret view; its barrels
            // are built under root.
            var fire = Add<CannonFireAnimation>(owner);
            // The recoil moves each barrel between animationDirection and zero in its mount.
            var mountL = Make("MountL", root, new Vector3(-0.15f, 0, 0.3f)).transform;
            // The mounts are 0.3 forward at x ±0.15. Each barrel and its fire point are children
            // of their mount, so a barrel moved by the animation carries its fire point with it.
            var mountR = Make("MountR", root, new Vector3(0.15f, 0, 0.3f)).transform;
            fire.animatedElements = new[] { Make("BarrelL", mountL, Vector3.zero).transform, Make("BarrelR", mountR, Vector3.zero).transform };
            fire.firePoints = new[] { Make("FirePoint", fire.animatedElements[0], Vector3.forward * 0.3f).transform, Make("FirePoint", fire.animatedElements[1], Vector3.forward * 0.3f).transform };
            fire.animationDirection = Vector3.back * 0.2f;
            fire.animationTime = 0.3f;
            fire.mountSpeed = 15;
            fire.audioSources = new[] { Add<AudioSource>(owner) };
            // Clip names do not depend on the owner, so the cannon weapon and the turret both use
            // Cannon0 and Cannon1.
            fire.audioClips = Clips("Cannon", 2);
            return fire;
        }

        static UnitWeapon Rockets(string name, RocketAnimation rocket, UnitComponentExplosionEffect explosion)
        {
            // The rocket weapon is Universal, with range 5, cooldown 3 and damage 40.
            var weapon = Weapon(name, 2, UnitWeapon.Type.Universal, 5, 3, 40, explosion);
            var fire = Add<RocketsFireAnimation>(weapon.gameObject);
            fire.firePoints = new[] { Make("FirePointL", weapon.rootElement, new Vector3(-0.2f, 0, 0.3f)).transform, Make("FirePointR", weapon.rootElement, new Vector3(0.2f, 0, 0.3f)).transform };
            fire.rocketPrefab = rocket;
            fire.mountSpeed = 8;
            fire.launchDelay = 0.1f;
            // Four rockets are fired 0.1 apart from two fire points at x ±0.2.
            fire.rocketsCount = 4;
            weapon.fireAnimation = fire;
            return weapon;
        }

        static StructureExplosionEffect StructureExplosion(string name)
        {
            var explosion = Add<StructureExplosionEffect>(Prefab(name, Vector3.zero));
            // A structure explosion lasts 2, while a unit, component or harvester explosion lasts
            // 1.
            explosion.lifeTime = 2;
            explosion.schemesRenderers = new Renderer[] { Model("Model", explosion.transform, Vector3.zero) };
            explosion.colorSchemes = Schemes(name);
            return explosion;
        }

        static StructureView MakeView(string name, StructureExplosionEffect[] explosions)
        {
            var view = Add<StructureView>(Prefab(name + "View", Vector3.zero));
            // Stage0 is the construction model and Stage1 the finished building. Only Stage1 takes
            // colour schemes.
            var construction = Model("Stage0", view.transform, Vector3.zero);
            var building = Model("Stage1", view.transform, Vector3.zero);
            view.stages = new[] { construction.gameObject, building.gameObject };
            view.renderers = new Renderer[] { construction, building };
            // The construction mesh is a box 1.6 wide and 1.2 tall.
            view.constructionMesh = Box(1.6f, 1.2f);
            view.schemesElements = new[] { new StructureView.SchemesElement { renderer = building, colorSchemes = Schemes(name) } };
            view.explosionEffects = explosions;
            return view;
        }

        /// <summary>
        /// The generic type creates the right Structure subclass, while every shared field is set
        /// once here.
        /// </summary>
        static T MakeStructure<T>(string name, float health, float time, int price, StatusBar statusBar, StructureView view) where T : Structure
        {
            var structure = Add<T>(Prefab(name, Vector3.zero));
            structure.health = health;
            structure.bound = 1.2f;
            structure.attackPriority = 2;
            structure.constructionTime = time;
            structure.price = price;
            structure.title = name;
            // Every structure gets the same refund rate, repair speed and attack priority of 2.
            structure.refundPriceRate = 0.5f;
            structure.repairSpeed = 20;
            // A fresh empty list for each structure, so requirements can be added later as with
            // components.
            structure.requiredStructrures = new List<Structure>();
            structure.statusBarPrefab = statusBar;
            structure.viewPrefab = view;
            return structure;
        }
    }

    static Faction MakeFaction(string name, int colorSchemeId, Color color, int resources, FactionPrefabs prefabs)
    {
        // The faction object is a prefab root. The constructor, orders, upgrades and statistics
        // components are added to that same object.
        var faction = Add<Faction>(Prefab(name, Vector3.zero));
        faction.colorSchemeId = colorSchemeId;
        faction.color = color;
        // The minimap colour is the same as the faction colour.
        faction.miniMapColor = color;
        faction.resources = resources;

        faction.constructor = Add<UnitConstructor>(faction.gameObject);
        faction.constructor.unitPrefab = prefabs.unit;
        // Arrays are assigned by reference, so both factions share the same platform and structure
        // arrays.
        faction.constructor.platforms = prefabs.platforms;
        faction.constructor.harvesterPrefab = prefabs.harvester;
        faction.constructor.structures = prefabs.structures;

        faction.orderController = Add<UnitOrdersController>(faction.gameObject);

        faction.upgradesController = Add<UpgradesController>(faction.gameObject);
        faction.upgradesController.weaponsUpgrade = Upgrade("Weapons");
        faction.upgradesController.armorsUpgrade = Upgrade("Armors");

        faction.statistics = Add<FactionStatistics>(faction.gameObject);
        return faction;
    }

    static UpgradesController.Upgrade Upgrade(string name)
    {
        var levels = new List<UpgradesController.Upgrade.Level>();
        // Three levels: prices 100, 200 and 300, and times 10, 20 and 30.
        for (int n = 1; n <= 3; n++)
            levels.Add(new UpgradesController.Upgrade.Level { price = 100 * n, time = 10 * n });

        return new UpgradesController.Upgrade { name = name, levels = levels };
    }

    #endregion

    #region Helpers

    static GameObject Make(string name, Transform parent, Vector3 localPosition)
    {
        // A new GameObject is created in the active scene with a default transform.
        var gameObject = new GameObject(name);
        if (parent != null)
            gameObject.transform.SetParent(parent, false);
        gameObject.transform.localPosition = localPosition;
        return gameObject;
    }

    /// <summary>
    /// An inactive root object: it wakes only in its clones.
    /// </summary>
    static GameObject Prefab(string name, Vector3 position)
    {
        // Deactivating before any component is added means Awake is never called on this object
        // while it stays inactive.
        var gameObject = Make(name, null, position);
        gameObject.SetActive(false);
        return gameObject;
    }

    static T Add<T>(GameObject gameObject) where T : Component
    {
        // AddComponent returns null for a second MeshFilter or MeshRenderer on one object, so each
        // object in this file gets at most one renderer.
        return gameObject.AddComponent<T>();
    }

    static Material Mat(string name)
    {
        // Each call makes a new material from the Standard shader, so no two renderers here share
        // a material.
        return new Material(Shader.Find("Standard")) { name = name };
    }

    /// <summary>
    /// The two colour schemes: 0 the player's, 1 the enemy's.
    /// </summary>
    static Material[] Schemes(string name)
    {
        // Index 0 is "<name>0" and index 1 is "<name>1", matching colorSchemeId 0 (player) and 1
        // (enemy).
        return new[] { Mat(name + "0"), Mat(name + "1") };
    }

    static AudioClip Clip(string name)
    {
        // The clip has zero samples, one channel, 44100 Hz, and is not streamed.
        return AudioClip.Create(name, 0, 1, 44100, false);
    }

    static AudioClip[] Clips(string name, int count)
    {
        var clips = new AudioClip[count];
        // Names are suffixed with the index: Clips("MGun", 2) yields MGun0 and MGun1.
        for (int n = 0; n < count; n++)
            clips[n] = Clip(name + n);
        return clips;
    }

    /// <summary>
    /// A quad mesh and a renderer with its own material on the object.
    /// </summary>
    static MeshRenderer Renderer(GameObject gameObject, string name)
    {
        // A fresh one-unit quad is assigned as sharedMesh for each renderer.
        Add<MeshFilter>(gameObject).sharedMesh = Quad(1);
        var renderer = Add<MeshRenderer>(gameObject);
        renderer.material = Mat(name);
        return renderer;
    }

    static MeshRenderer Model(string name, Transform parent, Vector3 localPosition)
    {
        // The object, its material and the caller's name are all the same string.
        return Renderer(Make(name, parent, localPosition), name);
    }

    static UIText Label(string name, Transform parent, Vector3 localPosition)
    {
        var label = Add<UIText>(Make(name, parent, localPosition));
        // The label's renderer is a quad on the label's own object.
        label.meshRenderer = Renderer(label.gameObject, name);
        return label;
    }

    static UIView View(string name, Transform parent)
    {
        var view = Add<UIView>(Make(name, parent, Vector3.zero));
        // The view's renderer is a quad on the view's own object.
        view.viewRenderer = Renderer(view.gameObject, name);
        return view;
    }

    /// <summary>
    /// A curve over 0..1 through the values, evenly spaced.
    /// </summary>
    static AnimationCurve Curve(params float[] values)
    {
        var keys = new Keyframe[values.Length];
        for (int n = 0; n < values.Length; n++)
            keys[n] = new Keyframe((float)n / (values.Length - 1), values[n]);
        return new AnimationCurve(keys);
    }

    /// <summary>
    /// A flat square on the map plane.
    /// </summary>
    static Mesh Quad(float size)
    {
        // Corners lie at ±h on x and z with y = 0, so Quad(1) spans -0.5 to 0.5.
        var h = size / 2;
        var mesh = new Mesh { name = "Quad" };
        mesh.vertices = new[] { new Vector3(-h, 0, -h), new Vector3(-h, 0, h), new Vector3(h, 0, h), new Vector3(h, 0, -h) };
        mesh.uv = new[] { new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0) };
        // Two triangles share the 0–2 diagonal and cover the whole square.
        mesh.triangles = new[] { 0, 1, 2, 0, 2, 3 };
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }

    /// <summary>
    /// A box standing on the map plane: its corners, the top and the bottom.
    /// </summary>
    static Mesh Box(float size, float height)
    {
        var h = size / 2;
        var mesh = new Mesh { name = "Box" };
        // The first four vertices are the bottom corners at y = 0 and the last four the top
        // corners at y = height.
        mesh.vertices = new[]
        {
            new Vector3(-h, 0, -h), new Vector3(-h, 0, h), new Vector3(h, 0, h), new Vector3(h, 0, -h),
            new Vector3(-h, height, -h), new Vector3(-h, height, h), new Vector3(h, height, h), new Vector3(h, height, -h)
        };
        // Four triangles are built, two for the bottom and two for the top, with no side faces.
        // The bottom's index order is reversed from the top's, so the two faces point opposite
        // ways.
        mesh.triangles = new[] { 0, 2, 1, 0, 3, 2, 4, 5, 6, 4, 6, 7 };
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }

    #endregion
}
