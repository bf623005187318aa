using UnityEngine;

/// <summary>
/// Base of the UI elements. Showing and hiding is the object's active state (AObject.show).
/// </summary>
public class UIElement : AObject {

    public int elementDepth;

    #region Params

    /// <summary>
    /// Elements with a greater depth lie above the others and take touches first.
    /// </summary>
    public int depth {
        get {
            return elementDepth;
        }
    }

    #endregion

    #region IAnimatable

    /// <summary>
    /// Fade animations call this with the alpha of the frame. The base does nothing.
    /// </summary>
    public virtual void SetAlphaParam(float value) {

    }

    #endregion
}
