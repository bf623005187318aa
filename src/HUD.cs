using UnityEngine;

public class HUD : UIContainer {

    public UIResourcesBar resourcesBar;
    public UIOrderBar orderBar;
    public UITabButton selectionButton;
    public UIContainer buildingScreen;
    public UIContainer constructorScreen;

    #region Init

    /// <summary>
    /// Shows the faction's resources and supply and keeps them in step with it.
    /// </summary>
    public void Init(Faction faction) {
        faction.onResourcesUpdated += OnResourcesUpdated;
        faction.onSupplyUpdated += OnSupplyUpdated;

        resourcesBar.SetResources(faction.resources, true);
        resourcesBar.SetSupply(faction.totalSupply, faction.supplyLimit);
    }

    #endregion

    #region Faction

    void OnResourcesUpdated(Faction faction, int value) {
        resourcesBar.SetResources(value, false);
    }

    void OnSupplyUpdated(Faction faction) {
        resourcesBar.SetSupply(faction.totalSupply, faction.supplyLimit);
    }

    #endregion
}
