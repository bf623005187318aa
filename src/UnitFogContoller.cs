/*
 * Registers this component with the fog of war as a dispeller on start.
 */
using UnityEngine;

public class UnitFogContoller : DefaultFogDispeller {
    public Unit unit;

    void Start() {
        fogOfWar.AddDispeller(this);
    }
}
