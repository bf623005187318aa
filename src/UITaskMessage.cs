/*
 * A message panel that lays out a label, a background sized to the text and an icon, then fades
 * them in or out along a curve. Show sets the text, sizes the background from the rendered text
 * width, places the background and icon, and starts FadeIn. Hide starts FadeOut. Update steps the
 * timer with unscaled time, so fades still run when game time is scaled or stopped. The children
 * are visible only while the panel is shown and its state is not Hidden.
 */
using UnityEngine;

public class UITaskMessage : UIElement {

    public enum State {
        Hidden = 0,
        FadeIn,
        FadeOut,
        Showed,
    }

    public UIText labelView;
    public UITextRenderer textRenderer;
    public UIView backgroundView;
    public MeshEditor backgroundEditor;
    public UIView iconView;

    public float borderOffset;
    public float iconSize;
    public float iconOffset;

    public AnimationCurve fadeAnimationCurve;
    public float animationTime;

    State state;
    float timer;

    public override bool show {
        get {
            return base.show;
        }
        set {
            base.show = value;
            labelView.show = value == true && state != State.Hidden;
            backgroundView.show = value == true && state != State.Hidden;
            iconView.show = value == true && state != State.Hidden;
        }
    }

    public void Show(string text) {
        labelView.text = text;
        Vector2 size = backgroundEditor.size;
        float width = textRenderer.textWidth;

        // For example, a text width of 200, a borderOffset of 10 and an iconSize of 30 give a
        // width of 250.
        size.x = width + borderOffset * 2 + iconSize;
        backgroundEditor.size = size;
        Vector3 position = backgroundView.localPosition;
        // With the label at x 0 and a width of 250, the background goes to -125 + 10 = -115.
        position.x = labelView.localPosition.x - (size.x / 2) + borderOffset;
        backgroundView.localPosition = position;

        Vector3 iconPosition = iconView.localPosition;
        // The icon sits left of the label by the text width plus iconOffset.
        iconPosition.x = labelView.localPosition.x - width - iconOffset;
        iconView.localPosition = iconPosition;

        timer = animationTime;
        state = State.FadeIn;
        SetAlphaParam(fadeAnimationCurve.Evaluate(0));
        // Self-assignment reruns the show setter, so the children become visible now that the
        // state has left Hidden.
        show = show;
    }

    public void Hide() {
        timer = animationTime;
        state = State.FadeOut;
    }

    #region MonoBehaviour

    void Update() {
        switch (state) {
            case State.FadeIn:
                if (timer > 0) {
                    timer -= Time.unscaledDeltaTime;
                    // Fade-in feeds the curve 0 to 1 as the timer drains, and fade-out below feeds
                    // it 1 to 0.
                    SetAlphaParam(fadeAnimationCurve.Evaluate(1 - timer / animationTime));
                } else {
                    state = State.Showed;
                }
                break;
            case State.FadeOut:
                if (timer > 0) {
                    timer -= Time.unscaledDeltaTime;
                    SetAlphaParam(fadeAnimationCurve.Evaluate(timer / animationTime));
                } else {
                    state = State.Hidden;
                }                
                break;
            default:
                break;
        }
    }

    #endregion

    #region IAnimatable

    public override void SetAlphaParam(float value) {
        labelView.alpha = value;
        backgroundView.alpha = value;
        iconView.alpha = value;
    }

    #endregion
}
