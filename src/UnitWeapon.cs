/*
 * Models a unit's weapon: which target types it can hit, its reload, its turret aim and its
 * damage. The controller calls Aim, waits for aimed and ready, calls Attack, then Release. Attack
 * queues damage with the hit controller, delayed by the fire animation when visible, and restarts
 * the reload timer. LateUpdate counts the timer down and turns the root toward the target or back
 * to rest. Upgrade levels follow faction events between Init and Remove.
 */
using UnityEngine;

public class UnitWeapon : UnitComponent {
    /// <summary>
    /// Each upgrade level adds 10% of base damage: 20 damage at level 3 becomes 20 + 20 * 3 * 0.1 =
    /// 26.
    /// </summary>
    private const float DAMAGE_PER_UPGRADE = 0.1f;

    public enum Type { AntiGround, AntiAir, Universal }

    public Type type;

    // PROPERTIES.
    public float range;
    public float cooldown;
    public float damage;
    public float rotateSpeed;
    public float attackAngle;

    public int upgradeLevel;

    /// <summary>
    /// Base damage over cooldown, ignoring upgrades: 20 every 2 s gives 10.
    /// </summary>
    public float dps { get { return damage / cooldown; } }

    public virtual bool ready { get { return reloadTimer <= 0f; } }
    public virtual bool aimed { get; protected set; }

    // REFERENCES.
    public Transform rootElement;
    public FireAnimation fireAnimation;

    protected Target target;
    protected float reloadTimer;

    protected HitController hitController;

    public bool CheckTarget(Target.Type targetType) {
        switch(type) {
            case Type.Universal: return true;
            case Type.AntiGround: return targetType == Target.Type.Ground;
            case Type.AntiAir: return targetType == Target.Type.Air;
        }
        return false;
    }

    public bool CheckTarget(Target target) {
        return CheckTarget(target.type);   
    }

    void Start() {
        hitController = HitController.Find();
    }

    public override void Init(Faction faction, Unit unit) {
        target = null;
        rootElement.localRotation = Quaternion.identity;
        reloadTimer = 0f;
        upgradeLevel = faction.upgradesController.weaponsUpgrade.level;
        faction.upgradesController.onWeaponUpgraded += OnWeaponUpgraded;
        base.Init(faction, unit);
    }

    public override void Remove() {
        fireAnimation.Release();
        unit.faction.upgradesController.onWeaponUpgraded -= OnWeaponUpgraded;
        base.Remove();
    }

    private void OnWeaponUpgraded(UpgradesController controller, UpgradesController.Upgrade upgrade) {
        upgradeLevel = upgrade.level;
    }

    public void Attack(Target target) {
        var currentDamage = damage + damage * upgradeLevel * DAMAGE_PER_UPGRADE;
        if (visible) {
            if (fireAnimation.isMultiFire) {
                var delays = fireAnimation.MultiFire(target);
                // Shots split damage evenly: 26 over 4 delays is 6.5 per hit.
                var damageChunk = currentDamage / delays.Length;
                for (int i = 0; i < delays.Length; ++i) {
                    hitController.Add(target, damageChunk, delays[i], unit);
                }
            } else {
                var hitDelay = fireAnimation.Fire(target);
                hitController.Add(target, currentDamage, hitDelay, unit);
            }
        } else {
            // Hidden weapons skip the animation and land damage with no delay.
            hitController.Add(target, currentDamage, 0f, unit);
        }

        reloadTimer = cooldown;
    }

    public void Aim(Target target) {
        this.target = target;
    }

    public void Release() {
        target = null;
    }

    void LateUpdate() {
        var deltaTime = Time.deltaTime;
        // Skips paused frames, leaving reload and aim unchanged.
        if (deltaTime <= 0f)
            return;
        if (reloadTimer > 0f) {
            reloadTimer -= deltaTime;
        }
        if (target != null) {
            var direction = target.pivot - rootElement.position;
            // Flattened so the root turns only around the vertical.
            direction.y = 0f;
            var lookRotation = Quaternion.LookRotation(direction, rootElement.up);
            var angle = Quaternion.Angle(rootElement.rotation, lookRotation);
            // Turns rotateSpeed degrees per second as a fraction of the remaining angle: 180
            // deg/s, 0.02 s and 36 degrees give 0.1. Lerp clamps overshoot to 1.
            var turnFraction = rotateSpeed * deltaTime / angle;
            rootElement.rotation = Quaternion.Lerp(rootElement.rotation, lookRotation, turnFraction);
            // Aimed is judged on the angle before this frame's turn.
            aimed = angle <= attackAngle;
        } else if (rootElement.localRotation != Quaternion.identity) {
            var angle = Quaternion.Angle(rootElement.localRotation, Quaternion.identity);
            var turnFraction = rotateSpeed * deltaTime / angle;
            rootElement.localRotation = Quaternion.Lerp(rootElement.localRotation, Quaternion.identity, turnFraction);
            aimed = false;
        }
    }

    void OnDrawGizmosSelected() {
        if (target != null) {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(rootElement.position, target.pivot);
        }
    }
}
