/*
 * Fade animations reach this view through SetAlphaParam, which sets only the alpha of its material
 * colour and keeps red, green and blue.
 */
using UnityEngine;

public class UIView : UIElement {

    public Renderer viewRenderer;

    #region Params

    public float alpha {
        set {
            Color tint = viewRenderer.material.color;
            tint.a = value;
            viewRenderer.material.color = tint;
        }
    }

    #endregion

    #region IAnimatable

    public override void SetAlphaParam(float value) {
        alpha = value;
    }

    #endregion
}
