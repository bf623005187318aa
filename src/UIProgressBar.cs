/*
 * Fade animations reach this bar through SetAlphaParam, which sets only the alpha of its material
 * colour and keeps red, green and blue.
 */
using UnityEngine;

public class UIProgressBar : UIElement {

    public Renderer barRenderer;

    #region Params

    public float alpha {
        set {
            Color tint = barRenderer.material.color;
            tint.a = value;
            barRenderer.material.color = tint;
        }
    }

    #endregion

    #region IAnimatable

    public override void SetAlphaParam(float value) {
        alpha = value;
    }

    #endregion
}
