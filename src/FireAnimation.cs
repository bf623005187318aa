/*
 * Base shot animation whose defaults do nothing: single fire returns zero time, multi-fire returns
 * null, and isMultiFire is false.
 */
using UnityEngine;

public class FireAnimation : AObject {

    public virtual bool isMultiFire {
        get {
            return false;
        }
    }

    public virtual float Fire(Target target) {
        return 0;
    }

    public virtual float[] MultiFire(Target target) {
        return null;
    }

    public virtual void Release() { }
}
