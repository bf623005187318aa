using UnityEngine;

/// <summary>
/// Indicator with one element a state; only the element of the current state is shown.
/// </summary>
public class UIIndicator : UIElement {

    public UIElement[] states;

    #region States

    public void SetState(int state) {
        for (int i = 0; i < states.Length; i++) {
            states[i].show = (i == state);
        }
    }

    #endregion
}
