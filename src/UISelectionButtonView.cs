using UnityEngine;

public class UISelectionButtonView : UIButtonView {

    public UIText countLabel;
    public RenderTexture icon;

    #region Params

    /// <summary>
    /// Shows the number of selected units.
    /// </summary>
    public void SetParams(int count) {
        countLabel.text = count.ToString();
    }

    #endregion
}
