using UnityEngine;

public class HUD : UIContainer {

    public UIResourcesBar resourcesBar;
    public UIOrderBar orderBar;
    public UITabButton selectionButton;
    public UIContainer buildingScreen;
    public UIContainer constructorScreen;

    #region Init

    /// <summary>
    /// Shows the faction's resources and keeps them in step with it.
    /// </summary>
    public void Init(Faction faction) {
        faction.onResourcesUpdated += OnResourcesUpdated;

        resourcesBar.SetResources(faction.resources, true);
    }

    #endregion

    #region Faction

    void OnResourcesUpdated(Faction faction, int value) {
        resourcesBar.SetResources(value, false);
    }

    #endregion
}
