using UnityEngine;

/// <summary>
/// Fog dispeller at this object's position. Subclasses add it to the fog of war.
/// </summary>
public class DefaultFogDispeller : AObject, FogDispeller {
    public float range = 10f;

    private FogOfWar fogOfWarReference;

    protected FogOfWar fogOfWar {
        get {
            if (fogOfWarReference == null) {
                fogOfWarReference = FogOfWar.Find();
            }
            return fogOfWarReference;
        }
    }

    public float GetRange() {
        return range;
    }

    public Vector3 GetPosition() {
        return position;
    }
}
