/*
 * Checks weapon fire animations, particle counts in the effects library and pooled explosion
 * effects in the started demo scene. Count reads one effect type's live particle count. Attacker
 * builds a player unit that is ordered onto the demo target. Each test advances FrameLoop and
 * inspects animated elements, audio sources and which effect objects are still active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Particles, fire animations and pooled explosion effects in the demo scene.
/// </summary>
public class EffectsTests
{
    /// <summary>
    /// Indexes systems by the enum's integer value, so the systems array must follow EffectType's
    /// order.
    /// </summary>
    static int Count(EffectsLibrary.EffectType type) => EffectsLibrary.Find().systems[(int)type].particleCount;

    /// <summary>
    /// A player unit of the ground platform with the given weapon, attacking the demo target.
    /// </summary>
    static Unit Attacker(int weapon)
    {
        // Ground platform 0 with the requested weapon, placed at (10.5, 0, 10).
        var unit = Demo.player.constructor.ConstructUnit(new Vector3(10.5f, 0, 10), Quaternion.identity, 0, weapon);
        unit.Attack(Object.FindObjectOfType<DemoTarget>());
        return unit;
    }

    [Fact]
    public void GunnerFiresItsMachineGunWithGlowTracerAndSound()
    {
        Demo.Start();
        // The unit nearest (9, 9) is the scenario's gunner, and its weapon's animation must be a
        // machine gun one for the cast to succeed.
        var fire = (MGunFireAnimation)Demo.UnitNear(Demo.player, 9, 9).weapon.fireAnimation;

        // Up to three seconds for the first glow particle to appear; in the same frame exactly one
        // tracer must exist.
        Demo.RunUntil(() => Count(EffectsLibrary.EffectType.Glow) > 0, 3);
        Assert.Equal(1, Count(EffectsLibrary.EffectType.Tracer));
        var sound = fire.audioSources[0];
        // The shot's sound must be playing a clip named after the machine gun, with pitch between
        // 0.8 and 1.2.
        Assert.True(sound.isPlaying && sound.clip.name.StartsWith("MGun") && sound.pitch >= 0.8f && sound.pitch <= 1.2f);
        FrameLoop.Run(0.1f);
        // A tenth of a second later, the first animated element has turned more than a degree from
        // rest.
        Assert.True(Quaternion.Angle(Quaternion.identity, fire.animatedElements[0].localRotation) > 1);
    }

    [Fact]
    public void CannonFiresFlashAndShellAndItsBarrelsRecoilBackInPlace()
    {
        Demo.Start();
        var cannon = Attacker(1);
        var fire = (CannonFireAnimation)cannon.weapon.fireAnimation;
        var root = cannon.weapon.rootElement;
        // Barrel positions are taken in the weapon root's local space, so that turning the unit
        // does not count as recoil.
        var places = fire.animatedElements.Select(b => root.InverseTransformPoint(b.position)).ToArray();

        Demo.RunUntil(() => Count(EffectsLibrary.EffectType.Flash) > 0, 3);
        Assert.Equal(1, Count(EffectsLibrary.EffectType.Shell));
        Assert.True(fire.audioSources[0].isPlaying && fire.audioSources[0].clip.name.StartsWith("Cannon"));
        // On the frame of the flash, the barrel that moved furthest has recoiled between 0.1 and
        // 0.2.
        Assert.InRange(fire.animatedElements.Select((b, n) => Vector3.Distance(places[n], root.InverseTransformPoint(b.position))).Max(), 0.1f, 0.2f);

        // After 0.4 seconds every barrel is back within 1e-3 of its starting place.
        FrameLoop.Run(0.4f);
        for (int n = 0; n < places.Length; n++)
            Demo.Near(places[n], root.InverseTransformPoint(fire.animatedElements[n].position));
    }

    [Fact]
    public void RocketsFlyABezierToTheTargetExplodeAndReturnToThePool()
    {
        Demo.Start();
        var target = Object.FindObjectOfType<DemoTarget>();
        Attacker(2);
        RocketAnimation rocket = null;
        // The assignment inside the lambda keeps the first rocket found, with a three-second
        // limit.
        Demo.RunUntil(() => (rocket = Object.FindObjectOfType<RocketAnimation>()) != null, 3);
        var path = new List<Vector3>();
        // Samples the rocket once per frame until it is deactivated, capped at 100 samples.
        for (int n = 0; n < 100 && rocket.gameObject.activeSelf; n++)
        {
            path.Add(rocket.position);
            FrameLoop.Step();
        }

        // Even steps along a quadratic Bezier keep one second difference throughout.
        Assert.InRange(path.Count, 4, 40);
        // The second difference of three consecutive samples; every later triple must match it
        // within 1e-3, which holds only if each frame advances the curve by the same time.
        var bend = path[2] - 2 * path[1] + path[0];
        for (int n = 3; n < path.Count; n++)
            Assert.True(Vector3.Distance(bend, path[n] - 2 * path[n - 1] + path[n - 2]) < 1e-3f, "off the curve at step " + n);
        // The last sample lies within the target's bound plus 0.5 of its pivot.
        Assert.True(Vector3.Distance(target.pivot, path[path.Count - 1]) < target.bound + 0.5f);
        // At least one smoke particle is left for each step flown.
        Assert.True(Count(EffectsLibrary.EffectType.RocketSmoke) >= path.Count - 1);
        Assert.True(Count(EffectsLibrary.EffectType.ShellExplosion) >= 1);
        var sound = Object.FindObjectsOfType<Effect>().First(e => e.name == "RocketExplosionSound");
        // After 1.1 seconds the explosion sound's object is inactive, meaning it went back to the
        // pool.
        FrameLoop.Run(1.1f);
        Assert.False(sound.gameObject.activeSelf);

        // The second salvo after the cooldown flies the same rockets again.
        var rockets = new HashSet<GameObject>();
        // 150 frames, which is three game seconds at the 0.02-second step that Demo.RunUntil
        // assumes.
        for (int n = 0; n < 150; n++)
        {
            foreach (var flying in Object.FindObjectsOfType<RocketAnimation>())
                rockets.Add(flying.gameObject);
            FrameLoop.Step();
        }
        Assert.Equal(8, Count(EffectsLibrary.EffectType.ShellExplosion));
        // Between one and four distinct rocket objects across both salvos shows the pool reusing
        // them.
        Assert.InRange(rockets.Count, 1, 4);
    }

    [Fact]
    public void ExplosionsTakeFactionColoursAndReturnToThePoolWhenDone()
    {
        Demo.Start();
        FrameLoop.Run(0.2f);
        var walker = Demo.UnitNear(Demo.player, 8, 2.5f);
        var position = walker.position;
        walker.Explose();
        // Exploding one unit makes exactly one unit explosion, placed at the unit's last position.
        var unitExplosion = Object.FindObjectsOfType<UnitExplosionEffect>().Single();
        Assert.Equal(position, unitExplosion.position);
        // The material name ends in 0 for the player's faction.
        Assert.Equal("UnitExplosion0", unitExplosion.schemesRenderers[0].sharedMaterial.name);

        // The refinery under construction explodes small, the finished turret big.
        PlayerBase.Platform(PlayerBase.REFINERY).structure.Explose();
        PlayerBase.Platform(PlayerBase.TURRET).structure.Explose();
        // The refinery's small explosion is found before the turret's big one, in the order they
        // were exploded.
        Assert.Equal(new[] { "StructureExplosionSmall0", "StructureExplosionBig0" }, Object.FindObjectsOfType<StructureExplosionEffect>().Select(e => e.schemesRenderers[0].sharedMaterial.name));

        Demo.player.constructor.ConstructHarvester(new Vector3(12, 0, 6), Quaternion.identity).Explose();
        var harvesterExplosion = Object.FindObjectsOfType<HarvesterExplosionEffect>().Single();
        Assert.Equal("HarvesterExplosion0", harvesterExplosion.schemesRenderers[0].sharedMaterial.name);

        // After 1.1 seconds the unit and harvester explosions are inactive, while both structure
        // explosions still run for about another second.
        FrameLoop.Run(1.1f);
        Assert.False(unitExplosion.gameObject.activeSelf || harvesterExplosion.gameObject.activeSelf);
        Assert.Equal(2, Object.FindObjectsOfType<StructureExplosionEffect>().Length);
        FrameLoop.Run(1);
        Assert.Empty(Object.FindObjectsOfType<StructureExplosionEffect>());

        Demo.UnitNear(Demo.player, 9, 9).Explose();
        // The next unit explosion is the same pooled object, not a new one.
        Assert.Same(unitExplosion, Object.FindObjectsOfType<UnitExplosionEffect>().Single());
    }
}
