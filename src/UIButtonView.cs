using UnityEngine;

/// <summary>
/// Look of a UITabButton in its states. The base does nothing.
/// </summary>
public class UIButtonView : UIElement {

    #region UIButtonView

    public virtual void Show(bool value) {

    }

    public virtual void Select(bool value) {

    }

    public virtual void Press(bool value) {

    }

    public virtual void Disable(bool value) {

    }

    public virtual void SetParams(string title) {

    }

    public virtual void SetParams(Color color) {

    }

    #endregion
}
