/*
 * Platform part that combines its stats with the unit's weapon to set the unit's supply, health,
 * speed and movement type. It also parents the weapon to the root element and keeps armour in step
 * with the faction's armour upgrades. The unit's weapon must exist before Init runs. LateUpdate
 * drives the optional animation after all Update calls in the frame. Remove releases the animation
 * and unsubscribes before pooling.
 */
using System;
using UnityEngine;

public class UnitPlatform : UnitComponent {

	const float ARMOR_PER_UPGRADE = 0.1f;

	public Transform rootElement;

	public UnitWeapon[] weapons;
	public Target.Type type;
	public bool jumping;
	public Vector3 center;
	public UnitComponentAnimation platformAnimation;

	#region Init

	public override void Init(Faction faction, Unit unit) {
		base.Init(faction, unit);
		// For example, a weapon supply of 1.4 plus a platform supply of 2.3 gives 3.7, which
		// rounds to 4.
		unit.supply = Mathf.RoundToInt(unit.weapon.supply + supply);
		unit.health = unit.weapon.health + health;
		unit.movement.SetType(type, jumping);
		unit.movement.SetSpeed(speed + unit.weapon.speed);
		unit.center = center;
		unit.type = type;

		unit.weapon.parent = rootElement;

		// Armour grows by 0.1 per level, so level 3 gives 0.3; the handler below reapplies this on
		// each upgrade.
		unit.armor = ARMOR_PER_UPGRADE * faction.upgradesController.armorsUpgrade.level;
		faction.upgradesController.onArmorUpgraded += OnArmorUpgraded;

		if (platformAnimation != null) {
			platformAnimation.Init(this);
		}
	}
	void OnArmorUpgraded(UpgradesController controller, UpgradesController.Upgrade upgrade) {
		unit.armor = ARMOR_PER_UPGRADE * upgrade.level;
	}

	#endregion

	#region MonoBehaviour

	void LateUpdate() {
		if (platformAnimation != null) {
			platformAnimation.UpdateAnimation(Time.deltaTime, visible);
		}
	}

	#endregion

	#region Deinit

	public override void Remove() {
		if (platformAnimation != null) {
			platformAnimation.Release();
		}
		// Without this, a pooled platform would keep changing a former unit's armour.
		unit.faction.upgradesController.onArmorUpgraded -= OnArmorUpgraded;
		base.Remove();
	}

	#endregion
}
