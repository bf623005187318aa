/*
 * A touchable tab button that raises onClicked and passes its show, disabled and selected state on
 * to an optional view. It reacts only while shown, enabled and not selected. Hit testing uses a
 * rectangle of width and height equal to size, centred on the button's position. The button never
 * sets its own selection; onClicked listeners do that.
 */
using UnityEngine;
using System;

public class UITabButton : UIElement, UIEventListener {
    public UIButtonView view;
    public Vector2 size;
    bool isSelected;
    bool isDisabled;

    #region Params

    public event Action<UITabButton> onClicked;

    public override bool show {
        get {
            return base.show;
        }
        set {
            base.show = value;
            if (view != null) {
                    view.Show(value);
                }
            }
        }

    public bool disable {
        get {
            return isDisabled;
        }
        set {
            if (view != null) {
                view.Disable(value);
            }
            // The view is updated before the flag, but nothing here reads the flag in between.
            isDisabled = value;
        }
    }

    public bool selected {
        get {
            return isSelected;
        }
        set {
            if (view != null) {
                view.Select(value);
            }
            isSelected = value;
        }
    }

    Rect bound {
        get {
            Vector3 position = this.position;
            // For example, a position of (100,50) and a size of (40,20) give Rect(80,40,40,20).
            return new Rect(position.x - size.x / 2, position.y - size.y / 2, size.x, size.y);
        }
    }

    #endregion

    #region UI

    void OnDrawGizmos() {
        if (show == true) {
            Gizmos.color = Color.blue;
            Gizmos.DrawWireCube(position, new Vector3(size.x, size.y, 0));
        }
    }

    void OnClicked() {
        if (onClicked != null) {
            onClicked(this);
        }
    }

    #endregion

    #region UIEventListener

    /// <summary>
    /// Depth doubles as the listener's event order.
    /// </summary>
    public int order {
        get {
            return depth;
        }
    }

    public bool Contains(Ray ray) {
        // A selected tab ignores touches, so tapping the active tab does nothing.
        return isDisabled == false && isSelected == false && show == true && bound.Contains(ray.origin);
    }

    /// <summary>
    /// Only the Began phase is acted on; every phase reports true.
    /// </summary>
    public bool SetEvent(UITouch touch) {
        switch (touch.phase) {
            case TouchPhase.Began:
                if (view != null) {
                    view.Press(true);
                }
                OnClicked();
                break;
        }
        return true;
    }

    #endregion
}
