using UnityEngine;

/// <summary>
/// Follows whether this object's position is out of the fog: at start and every DELAY ticks.
/// </summary>
public class DefaultFogTracker : AObject
{
    const int DELAY = 5;

    public bool visible { get; private set; }

    FogOfWar fogOfWar;

    void Start()
    {
        RandomizeTick(DELAY * 4);
        fogOfWar = FogOfWar.Find();
        OnVisiblityUpdated(fogOfWar.CheckVisibility(position));
    }

    void FixedUpdate()
    {
        if (GetTick(DELAY))
        {
            bool value = fogOfWar.CheckVisibility(position);
            if (value != visible)
            {
                OnVisiblityUpdated(value);
            }
        }
    }

    public virtual void OnVisiblityUpdated(bool value)
    {
        visible = value;
    }
}
