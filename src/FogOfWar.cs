using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the allied fog dispellers with the positions they last reported. A point is visible when
/// it lies within some dispeller's range on the map plane.
/// </summary>
public class FogOfWar : MonoBehaviour {
    private static FogOfWar fogOfWarReference;

    private Dictionary<FogDispeller, Vector3> dispellers = new Dictionary<FogDispeller, Vector3>();

    public static FogOfWar Find() {
        if (fogOfWarReference == null) {
            fogOfWarReference = FindObjectOfType<FogOfWar>();
        }
        return fogOfWarReference;
    }

    public void AddDispeller(FogDispeller dispeller) {
        dispellers[dispeller] = dispeller.GetPosition();
    }

    public void RemoveDispeller(FogDispeller dispeller) {
        dispellers.Remove(dispeller);
    }

    public void DispellerLocationUpdate(FogDispeller dispeller) {
        if (dispellers.ContainsKey(dispeller)) {
            dispellers[dispeller] = dispeller.GetPosition();
        }
    }

    public bool CheckVisibility(Vector3 point, float range = 0) {
        foreach (var pair in dispellers) {
            if (Utils.IsRangeLow(point, pair.Value, pair.Key.GetRange() + range)) {
                return true;
            }
        }
        return false;
    }
}
