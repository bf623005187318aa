/*
 * Base for scripted demo pieces; the default Init ignores the faction.
 */
using UnityEngine;

public class DemoElement : MonoBehaviour
{
    public virtual void Init(Faction faction)
    {

    }
}
