/*
 * Spawns one unit for the faction at this object's position and rotation. It then hits the unit so
 * its health drops to healthRate of full, selects it if asked, and orders an attack on target
 * either at once or after attackDelay. When lifeTime is positive, the unit explodes after that
 * many seconds.
 */
using UnityEngine;

public class DemoUnit : DemoElement
{
    public int weapon;
    public int platform;
    public Target target;

    public float healthRate = 1;

    public float lifeTime;
    public float attackDelay;

    public bool selected;

    Unit unit;

    public override void Init(Faction faction)
    {
        unit = faction.constructor.ConstructUnit(transform.position, transform.rotation, platform, weapon);
        // The damage is the missing share of health: with health 100 and healthRate 0.75, the hit
        // carries 100 × 0.25 = 25, and healthRate 1 sends a hit of 0.
        unit.Hit(new Damage(unit.health * (1f - healthRate), null));

        if (selected)
            unit.SetSelect(true);

        if(target != null)
        {
            if (attackDelay > 0f)
                Invoke("Attack", attackDelay);
            else
                Attack();
        }

        if(lifeTime > 0f)
        {
            Invoke("AutoDestroy", lifeTime);
        }
    }

    void AutoDestroy()
    {
        unit.Explose();
    }

    void Attack()
    {
        unit.Attack(target);
    }

    /// <summary>
    /// Editor marker showing a small blue cube at the spawn point and, when a target is set, a line
    /// to it.
    /// </summary>
    void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawCube(transform.position, Vector3.one * 0.25f);

        if(target != null)
            Gizmos.DrawLine(transform.position, target.position);
    }
}
