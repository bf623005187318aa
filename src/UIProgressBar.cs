using UnityEngine;

public class UIProgressBar : UIElement {

    const string PROGRESS_PARAM = "_Progress";

    public Renderer barRenderer;

    float currentProgress;

    #region Params

    /// <summary>
    /// Filled share of the bar, 0 to 1, passed to the bar's material.
    /// </summary>
    public float progress {
        get {
            return currentProgress;
        }
        set {
            currentProgress = value;
            barRenderer.material.SetFloat(PROGRESS_PARAM, value);
        }
    }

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
