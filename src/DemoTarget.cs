/*
 * A target whose Hit override discards every damage passed to it.
 */
using UnityEngine;

public class DemoTarget : Target
{
    public override void Hit(Damage damage)
    {
        
    }
}
