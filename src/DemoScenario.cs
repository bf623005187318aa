/*
 * Stages a still demo frame. It creates the player faction from playerSettings, marks it as ally
 * and player, gives it resources and its control point, prepares the HUD and camera, and runs each
 * player demo element's Init with that faction. If enableEnemy is set, an enemy faction is created
 * the same way without the ally or player flags. Afterwards the chosen screen opens, and
 * snapshotDelya seconds later Snapshot sets time scale to zero so the scene freezes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DemoScenario : MonoBehaviour
{
    [Serializable()]
    public class Setting
    {
        public Faction faction;
        public ControlPoint controlPoint;
        public List<DemoElement> elements;
    }

    public enum DemoScreen { HUD, Building, Constructor}

    public int selectionUnitsCount = 0;
    public int selectionUnitPlatform;
    public int selectionUnitWeapon;

    public int resources = 225;
    public int limit = 5;
    public int maxLimit = 10;

    public DemoScreen screen;

    public float snapshotDelya = 1;

    public Setting playerSettings;

    public bool enableEnemy;

    public Setting enemySettings;

    public Transform screenLocation;

    float timer;

    void Start()
    {
        Faction playerFaction = playerSettings.faction.Instantiate();
        playerFaction.ally = true;
        playerFaction.player = true;
        playerFaction.SetResources(resources);
        playerFaction.Init(playerSettings.controlPoint);

        InitHUD(playerFaction);
        InitCamera(screenLocation.position);

        for (int n = 0; n < playerSettings.elements.Count; n++)
            playerSettings.elements[n].Init(playerFaction);

        if (enableEnemy)
        {
            Faction enemy = enemySettings.faction.Instantiate();
            enemy.Init(enemySettings.controlPoint);

            for (int n = 0; n < enemySettings.elements.Count; n++)
                enemySettings.elements[n].Init(enemy);
        }

        ShowScreen(screen);

        // Invoke counts scaled time, so the freeze comes after snapshotDelya game seconds, and any
        // scaled Invoke still pending at that point stops advancing.
        Invoke("Snapshot", snapshotDelya);
    }

    void Update()
    {
        // Time.deltaTime is scaled, so timer stops growing once Snapshot sets timeScale to 0.
        timer += Time.deltaTime;
        Debug.Log(timer);
    }
    
    void InitCamera(Vector3 point)
    {
        PlayerContoller.Find().dynamicCamera.MoveTo(point, false);
    }

    void InitHUD(Faction playerFaction)
    {
        var hud = UIController.Find<HUD>();
        var unitRenderer = UnitRenderer.Find();
        unitRenderer.SetColorScheme(playerFaction.colorSchemeId);

        hud.Init(playerFaction);
        // The supply figures are only written to the HUD from limit and maxLimit and are never
        // given to the faction, so the bar shows the inspector values as they are.
        hud.resourcesBar.SetResources(resources, true);
        hud.resourcesBar.SetSupply(limit, maxLimit);
        hud.orderBar.Init(playerFaction.orderController);

        // The selection button's view has to be a UISelectionButtonView, because the as cast gives
        // null for any other view type.
        var selButtonView = hud.selectionButton.view as UISelectionButtonView;
        selButtonView.SetParams(selectionUnitsCount);

        // Renders the unit made from the selection platform and weapon indices into the button's
        // icon.
        unitRenderer.RenderUnit(selectionUnitPlatform, selectionUnitWeapon, selButtonView.icon);
    }

    void ShowScreen(DemoScreen screen)
    {
        var hud = UIController.Find<HUD>();

        switch (screen)
        {
            case DemoScreen.HUD:
                hud.Show();
                break;
            case DemoScreen.Building:
                hud.buildingScreen.Show();
                break;
            case DemoScreen.Constructor:
                hud.constructorScreen.Show();
                break;
            default:
                break;
        }
    }

    void Snapshot()
    {
        Time.timeScale = 0;
    }
}
