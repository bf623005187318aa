using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Shows the queued orders, one label an order in queue order; labels left over are hidden.
/// </summary>
public class UIOrderBar : UIElement {

    public UIText[] orderLabels;

    #region Init

    public void Init(UnitOrdersController controller) {
        controller.onOrdersListUpdated += OnOrdersListUpdated;
        OnOrdersListUpdated(controller);
    }

    #endregion

    #region Orders

    void OnOrdersListUpdated(UnitOrdersController controller) {
        List<UnitOrder> orders = controller.orders;
        for (int i = 0; i < orderLabels.Length; i++) {
            if (i < orders.Count) {
                UnitOrder order = orders[i];
                orderLabels[i].text = string.Format("{0} {1}-{2}", order.type, order.platformIndex, order.weaponIndex);
                orderLabels[i].show = true;
            } else {
                orderLabels[i].show = false;
            }
        }
    }

    #endregion
}
