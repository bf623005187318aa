/*
 * Tests the UI widgets while the demo has stopped game time, so the widgets can only advance on
 * unscaled time as FrameLoop steps frames. Paused loads the demo and waits for the time scale to
 * reach 0. Add and Views build the widgets missing from the scene under its UI, each view with its
 * own material. Shown and Alphas reduce the widgets to the visibility and alpha values asserted.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The UI widgets, run while the demo has stopped game time. Widgets the scene does not hold
/// are built under its UI.
/// </summary>
public class WidgetTests
{
    static Transform Paused()
    {
        // Frames keep running after the time scale reaches 0; the wait gives up after 1 second.
        Demo.Load(snapshotDelay: 0.1f);
        Demo.RunUntil(() => Time.timeScale == 0, 1);
        return Object.FindObjectOfType<UIController>().transform;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        var gameObject = new GameObject(name);
        // Passing false keeps the local transform, so the new object sits at its parent's origin.
        gameObject.transform.SetParent(parent, false);
        return gameObject.AddComponent<T>();
    }

    static UIView[] Views(Transform parent, int count)
    {
        return Enumerable.Range(0, count).Select(n =>
        {
            var view = Add<UIView>("View " + n, parent);
            view.viewRenderer = view.gameObject.AddComponent<MeshRenderer>();
            // Each view gets its own material, so the alpha of one view does not change another's.
            view.viewRenderer.material = new Material(Shader.Find("Standard"));
            return view;
        }).ToArray();
    }

    /// <summary>
    /// A curve rising from the first value at 0 to the second value at 1.
    /// </summary>
    static AnimationCurve Line(float from, float to) => new AnimationCurve(new Keyframe(0, from), new Keyframe(1, to));

    static float[] Alphas(params Renderer[] renderers) => renderers.Select(r => r.material.color.a).ToArray();

    static bool[] Shown(params UIElement[] elements) => elements.Select(e => e.show).ToArray();

    [Fact]
    public void TutorialMessageSoundsLaysOutByTextAndFadesInAndOutWhilePaused()
    {
        Paused();
        var messenger = UITutorialMessenger.Find();
        var message = messenger.message;
        var renderers = new[] { message.labelView.meshRenderer, message.backgroundView.viewRenderer, message.iconView.viewRenderer };

        messenger.ShowMessage("Build a factory");
        Assert.True(SoundManager.Find().audioSource.isPlaying && SoundManager.Find().audioSource.clip.name == "Notification0");
        Assert.Equal(new[] { true, true, true }, Shown(message.labelView, message.backgroundView, message.iconView));
        // 15 characters of 0.2 (width 3), two borders of 0.2 and the icon of 0.5.
        Assert.Equal(3.9f, message.backgroundEditor.GetComponent<MeshFilter>().sharedMesh.bounds.size.x, 4);
        // The background and the icon are placed from the text width as well.
        Assert.Equal(-1.75f, message.backgroundView.localPosition.x, 4);
        Assert.Equal(-3.2f, message.iconView.localPosition.x, 4);
        // Message parts start fully transparent and fade in over the following frames.
        Assert.Equal(new[] { 0f, 0f, 0f }, Alphas(renderers));

        FrameLoop.Run(0.16f);
        Assert.InRange(Alphas(renderers)[0], 0.4f, 0.7f);
        FrameLoop.Run(0.2f);
        Assert.Equal(new[] { 1f, 1f, 1f }, Alphas(renderers));
        messenger.HideMessage();
        FrameLoop.Run(0.4f);
        Assert.Equal(new[] { 0f, 0f, 0f }, Alphas(renderers));

        // Frames of 0.02 s read as 50 frames a second.
        Assert.Equal("FPS : 50", Object.FindObjectOfType<FPSCounter>().textLabel.text);
    }

    [Fact]
    public void FadeScaleAndMoveAnimationsFinishOnUnscaledTime()
    {
        var root = Add<UIElement>("Root", Paused());
        var views = Views(root.transform, 3);
        var fade = root.gameObject.AddComponent<UIFadeAnimation>();
        fade.aminationTime = 0.5f;
        fade.fadeElements = new UIElement[] { views[0] };
        fade.fadeAnimationCurve = Line(0, 1);
        var scale = root.gameObject.AddComponent<UIFadeScaleAnimation>();
        scale.aminationTime = 0.5f;
        scale.rootTransform = root.transform;
        scale.scaleAnimationCurve = Line(0.5f, 1);
        scale.fadeElements = new UIElement[] { views[1] };
        scale.fadeAnimationCurve = Line(1, 0);
        var move = root.gameObject.AddComponent<UIMoveAnimation>();
        move.time = 0.5f;
        move.elements = new[] { new UIMoveAnimation.Element { rootTransform = views[2].transform, endPosition = Vector3.right * 2, fadeElements = new UIElement[] { views[2] }, fadeAnimationCurve = Line(0, 1) } };
        var animations = new UIAnimation[] { fade, scale, move };
        var finished = new System.Collections.Generic.List<UIAnimation>();
        foreach (var animation in animations)
        {
            animation.onFinished += a => finished.Add(a);
            animation.Play();
        }

        FrameLoop.Run(0.26f);
        Assert.Empty(finished);
        // 13 frames of 0.02 s: progress 0.52 of each.
        Assert.Equal(new[] { 0.52f, 0.48f, 0.52f, 0.76f, 1.04f }, Alphas(views.Select(v => v.viewRenderer).ToArray()).Append(root.localScale.x).Append(views[2].localPosition.x).Select(a => Mathf.Round(a * 100) / 100));

        FrameLoop.Run(0.5f);
        // Each animation reports its finish once, in the order it was played.
        Assert.Equal(animations, finished);
        Assert.DoesNotContain(animations, a => a.isPlaying);
        Assert.Equal(new[] { 1f, 0f, 1f }, Alphas(views.Select(v => v.viewRenderer).ToArray()));
        Assert.Equal((Vector3.one, Vector3.right * 2), (root.localScale, views[2].localPosition));
    }

    [Fact]
    public void IndicatorAnimationCyclesItsStatesWhileShown()
    {
        var ui = Paused();
        var indicator = Add<UIIndicator>("Indicator", ui);
        indicator.states = Views(indicator.transform, 3);
        var animation = Add<UIIndicatorAnimation>("IndicatorAnimation", ui);
        animation.indicator = indicator;
        animation.animationDelay = 0.1f;
        animation.stateCount = 3;

        var states = new System.Collections.Generic.List<int> { -1 };
        // A state is recorded when exactly one view shows (-1 otherwise), and only when it
        // changes, so the list traces the cycle 0, 1, 2 after the start.
        for (int n = 0; n < 50; n++, FrameLoop.Step())
        {
            var shown = Shown(indicator.states);
            var state = shown.Count(s => s) == 1 ? System.Array.IndexOf(shown, true) : -1;
            if (states.Last() != state)
                states.Add(state);
        }
        Assert.Equal(new[] { -1, 0, 1, 2, 0, 1, 2, 0 }, states.Take(8));

        animation.Reset();
        indicator.show = false;
        FrameLoop.Run(0.5f);
        // After Reset, with the indicator hidden, it rests on its first state.
        Assert.Equal(new[] { true, false, false }, Shown(indicator.states));
    }

    [Fact]
    public void TabButtonViewsShowTheirButtonsStates()
    {
        var ui = Paused();
        var button = Add<UITabButton>("TextButton", ui);
        button.localPosition = new Vector3(-5, -2, 0);
        button.size = new Vector2(2, 1);
        button.elementDepth = 20;
        var view = Add<UITextButtonView>("View", button.transform);
        view.label = Add<UIText>("Label", view.transform);
        view.states = Views(view.transform, 3);
        view.hideTextOnDisable = true;
        button.view = view;
        button.show = true;
        ui.GetComponent<UIController>().AddListener(button);
        // The three state views followed by the label.
        var parts = view.states.Append(view.label).ToArray();
        Assert.Equal(new[] { true, false, false, true }, Shown(parts));

        // A touch starting on the button's screen position shows the pressed state.
        Demo.Touch(0, ui.GetComponent<UIController>().uiCamera.WorldToScreenPoint(button.position), TouchPhase.Began);
        Assert.Equal(new[] { false, true, false, true }, Shown(parts));
        button.disable = true;
        // A disabled button shows its third state and hides its label, since hideTextOnDisable is
        // set.
        Assert.Equal(new[] { false, false, true, false }, Shown(parts));
        button.disable = false;
        Assert.Equal(new[] { true, false, false, true }, Shown(parts));
        button.show = false;
        Assert.Equal(new[] { false, false, false, false }, Shown(parts));

        var tab = Add<UITabButton>("TabButton", ui);
        var tabView = Add<UITextTabButtonView>("View", tab.transform);
        var views = Views(tabView.transform, 3);
        tabView.normal = views[0];
        tabView.selected = views[1];
        tabView.disabled = views[2];
        tabView.textLabel = Add<UIText>("Label", tabView.transform);
        // The type argument lets UIView items and a UIText label share one UIElement array.
        parts = views.Append<UIElement>(tabView.textLabel).ToArray();
        tab.view = tabView;
        tab.show = true;
        Assert.Equal(new[] { true, false, false, true }, Shown(parts));
        tab.selected = true;
        Assert.Equal(new[] { false, true, false, true }, Shown(parts));
        tab.disable = true;
        // A disabled tab shows its disabled view and hides its label.
        Assert.Equal(new[] { false, false, true, false }, Shown(parts));
    }
}
