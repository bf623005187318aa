/*
 * After the base setup, attaches the unit's weapon at the root element's origin and makes this
 * component's transform the weapon's root.
 */
using UnityEngine;

public class UnitAirPlatform : UnitPlatform {

    #region Init

    public override void Init(Faction faction, Unit unit) {
        base.Init(faction, unit);
        UnitWeapon weapon = unit.weapon;
        weapon.parent = rootElement;
        weapon.localPosition = Vector3.zero;
        weapon.rootElement = goTransform;
    }

    #endregion
}
