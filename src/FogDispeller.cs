/*
 * Contract for fog-clearing objects: a world position and clearing radius.
 */
using UnityEngine;

public interface FogDispeller {
    Vector3 GetPosition();
    float GetRange();
}
