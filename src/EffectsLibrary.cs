/*
 * Holds one shared particle system per EffectType and emits single particles into it. The library
 * is found in the scene once and cached in a static field. Each public Emit fills only the
 * EmitParams fields it is given (position, plus size, velocity or lifetime). It passes them to one
 * private Emit, which picks the system by the type's numeric value.
 */
using UnityEngine;

/// <summary>
/// Shared particle systems of the small effects, one per EffectType (systems[(int)type]). Each Emit
/// adds one particle.
/// </summary>
public class EffectsLibrary : MonoBehaviour {

    /// <summary>
    /// The declared order is the index into systems: Track is 0 and FootTrack 8, so the array needs
    /// nine systems in this order.
    /// </summary>
    public enum EffectType { Track, Glow, Tracer, Flash, Shell, RocketSmoke, ShellExplosion, Dust, FootTrack }

    #region Public variables

    public ParticleSystem[] systems;

    #endregion

    #region Private variables

    static EffectsLibrary libraryReference;

    #endregion

    #region Init

    public static EffectsLibrary Find() {
        if (libraryReference == null) {
            libraryReference = FindObjectOfType<EffectsLibrary>();
        }
        return libraryReference;
    }

    #endregion

    #region Emit

    public void Emit(EffectType type, Vector3 position) {
        ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
        emitParams.position = position;
        Emit(type, emitParams);
    }

    public void Emit(EffectType type, Vector3 position, float size) {
        ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
        emitParams.position = position;
        emitParams.startSize = size;
        Emit(type, emitParams);
    }

    public void Emit(EffectType type, Vector3 position, Vector3 direction) {
        ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
        emitParams.position = position;
        emitParams.velocity = direction;
        Emit(type, emitParams);
    }

    public void Emit(EffectType type, Vector3 origin, Vector3 velocity, float lifeTime) {
        ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams();
        emitParams.position = origin;
        emitParams.velocity = velocity;
        emitParams.startLifetime = lifeTime;
        Emit(type, emitParams);
    }

    /// <summary>
    /// Fields left unset in EmitParams keep the system's own settings.
    /// </summary>
    void Emit(EffectType type, ParticleSystem.EmitParams emitParams) {
        systems[(int)type].Emit(emitParams, 1);
    }

    #endregion
}
