using UnityEngine;

/// <summary>
/// Root of a screen; its elements come up and go with it.
/// </summary>
public class UIContainer : UIElement {

    #region Screen

    public void Show() {
        show = true;
    }

    #endregion
}
