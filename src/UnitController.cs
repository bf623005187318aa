/*
 * Drives one unit through Hold, Follow, Attack and Defence states. FixedUpdate does the per-state
 * work: holding units walk back if they drift from their hold spot and shoot what enters range.
 * Following units shoot on the move, and attacking units close to range and fire. Defending units
 * chase their attacker only while leashed to the hold spot. Movement callbacks end a follow on
 * arrival and handle getting stuck. Weapons are driven by Aim, then Attack once aimed and ready,
 * then Release.
 */
using UnityEngine;

public class UnitController : AObject {
    private const float MIN_DISTANCE = 0.25f;
    /// <summary>
    /// When stuck within this distance of the destination, the unit gives up and holds.
    /// </summary>
    private const float STOPPING_DISTANCE = 2f;
    private const int DELAY = 5;
    /// <summary>
    /// Random.Range with ints excludes the maximum, so stuck units get priorities 55 to 64.
    /// </summary>
    private const int MIN_AVOIDANCE_PRIORITY = 55;
    private const int MAX_AVOIDANCE_PRIORITY = 65;

    public enum State { Hold, Follow, Attack, Defence }

    public Unit unit;
    public bool enableDefence;

    public State state;
    public float holdingDistance = 1f;
    public float defenceDistance = 1f;

    public Target target;

    public event System.Action<Unit, Target> onUnitAttacked;

    /// <summary>
    /// Captured by Hold; the return point for drift and the centre of the defence leash.
    /// </summary>
    private Vector3 holdPosition;

    void Start() {
        RandomizeTick(20);
        unit.movement.onDestinationReached += OnDestinationReached;
        unit.movement.onStuck += OnStuck;
        unit.onHit += OnUnitHit;
    }

    void OnUnitHit(Target target, Damage damage) {
        if (enableDefence) {
            // Only holding units react to hits; the event fires even if the weapon cannot hit the
            // attacker.
            if (state == State.Hold) {
                Defence(damage.source);
                if (onUnitAttacked != null) {
                    onUnitAttacked.Invoke(unit, damage.source);
                }
            }
        }
    }

    void OnStuck(Movement movement) {
        // A unit still at its moving priority gets a random one to unjam; otherwise, if it is near
        // the destination, it stops.
        if (movement.navMeshAgent.avoidancePriority == movement.movingAvoidancePriority) {
            movement.SetAvoidancePriotity(Random.Range(MIN_AVOIDANCE_PRIORITY, MAX_AVOIDANCE_PRIORITY), 90f);
        } else if (Utils.IsRangeLow(movement.destination, movement.position, STOPPING_DISTANCE)) {
            Hold();
        }
    }

    void OnDestinationReached(Movement movement) {
        if (state == State.Follow) {
            Hold();
        }
    }

    public void Init() {
        target = null;
        Hold();
    }

    public void Hold() {
        state = State.Hold;
        unit.movement.Stop(false);
        holdPosition = unit.position;
    }

    /// <summary>
    /// Leaves target as is, so auto-attack continues while moving.
    /// </summary>
    public void Follow(Vector3 point) {
        state = State.Follow;
        unit.movement.MoveTo(point);
    }

    /// <summary>
    /// A target the weapon can't hit is approached instead: for example, range 10 and bound 2 give
    /// a point 8 from the target on the unit's side. If the unit is already within range, it holds.
    /// </summary>
    public void Attack(Target target) {
        if (unit.weapon.CheckTarget(target)) {
            this.target = target;
            state = State.Attack;
        } else {
            if (Utils.IsDistanceLow(target.position, unit.position, unit.weapon.range)) {
                Hold();
            } else {
                var distance = unit.weapon.range - target.bound;
                var point = target.position + (unit.position - target.position).normalized * distance;
                Follow(point);
            }
        }
    }

    public void Shift(Vector3 point) {
        unit.movement.MoveTo(point);
    }

    public void Defence(Target target) {
        if (unit.weapon.CheckTarget(target)) {
            this.target = target;
            state = State.Defence;
        }
    }

    void FixedUpdate() {
        switch (state) {
            case State.Hold:
                if (GetTick(DELAY)) {
                    // Walking back switches to Follow; arrival calls Hold, which re-captures the
                    // hold spot.
                    if (!unit.movement.isMoving && Utils.IsRangeHigh(holdPosition, position, holdingDistance)) {
                        Follow(holdPosition);
                    }
                    target = FindTarget();
                }
                UpdateAutoAttackBehaviour();
                break;
            case State.Follow:
                if (GetTick(DELAY)) {
                    target = FindTarget();
                }
                UpdateAutoAttackBehaviour();
                break;
            case State.Attack:
                if (target.alive) {
                    var distance = unit.weapon.range - target.bound;
                    if (Utils.IsRangeHigh(unit.position, target.position, distance)) {
                        var point = target.position + (unit.position - target.position).normalized * distance;
                        // Re-issuing MoveTo only when the approach point shifts more than
                        // MIN_DISTANCE avoids repathing every step.
                        if (Utils.IsRangeHigh(unit.movement.destination, point, MIN_DISTANCE)) {
                            unit.movement.MoveTo(point);
                        }
                    }

                    if (Utils.IsRangeLow(unit.position, target.position, unit.weapon.range)) {
                        unit.weapon.Aim(target);
                        if (unit.weapon.aimed && unit.weapon.ready) {
                            unit.weapon.Attack(target);
                        }
                    } else {
                        unit.weapon.Release();
                    }
                } else {
                    // Dead target: stop aiming and hold where the unit stands.
                    unit.weapon.Release();
                    target = null;
                    Hold();
                }
                break;
            case State.Defence:
                // Straying beyond defenceDistance from the hold spot, or losing the target, sends
                // the unit back.
                if (target != null && target.alive && Utils.IsRangeLow(unit.position, holdPosition, defenceDistance)) {
                    var distance = unit.weapon.range - target.bound;
                    if (Utils.IsRangeHigh(unit.position, target.position, distance)) {
                        unit.movement.MoveTo(target.position + (unit.position - target.position).normalized * distance);
                    }
                    if (Utils.IsRangeLow(unit.position, target.position, unit.weapon.range)) {
                        unit.weapon.Aim(target);
                        if (unit.weapon.aimed && unit.weapon.ready) {
                            unit.weapon.Attack(target);
                        }
                    } else {
                        unit.weapon.Release();
                    }
                } else {
                    target = null;
                    unit.weapon.Release();
                    Follow(holdPosition);
                }
                break;
        }
    }

    /// <summary>
    /// Never moves the unit: it fires only at a target already in range and drops it once dead or
    /// out of range.
    /// </summary>
    void UpdateAutoAttackBehaviour() {
        if (target != null) {
            if (target.alive && Utils.IsRangeLow(target.position, unit.position, unit.weapon.range)) {
                unit.weapon.Aim(target);
                if (unit.weapon.aimed && unit.weapon.ready) {
                    unit.weapon.Attack(target);
                }
            } else {
                unit.weapon.Release();
                target = null;
            }
        }
    }

    /// <summary>
    /// Keeps the current target unless an in-range candidate has strictly higher priority; with no
    /// current target, -1 lets any priority win. Ties keep the earlier one. The current target
    /// isn't range-checked here; UpdateAutoAttackBehaviour does that.
    /// </summary>
    private Target FindTarget() {
        Target bestTarget = target;
        int priority = bestTarget != null ? bestTarget.attackPriority : -1;
        UnitWeapon weapon = unit.weapon;
        var targets = unit.faction.targets;
        for (int i = 0; i < targets.Count; ++i) {
            var candidate = targets[i];
            if (weapon.CheckTarget(candidate)) {
                if (Utils.IsRangeLow(candidate.position, unit.position, weapon.range)) {
                    if (candidate.attackPriority > priority) {
                        priority = candidate.attackPriority;
                        bestTarget = candidate;
                    }
                }
            }
        }
        return bestTarget;
    }
}
