/*
 * Text element whose text only stores the string in content, while color and alpha tint its
 * renderer's material; fade animations set the alpha through SetAlphaParam.
 */
using UnityEngine;

public class UIText : UIElement {

    public Renderer meshRenderer;
    public string content = string.Empty;

    #region Params

    public string text {
        get {
            return content;
        }
        set {
            content = value;
        }
    }

    public Color color {
        set {
            meshRenderer.material.color = value;
        }
    }

    public float alpha {
        set {
            Color tint = meshRenderer.material.color;
            // Only alpha changes, so a colour set earlier through color is kept.
            tint.a = value;
            meshRenderer.material.color = tint;
        }
    }

    #endregion

    #region IAnimatable

    public override void SetAlphaParam(float value) {
        alpha = value;
    }

    #endregion
}
