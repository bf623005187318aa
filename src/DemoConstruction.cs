/*
 * Builds one structure on the given platform for a faction through its constructor, either at once
 * or after delay seconds. When lifeTime is positive, the structure explodes that many seconds
 * after it is built.
 */
using UnityEngine;

public class DemoConstruction : DemoElement
{
    public Platform platform;

    public bool forced;

    public int structureIndex;

    public float delay;
    public float lifeTime;

    Faction faction;
    Structure structure;

    public override void Init(Faction faction)
    {
        if (delay > 0f)
        {
            // The faction is stored only on the delayed path, because DelayedInit is reached
            // through Invoke and has no argument to receive it.
            this.faction = faction;
            Invoke("DelayedInit", delay);
        }
        else
        {
            structure = faction.constructor.ConstructStructure(platform, structureIndex, forced);

            if (lifeTime > 0f)
                Invoke("AutoDestroy", lifeTime);
        }
    }

    void DelayedInit()
    {
        structure = faction.constructor.ConstructStructure(platform, structureIndex, forced);

        if (lifeTime > 0f)
            Invoke("AutoDestroy", lifeTime);
    }

    void AutoDestroy()
    {
        structure.Explose();
    }
}
