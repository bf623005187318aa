/*
 * Flies one rocket along a quadratic Bezier curve toward a target that may be moving, trailing
 * smoke, and removes itself on reaching the target. Init, usually reached through Instantiate,
 * builds the curve and starts the launch sound. Each Update advances a timer, moves the curve's
 * end to the target's current pivot, steps to the curve point at timer / time, and checks for a
 * hit. If the target is no longer alive, the rocket is removed without exploding.
 */
using UnityEngine;

public class RocketAnimation : Effect {

    #region Config

    const float MIN_PITCH = 0.8f;
    const float MAX_PITCH = 1.2f;

    const float SMOKE_OFFSET = 0.4f;
    const float SPREADING = 1.0f;
    const float MIN_BOUND_OFFSET = 0.5f;
    const float MAX_BOUND_OFFSET = 1.0f;

    #endregion

    #region Public variables

    public AudioSource audioSource;
    public Effect soundExplosionEffect;
    public Target target;

    #endregion

    #region Private variables

    float time;
    float timer;
    EffectsLibrary effectsLibrary;
    QuadBez quadBez = new QuadBez();

    #endregion

    #region Init && Deinit

    void Start() {
        effectsLibrary = EffectsLibrary.Find();
    }

    #endregion

    #region Init

    /// <summary>
    /// Called on a prefab: it creates a copy through the effect's Instantiate and initializes that
    /// copy, not the prefab.
    /// </summary>
    public RocketAnimation Instantiate(Vector3 position, Quaternion rotation, Target target, float time) {
        RocketAnimation effect = Instantiate<RocketAnimation>(position, rotation);
        effect.Init(target, time);
        return effect;
    }

    public void Init(Target target, float time) {
        this.target = target;
        this.time = time;

        Vector3 point = target.pivot;
        Vector3 direction = goTransform.right;

        quadBez.point0 = position;
        // The control point is halfway along, pushed sideways along the launch transform's right
        // vector. For example, a launch at the origin, a target at (10,0,0), a right vector of
        // (0,0,1) and a roll of 0.5 give (5,0,0.5).
        quadBez.point1 = Vector3.Lerp(position, point, 0.5f) + direction * UnityEngine.Random.Range(-SPREADING, SPREADING);
        quadBez.point2 = point;

        timer = 0;
        audioSource.Stop();
        audioSource.pitch = UnityEngine.Random.Range(MIN_PITCH, MAX_PITCH);
        audioSource.Play();
    }

    #endregion

    #region MonoBehaviour

    void Update() {
        if (target.alive) {
            float deltaTime = Time.deltaTime;
            if (deltaTime > 0) {
                timer += deltaTime;

                quadBez.point2 = target.pivot;

                Vector3 newPosition = quadBez.Interp(timer / time);
                // Facing follows the step just taken, so the smoke is placed SMOKE_OFFSET behind
                // the rocket and drifts backward.
                forward = newPosition - position;
                position = newPosition;

                effectsLibrary.Emit(EffectsLibrary.EffectType.RocketSmoke, position - forward * SMOKE_OFFSET, -forward);

                // The hit radius is the target's bound times a random factor between 0.5 and 1. On
                // a hit the rocket emits the explosion, spawns the sound effect and removes
                // itself.
                if (Utils.IsDistanceLow(position, target.pivot, target.bound * UnityEngine.Random.Range(MIN_BOUND_OFFSET, MAX_BOUND_OFFSET))) {
                    effectsLibrary.Emit(EffectsLibrary.EffectType.ShellExplosion, position);
                    soundExplosionEffect.Instantiate(position, rotation);
                    Remove();
                }
            }
        } else {
            Remove();
        }
    }

    #endregion    
}
