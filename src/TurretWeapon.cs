/*
 * Turret weapon that turns a root transform toward its target about the vertical axis, tracks
 * reload time, and queues hits on a HitController. Turret calls Aim or Release, reads aimed and
 * ready, and then calls Attack. LateUpdate advances reload and rotation with scaled time. The
 * pooled object's state resets in OnEnable.
 */
using UnityEngine;

public class TurretWeapon : AObject {
	public enum Type {
		AntiGround,
		AntiAir,
		Universal
	};


	/// <summary>
	/// For example, damage 30 with cooldown 2 gives 15.
	/// </summary>
	public float dps {  get { return damage / cooldown; } }
	public virtual bool ready { get { return reloadTimer <= 0f; } }

	public virtual bool aimed { get; protected set; }
	public Type type;
	public float range;
	public float cooldown;
	public float damage;
	public float rotateSpeed;
	public float attackAngle;
	public Transform rootElement;
	public FireAnimation fireAnimation;

	protected Target target;
	protected float reloadTimer;
	protected HitController hitController;

	private Turret turret;


	/// <summary>
	/// This decides which target types the weapon may select, and Turret uses the same types for
	/// its DPS values.
	/// </summary>
	public bool CheckTarget (Target.Type targetType) {
		switch (type) {
			case Type.Universal		:	return true;
			case Type.AntiGround	:	return targetType == Target.Type.Ground;
			case Type.AntiAir		:	return targetType == Target.Type.Air;

			default	:	return false;
		}
	}

	public bool CheckTarget (Target target) {
		return CheckTarget(target.type);
	}


	private void OnEnable () {
		target = null;
		reloadTimer = 0f;
	}

	private void Start () {
		hitController = HitController.Find();
	}


	public void Init (Turret turret) {
		this.turret = turret;
	}


	public void Attack (Target target) {
		// When the turret is hidden, no animation is played and the full damage is queued with no
		// delay.
		if (turret.visible) {

			if (fireAnimation.isMultiFire) {
				var intervals = fireAnimation.MultiFire(target);
				var count = intervals.Length;
				// Multi-fire splits the damage evenly over the animation's shots. For example, 30
				// damage over 3 intervals queues three hits of 10, each with its own delay.
				var splitDamage = damage / count;

				for (int i = 0; i < count; i++)
					hitController.Add(target, splitDamage, intervals[i], turret);
			} else {
				var hitDelay = fireAnimation.Fire(target);
				hitController.Add(target, damage, hitDelay, turret);
			}

		} else
			hitController.Add(target, damage, 0f, turret);

		reloadTimer = cooldown;
	}

	public void Aim (Target target) {
		this.target = target;
	}

	public void Release () {
		target = null;
	}

	private void LateUpdate () {
		var deltaTime = Time.deltaTime;

		// A zero delta time, as when the game is paused, freezes both reload and turning.
		if (deltaTime > 0f) {
			if (reloadTimer > 0f)
				reloadTimer -= deltaTime;

			if (target != null) {
				var lookDirection = target.pivot - rootElement.position;
				// Flattening y limits the turn to yaw.
				lookDirection.y = 0f;

				var rootRotation = rootElement.rotation;
				var targetRotation = Quaternion.LookRotation(lookDirection, rootElement.up);

				var rotateAngle = Quaternion.Angle(rootRotation, targetRotation);
				// Dividing the angle step by the remaining angle gives a fixed turn rate in
				// degrees per second. For example, at 90 degrees per second, a 0.02 s step and a
				// 45 degree gap give 1.8 / 45 = 0.04. A fraction of 1 or more makes Lerp reach the
				// target.
				var turnFraction = (rotateSpeed * deltaTime) / rotateAngle;
				rootElement.rotation = Quaternion.Lerp(rootRotation, targetRotation, turnFraction);

				// Firing is allowed within attackAngle of the facing, even before the turn is
				// complete.
				aimed = rotateAngle <= attackAngle;
			} else
				aimed = false;
		}
	}

	private void OnDrawGizmosSelected () {
		if (target != null) {
			Gizmos.color = Color.red;
			Gizmos.DrawLine(rootElement.position, target.pivot);
		}
	}
}
