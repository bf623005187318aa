/*
 * Runs the demo headlessly and prints a plain-text report of it. Main takes the game seconds from
 * the first argument, or 20 when there is none. It resets the frame loop, gives DemoScene those
 * seconds as its snapshot delay, registers and boots the scene, and then runs frames for that
 * long. It then reads the finished state: time and frame counts, the HUD labels, every faction
 * that owns a control point, each control point, what is seen of non-allied factions, and the
 * particle count of each effect system. The helpers below only format values for these lines.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The start: does the engine's part for the demo scene (Boot, then the frame loop for the game
/// seconds given, 20 by default) and prints what the HUD shows and the state of the world.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        // Parsed with the invariant culture, so "7.5" means seven and a half seconds in any
        // locale; text that is not a number throws and nothing runs.
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 20;

        // DemoScenario logs its timer every frame.
        Debug.silent = true;

        // These steps run in this order: reset, snapshot delay, registration, Boot, and only then
        // frames for the given seconds.
        FrameLoop.Reset();
        DemoScene.snapshotDelay = seconds;
        DemoScene.Register();
        DemoScene.StartBoot();
        FrameLoop.Run(seconds);

        Print(string.Format("Demo after {0} s of game time ({1} frames), timeScale {2}, debugMode {3}", Format(Time.time), Time.frameCount, Format(Time.timeScale), Game.debugMode));
        PrintHUD();

        var map = Map.Find();
        // Factions are gathered from control point owners in first-seen order, without duplicates.
        // Unowned points are skipped, and a faction that owns no point is not reported. Owners A,
        // B, A, none give [A, B].
        var factions = new List<Faction>();
        for (int n = 0; n < map.controlPoints.Length; n++)
        {
            var faction = map.controlPoints[n].faction;
            if (faction != null && !factions.Contains(faction))
                factions.Add(faction);
        }

        for (int n = 0; n < factions.Count; n++)
            PrintFaction(factions[n]);

        for (int n = 0; n < map.controlPoints.Length; n++)
        {
            var point = map.controlPoints[n];
            Print(string.Format("Control point {0}: owner {1}, power {2}, challenger {3}, structures {4}/{5}", point.name, Name(point.faction), Format(point.power), Name(point.challenger), point.GetStructuresCount(), point.platforms.Length));
        }

        // Only factions whose ally flag is false get a line saying which of their elements are
        // seen and which are hidden.
        for (int n = 0; n < factions.Count; n++)
            if (!factions[n].ally)
                PrintSight(factions[n]);

        var effects = EffectsLibrary.Find();
        var emitted = new List<string>();
        // One "name count" entry per particle system, in the array's order.
        for (int n = 0; n < effects.systems.Length; n++)
            emitted.Add(effects.systems[n].name + " " + effects.systems[n].particleCount);
        Print("Effects emitted: " + string.Join(", ", emitted));
    }

    static void PrintHUD()
    {
        var hud = UIController.Find<HUD>();
        var orders = new List<string>();
        // Only labels whose show flag is set are listed, so unused order slots drop out.
        for (int n = 0; n < hud.orderBar.orderLabels.Length; n++)
            if (hud.orderBar.orderLabels[n].show)
                orders.Add(hud.orderBar.orderLabels[n].text);

        var view = hud.selectionButton.view as UISelectionButtonView;
        var unitRenderer = UnitRenderer.Find();

        Print(string.Format("HUD: shown {0}, building screen {1}, constructor screen {2}", hud.show, hud.buildingScreen.show, hud.constructorScreen.show));
        Print(string.Format("HUD resources: {0}", hud.resourcesBar.resourcesLabel.text));
        Print(string.Format("HUD supply: {0}", hud.resourcesBar.supplyLabel.text));
        Print(string.Format("HUD orders: [{0}]", string.Join(", ", orders)));
        // The icon is named by the first active platform model and the first active weapon model
        // of the unit renderer.
        Print(string.Format("HUD selection: {0} units, icon {1} + {2} into {3} ({4} renders)", view.countLabel.text,
            ActiveModel(unitRenderer.platforms), ActiveModel(unitRenderer.weapons), Name(unitRenderer.renderCamera.targetTexture), unitRenderer.renderCamera.renderCount));
        Print(string.Format("Camera at {0}", Format(Camera.main.transform.position)));
    }

    static void PrintFaction(Faction faction)
    {
        var statistics = faction.statistics;
        var upgrades = faction.upgradesController;
        Print(string.Format("Faction {0} (player {1}, ally {2}, scheme {3}): resources {4}, supply {5}/{6} (units {7}, reserved {8}), orders {9}, upgrades weapons {10} armors {11}, armories {12}",
            faction.name, faction.player, faction.ally, faction.colorSchemeId, faction.resources, faction.totalSupply, faction.supplyLimit, faction.supply,
            faction.orderController.reservedSupply, faction.orderController.orders.Count, upgrades.weaponsUpgrade.level, upgrades.armorsUpgrade.level, upgrades.armories.Count));
        Print(string.Format("  statistics: minerals {0}, structures {1}, units {2}, lost {3}", statistics.minerals, statistics.structures, statistics.units, statistics.lost));

        var orders = faction.orderController.orders;
        for (int n = 0; n < orders.Count; n++)
        {
            // Orders are named by platform and weapon index, so platform 2 with weapon 1 prints as
            // "order 2-1"; the disabled suffix appears only when the flag is set.
            Print(string.Format("  order {0}-{1} ({2}): progress {3}, supply {4}, factory {5}{6}", orders[n].platformIndex, orders[n].weaponIndex, orders[n].type,
                Format(orders[n].progress), orders[n].supply, Name(orders[n].factory), orders[n].disabled ? ", disabled" : ""));
        }

        for (int n = 0; n < faction.elements.Count; n++)
        {
            var element = faction.elements[n];
            var unit = element as Unit;
            var structure = element as Structure;
            var harvester = element as Harvester;

            // The casts are tried as Unit, then Structure, then Harvester; an element that is none
            // of these prints no line.
            if (unit != null)
            {
                Print(string.Format("  unit {0} {1}+{2} at {3}: health {4}/{5}, {6}{7}, movement {8}, {9}", unit.id, unit.platform.title, unit.weapon.title, Format(unit.position),
                    Format(unit.hitPoints), Format(unit.health), unit.controller.state, unit.controller.target != null ? " " + unit.controller.target.name : "", unit.movement.state, Sight(unit)));
            }
            else if (structure != null)
            {
                Print(string.Format("  structure {0} {1} on {2}: {3}, progress {4}, health {5}/{6}, {7}", structure.id, structure.title, Name(structure.platform),
                    structure.state, Format(structure.construtionProgress), Format(structure.hitPoints), Format(structure.health), Sight(structure)));
            }
            else if (harvester != null)
            {
                Print(string.Format("  harvester {0} at {1}: {2}, progress {3}, load {4}, health {5}/{6}, {7}", harvester.id, Format(harvester.position), harvester.state,
                    Format(harvester.progress), harvester.resources, Format(harvester.hitPoints), Format(harvester.health), Sight(harvester)));
            }
        }
    }

    static void PrintSight(Faction enemy)
    {
        var seen = new List<string>();
        var hidden = new List<string>();

        for (int n = 0; n < enemy.elements.Count; n++)
        {
            var element = enemy.elements[n];
            var structure = element as Structure;
            // A structure shows its title, a unit its platform and weapon titles joined by "+",
            // and any other element the word Harvester.
            var label = structure != null ? structure.title : element is Unit ? ((Unit)element).platform.title + "+" + ((Unit)element).weapon.title : "Harvester";
            (element.visible ? seen : hidden).Add(label + " " + element.id);
        }

        Print(string.Format("Enemy {0} in sight: [{1}]; hidden: [{2}]", enemy.name, string.Join(", ", seen), string.Join(", ", hidden)));
    }

    /// <summary>
    /// Returns the name of the first element whose root object is active itself (activeSelf ignores
    /// the parents), or "none" when no element is active or the array is empty.
    /// </summary>
    static string ActiveModel(UnitRenderer.RenderersElement[] elements)
    {
        for (int n = 0; n < elements.Length; n++)
            if (elements[n].rootElement.activeSelf)
                return elements[n].rootElement.name;

        return "none";
    }

    static string Sight(Target target)
    {
        return target.visible ? "visible" : "hidden";
    }

    /// <summary>
    /// Object here is UnityEngine.Object, whose null check also treats destroyed objects as null,
    /// so these print "none" too.
    /// </summary>
    static string Name(Object value)
    {
        return value != null ? value.name : "none";
    }

    static string Format(float value)
    {
        // At most two decimals, with trailing zeros dropped and a dot in every locale: 3.14159
        // gives "3.14", 2.50 gives "2.5", 4 gives "4".
        return value.ToString("0.##", CultureInfo.InvariantCulture);
    }

    static string Format(Vector3 value)
    {
        return "(" + Format(value.x) + ", " + Format(value.y) + ", " + Format(value.z) + ")";
    }

    static void Print(string line)
    {
        System.Console.WriteLine(line);
    }
}
