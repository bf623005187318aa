/*
 * Assembles a unit from its weapon, platform and controllers, and routes commands, damage,
 * visibility and teardown to them. Init sets up the platform and weapon before its own
 * Init(faction), then the controller, fog and minimap. It gives player units a status bar and
 * movement rights. Combat stats come from the weapon, with damage split into air and ground by
 * weapon type.
 */
using System.Collections.Generic;
using UnityEngine;

public class Unit : Target {
    public UnitWeapon weapon;
    public UnitPlatform platform;
    public Movement movement;
    public UnitController controller;
    public StatusBar statusBarPrefab;
    public UnitMiniMapView miniMapView;
    public UnitExplosionEffect explosionEffect;
    public TargetFogController fogController;
    public int supply;
    public Vector3 center;

    private StatusBar statusBar;

    public int mark { get; set; }

    public override float attackRange { get { return weapon != null ? weapon.range : base.attackRange; } }
    /// <summary>
    /// Only anti-air or universal weapons count; an anti-ground weapon gives 0 here, and groundDPS
    /// mirrors this.
    /// </summary>
    public override float airDPS { get { return weapon != null && (weapon.type == UnitWeapon.Type.AntiAir || weapon.type == UnitWeapon.Type.Universal) ? weapon.dps : 0f; } }
    public override float groundDPS { get { return weapon != null && (weapon.type == UnitWeapon.Type.AntiGround || weapon.type == UnitWeapon.Type.Universal) ? weapon.dps : 0f; } }
    public override Vector3 pivot { get { return base.pivot + center; } }

    /// <summary>
    /// Orders units by squared distance to point, nearest first; squaring keeps the order without a
    /// square root.
    /// </summary>
    public class DistanceComparer : Comparer<Unit> {
        public Vector3 point;

        public DistanceComparer() {
            point = Vector3.zero;
        }

        public DistanceComparer(Vector3 point) {
            this.point = point;
        }

        public override int Compare(Unit a, Unit b) {
            var distanceA = (a.position - point).sqrMagnitude;
            var distanceB = (b.position - point).sqrMagnitude;
            // Units 3 and 4 away give 9 and 16, so a sorts before b (-1).
            return distanceA == distanceB ? 0 : distanceA < distanceB ? -1 : 1;
        }
    }

    public void Init(Faction faction, UnitPlatform platform, UnitWeapon weapon) {
        this.platform = platform;
        this.weapon = weapon;

        mark = 0;
        supply = 0;

        platform.Init(faction, this);
        weapon.Init(faction, this);
        Init(faction);

        controller.Init();

        fogController.Init(faction.ally);

        miniMapView.SetColorScheme(faction.colorSchemeId);

        // Only player-faction units get a status bar and may be moved.
        if (faction.player) {
            statusBar = statusBarPrefab.Instantiate(goTransform);
            statusBar.localPosition = center;
            statusBar.SetStatus(heathRate);
            movable = true;
        } else {
            movable = false;
        }
    }

    /// <summary>
    /// Visibility is pushed to the weapon, platform and minimap marker along with the unit.
    /// </summary>
    public override void SetVisible(bool value) {
        base.SetVisible(value);
        weapon.SetVisible(value);
        platform.SetVisible(value);
        miniMapView.SetVisible(value);
    }

    public void MoveTo(Vector3 point) {
        controller.Follow(point);
    }

    public void Attack(Target target) {
        controller.Attack(target);
    }

    public void Shift(Vector3 point) {
        controller.Shift(point);
    }

    public void Hold() {
        controller.Hold();
    }

    public override void SetSelect(bool value) {
        if (statusBar != null) {
            statusBar.selected = value;
        }
    }

    public override void Hit(Damage damage) {
        base.Hit(damage);
        if (statusBar != null) {
            statusBar.SetStatus(heathRate);
        }
    }

    /// <summary>
    /// The effect is spawned only for visible units; destruction happens either way.
    /// </summary>
    public override void Explose() {
        if (visible) {
            explosionEffect.Instantiate(this);
        }
        Destroy();
    }

    /// <summary>
    /// Tears down the status bar, movement and both parts before removing the unit itself.
    /// </summary>
    public override void Destroy() {
        base.Destroy();
        if (statusBar != null) {
            statusBar.Remove();
            statusBar = null;
        }
        movement.Stop(true);
        platform.Remove();
        weapon.Remove();
        Remove();
    }
}
