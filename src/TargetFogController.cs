/*
 * Links a target's visibility to the fog of war. Allied targets are shown and can register as
 * dispellers; when dynamic, they report moves beyond a small threshold. Other targets poll the fog
 * on a tick and switch their visibility only on change. Init must run to pick the side, and Start
 * hooks destruction so an ally is taken out of the fog.
 */
using UnityEngine;

// Объект, который вмешивается в туман войны.
public class TargetFogController : AObject, FogDispeller {
    private const float DELTA = 0.2f;
    /// <summary>
    /// Enemy polling period in ticks; Start spreads tick phases over DELAY * 4 = 20.
    /// </summary>
    private const int DELAY = 5;

    public Target target;

    public bool fogDispeller = true;// Позволяем устранять туман?
    public float dispellRange = 10f;// Радиус устранения тумана.
    public bool dynamic = true;// Динамический диспеллер? 

    private bool ally;
    private bool visibility;
    /// <summary>
    /// Last position reported to the fog; kept only for dynamic allied dispellers.
    /// </summary>
    private Vector3 previousPosition;

    private FogOfWar fogOfWarReference;

    protected FogOfWar fogOfWar {
        get {
            if (fogOfWarReference == null) {
                fogOfWarReference = FogOfWar.Find();
            }
            return fogOfWarReference;
        }
    }

    void Start() {
        target.onDestroyed += OnTargetDestroyed;
        RandomizeTick(DELAY * 4);
    }

    /// <summary>
    /// Until this runs, ally is false, so FixedUpdate polls the fog as it would for an enemy.
    /// </summary>
    public virtual void Init(bool ally) {
        this.ally = ally;
        if (ally) {
            target.SetVisible(true);
            // Указываем, что этот юнит будет устранять туман.
            if (fogDispeller) {
                fogOfWar.AddDispeller(this);
                if (dynamic) {
                    previousPosition = position;
                }
            }
        } else {
            visibility = fogOfWar.CheckVisibility(target.position, 0f);
            target.SetVisible(visibility);
        }
    }

    void FixedUpdate() {
        if (ally) {
            if (fogDispeller && dynamic) {
                if (Utils.IsRangeHigh(previousPosition, position, DELTA)) {
                    fogOfWar.DispellerLocationUpdate(this);
                    previousPosition = position;
                }
            }
        } else if (GetTick(DELAY)) {
            var value = fogOfWar.CheckVisibility(target.position, 0f);
            // Only a change reaches SetVisible, so the target is updated once per transition.
            if (value != visibility) {
                visibility = !visibility;
                target.SetVisible(visibility);
            }
        }
    }

    void OnTargetDestroyed(Target destroyedTarget) {
        if (ally) {
            fogOfWar.RemoveDispeller(this);
        }
    }

    public float GetRange() {
        return dispellRange;
    }

    public Vector3 GetPosition() {
        return position;
    }

    void OnDrawGizmosSelected() {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(position, dispellRange);
    }
}
