/*
 * Defensive structure that, once built, fights automatically with the TurretWeapon found on its
 * view. Every DELAY ticks it picks a target from faction.targets. On each physics step it aims at
 * that target and fires when the weapon reports it is aimed and reloaded. The target is dropped
 * when it dies or leaves range. The DPS properties report the weapon's rate only for the target
 * types it can hit, and only after construction is complete.
 */
using UnityEngine;

public class Turret : Structure {
	private const int DELAY = 5;

	public override float attackRange {
		get { return weapon == null ? base.attackRange : weapon.range; }
	}

	public override float airDPS {
		get {
			if (ready && weapon != null)
				if (weapon.type == TurretWeapon.Type.AntiAir || weapon.type == TurretWeapon.Type.Universal)
					return weapon.dps;

			return 0f;
		}
	}

	public override float groundDPS {
		get {
			if (ready && weapon != null)
				if (weapon.type == TurretWeapon.Type.AntiGround || weapon.type == TurretWeapon.Type.Universal)
					return weapon.dps;

			return 0f;
		}
	}

	private TurretWeapon weapon;
	private Target target;


	public override void Init (Faction faction) {
		base.Init(faction);

		target = null;
	}


	protected override void OnConstructionCompleted () {
		base.OnConstructionCompleted();

		// The weapon is fetched here because the built view exists only now. The attack code runs
		// only when ready, so the weapon is set before use.
		weapon = view.GetComponent<TurretWeapon>();
		weapon.Init(this);
	}

	private void FixedUpdate () {
		if (ready) {

			if (GetTick(DELAY))
				target = FindTarget();

			UpdateAutoAttackBehaviour();

		}
	}

	private void UpdateAutoAttackBehaviour () {
		if (target != null) {

			// Out of range or dead releases the weapon, so it stops turning until a new target is
			// chosen.
			if (target.alive && Utils.IsRangeLow(target.position, position, weapon.range)) {
				weapon.Aim(target);

				if (weapon.aimed && weapon.ready)
					weapon.Attack(target);
			} else {
				weapon.Release();
				target = null;
			}

		}
	}

	private Target FindTarget () {
		var currentTarget = target;
		// The current target's priority is the bar to beat, so the turret switches only to a
		// strictly higher priority. With no target, -1 lets any priority of 0 or more win. Ties
		// keep the first candidate found.
		var maxAttackPriority = currentTarget == null ? -1 : currentTarget.attackPriority;
		var targets = faction.targets;

		for (int i = 0; i < targets.Count; i++) {
			var element = targets[i];

			if (weapon.CheckTarget(element) && Utils.IsRangeLow(element.position, position, weapon.range) && element.attackPriority > maxAttackPriority) {
				maxAttackPriority = element.attackPriority;
				currentTarget = element;
			}
		}

		return currentTarget;
	}
}
