using UnityEngine;

/// <summary>
/// Round progress bar. It is drawn while it is both shown (show) and visible (visible).
/// </summary>
public class UICircleBar : UIElement {

    const string PROGRESS_PARAM = "_Progress";

    public Renderer barRenderer;

    #region Params

    public bool visible {
        set {
            barRenderer.enabled = value;
        }
    }

    public Material material {
        set {
            barRenderer.material = value;
        }
    }

    #endregion

    #region Progress

    public void SetProgress(float value) {
        barRenderer.material.SetFloat(PROGRESS_PARAM, value);
    }

    #endregion
}
