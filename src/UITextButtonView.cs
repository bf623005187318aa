/// <summary>
/// Button view that shows at most one of the states elements, picked by the current State, together
/// with a text label, and only while visible. Show, Press and Disable all end in SetState. SetState
/// stores the state and recomputes every element's visibility from it and the visible flag. The
/// label can be hidden in the Disabled state through hideTextOnDisable.
/// </summary>
public class UITextButtonView : UIButtonView {

    public enum State {
        Normal = 0,
        Pressed,
        Disabled,
    }

    const int STATES = 3;

    #region Public variables

    public UIText label;

    /// <summary>
    /// Indexed by (int)State, so Normal is 0, Pressed is 1 and Disabled is 2; entries may be null.
    /// </summary>
    public UIElement[] states = new UIElement[STATES];
    public bool hideTextOnDisable;

    #endregion

    #region Private variables

    public State state = State.Normal;
    bool visible;

    #endregion

    #region Params

    public string text {
        get {
            return (label != null) ? label.text : string.Empty;
        } set {
            if (label != null) {
                label.text = value;
            }
        }
    }

    public UnityEngine.Color color {
        set {
            if (label != null) {
                label.color = value;
            }
        }
    }

    #endregion

    #region UIButtonView

    public override void Show(bool value) {
        visible = value;
        if (value == true) {
            // Showing reapplies the stored state, so the button returns looking as it did before
            // it was hidden.
            SetState(state);
        } else {
            foreach (UIElement item in states) {
                if (item != null) {
                    item.show = false;
                }
            }
            label.show = false;
        }
    }

    public override void Press(bool value) {
        SetState(value ? State.Pressed : State.Normal);
    }

    public override void Disable(bool value) {
        if (value == true) {
            // Only changes into or out of Disabled call SetState; enabling a Pressed button leaves
            // it Pressed.
            if (state != State.Disabled) {
                SetState(State.Disabled);
            }
        } else {
            if (state == State.Disabled) {
                SetState(State.Normal);
            }
        }
    }

    public void SetState(State value) {
        state = value;
        for (int i = 0; i < states.Length; i++) {
            if (states[i] != null) {
                states[i].show = (visible == true && i == (int)state);
            }
        }
        // For example, when visible, Disabled and hideTextOnDisable all hold, the label hides;
        // otherwise visibility alone decides.
        label.show = (visible == true && ((hideTextOnDisable == true) ? state != State.Disabled : true));
    }

    public override void SetParams(string title) {
        text = title;
    }

    public override void SetParams(UnityEngine.Color color) {
        label.color = color;
    }

    #endregion
}
