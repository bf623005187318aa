/*
 * Base for platform animations, with empty virtual hooks: Init, Play, per-frame UpdateAnimation
 * and Release for cleanup.
 */
using UnityEngine;

public class UnitComponentAnimation : AObject {
    
    public virtual void Init(UnitComponent component) { }

    public virtual void Play(bool visible = true) { }

    public virtual void UpdateAnimation(float deltaTime, bool visible = true) { }

    public virtual void Release() { }
}
