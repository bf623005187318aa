using UnityEngine;

/// <summary>
/// Lays out the text of the UIText beside it, one fixed-width cell a character.
/// </summary>
[RequireComponent(typeof(UIText))]
public class UITextRenderer : MonoBehaviour {

    public float characterWidth = 1f;

    UIText label;

    #region Params

    /// <summary>
    /// Width of the current text in local units: characters times characterWidth.
    /// </summary>
    public float textWidth {
        get {
            if (label == null) {
                label = GetComponent<UIText>();
            }
            return label.text.Length * characterWidth;
        }
    }

    #endregion
}
