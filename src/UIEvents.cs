/*
 * Lets listeners hit-test a ray and take touches, and lets sources register or drop them.
 */
using UnityEngine;

public interface UIEventListener {
    int order { get; }
    bool Contains(Ray ray);
    bool SetEvent(UITouch touch);
}

public interface UIEventSource {
    void AddListener(UIEventListener listener);
    void RemoveListener(UIEventListener listener);
}
