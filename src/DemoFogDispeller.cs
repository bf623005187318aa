/*
 * Registers with the fog of war at start. When dynamic, it reports its location on each fixed step
 * that Utils.IsRangeHigh flags against the last reported point, then stores the new point.
 */
using UnityEngine;

public class DemoFogDispeller : DefaultFogDispeller
{
    const float DELTA = 0.2f;
    
    public bool dynamic;

    Vector3 previousPosition;
    
    void OnEnable()
    {
        previousPosition = position;
    }

    void Start()
    {
        fogOfWar.AddDispeller(this);
    }

    void FixedUpdate()
    {
        if (dynamic && Utils.IsRangeHigh(previousPosition, position, DELTA))
        {
            fogOfWar.DispellerLocationUpdate(this);
            previousPosition = position;
        }
    }
}
