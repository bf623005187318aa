/// <summary>
/// Tab button view built on three flags: visible, selected and disabled. Any change recomputes
/// which of the normal, selected and disabled images and the label show. Disabled outranks
/// selection, so while disabled only the disabled image can show and the label hides. The disabled
/// image is optional.
/// </summary>
public class UITextTabButtonView : UIButtonView {

    public UIView normal;
    public UIView selected;
    public UIView disabled;
    public UIText textLabel;

    #region Private variables

    bool isSelected;
    bool isVisible;
    bool isDisabled;

    #endregion

    #region UIButtonView

    public override void Show(bool value) {
        isVisible = value;
        textLabel.show = isVisible && !isDisabled;
        normal.show = isVisible && !isSelected && !isDisabled;
        selected.show = isVisible && isSelected && !isDisabled;
        if (disabled != null) {
            disabled.show = isVisible && isDisabled;
        }
    }

    public override void Select(bool value) {
        isSelected = value;
        // The label is left alone, since its visibility depends only on the visible and disabled
        // flags.
        normal.show = isVisible && !isSelected && !isDisabled;
        selected.show = isVisible && isSelected && !isDisabled;
        if (disabled != null) {
            disabled.show = isVisible && isDisabled;
        }
    }

    public override void SetParams(string title) {
        textLabel.text = title;
    }

    public override void Disable(bool value) {
        isDisabled = value;
        textLabel.show = isVisible && !isDisabled;
        normal.show = isVisible && !isSelected && !isDisabled;
        selected.show = isVisible && isSelected && !isDisabled;
        if (disabled != null) {
            disabled.show = isVisible && isDisabled;
        }
    }

    #endregion    
}
