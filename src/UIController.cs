using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Hands the screen touches to the UI. Each new touch goes to the listener with the highest order
/// whose area the touch falls in, and its later phases go to that same listener.
/// </summary>
public class UIController : MonoBehaviour, UIEventSource {

    public Camera uiCamera;

    static UIController controllerReference;

    List<UIEventListener> listeners = new List<UIEventListener>();
    Dictionary<int, UIEventListener> touchListeners = new Dictionary<int, UIEventListener>();

    #region Init

    /// <summary>
    /// Returns the first element of type T under the UI, shown or hidden.
    /// </summary>
    public static T Find<T>() where T : Component {
        if (controllerReference == null) {
            controllerReference = FindObjectOfType<UIController>();
        }
        T[] items = controllerReference.GetComponentsInChildren<T>(true);
        return (items.Length > 0) ? items[0] : null;
    }

    void Awake() {
        controllerReference = this;
        listeners.AddRange(GetComponentsInChildren<UIEventListener>(true));
    }

    #endregion

    #region UIEventSource

    public void AddListener(UIEventListener listener) {
        if (listeners.Contains(listener) == false) {
            listeners.Add(listener);
        }
    }

    public void RemoveListener(UIEventListener listener) {
        listeners.Remove(listener);

        List<int> ids = new List<int>();
        foreach (KeyValuePair<int, UIEventListener> item in touchListeners) {
            if (item.Value == listener) {
                ids.Add(item.Key);
            }
        }
        foreach (int id in ids) {
            touchListeners.Remove(id);
        }
    }

    #endregion

    #region Touches

    void Update() {
        for (int i = 0; i < Input.touchCount; i++) {
            Touch touch = Input.GetTouch(i);
            SetEvent(new UITouch(touch.fingerId, touch.phase, touch.position));
        }
    }

    void SetEvent(UITouch touch) {
        if (touch.phase == TouchPhase.Began) {
            touchListeners.Remove(touch.id);

            Ray ray = uiCamera.ScreenPointToRay(touch.screenPosition);
            List<UIEventListener> sorted = new List<UIEventListener>(listeners);
            sorted.Sort((a, b) => b.order.CompareTo(a.order));

            // A listener that does not take the touch (SetEvent returns false) passes it on to the
            // next one below.
            foreach (UIEventListener listener in sorted) {
                if (listener.Contains(ray) == true && listener.SetEvent(touch) == true) {
                    touchListeners[touch.id] = listener;
                    break;
                }
            }
        } else {
            UIEventListener listener;
            if (touchListeners.TryGetValue(touch.id, out listener) == true) {
                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) {
                    touchListeners.Remove(touch.id);
                }
                listener.SetEvent(touch);
            }
        }
    }

    #endregion
}
