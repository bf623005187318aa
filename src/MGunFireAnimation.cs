/*
 * Plays machine-gun shots: each Fire call takes the next fire point in turn. It emits a muzzle
 * glow and a moving tracer toward a point jittered around the target's pivot. It plays a random
 * clip at a random pitch on the next audio source, and returns the tracer's flight time. Every
 * shot also restarts a timer, and while that runs FixedUpdate spins all animated elements by
 * rotateAngle per second. Release stops the spin at once.
 */
using UnityEngine;

public class MGunFireAnimation : FireAnimation {

    #region Config

    const float MIN_PITCH = 0.8f;
    const float MAX_PITCH = 1.2f;

    const float GLOW_SIZE = 0.25f;
    const float SPREADING = 0.1f;
    const float TRACER_OFFSET = 0.15f;

    #endregion

    #region Public variables

    public Transform[] firePoints;
    public Transform[] animatedElements;
    public Vector3 rotateAngle;
    public float animationTime;
    public float mountSpeed;

    public AudioSource[] audioSources;
    public AudioClip[] audioClips;

    #endregion

    #region Private variables

    int audioSourceIndex;
    int firePointIndex;

    EffectsLibrary effectsLibrary;
    float timer;

    #endregion

    #region Init

    void Start() {
        effectsLibrary = EffectsLibrary.Find();
    }

    #endregion

    #region FireAnimation

    public override float Fire(Target target) {
        // The postfix increment both picks the current point and advances the index for the next
        // shot, wrapping by the array length.
        Transform firePoint = firePoints[firePointIndex++ % firePoints.Length];

        Vector3 point = target.pivot + UnityEngine.Random.insideUnitSphere * SPREADING;
        Vector3 direction = (point - firePoint.position).normalized;
        Vector3 origin = firePoint.position + direction * TRACER_OFFSET;
        // For example, 6 units at a mountSpeed of 30 gives 0.2 s of tracer flight.
        float time = Vector3.Distance(origin, point) / mountSpeed;

        effectsLibrary.Emit(EffectsLibrary.EffectType.Glow, firePoint.position, GLOW_SIZE);
        effectsLibrary.Emit(EffectsLibrary.EffectType.Tracer, origin, direction * mountSpeed, time);

        PlaySound();

        // Each shot refills the timer, so sustained fire keeps the barrels turning without pause.
        timer = animationTime;

        return time;
    }

    void FixedUpdate() {
        if (timer > 0) {
            // Inside FixedUpdate, Unity's Time.deltaTime returns the fixed timestep.
            float deltaTime = Time.deltaTime;
            timer -= deltaTime;
            for (int i = 0; i < animatedElements.Length; i++) {
                animatedElements[i].Rotate(rotateAngle * deltaTime);
            }
        }
    }

    public override void Release() {
        timer = 0;
    }

    void PlaySound() {
        AudioSource source = audioSources[audioSourceIndex++ % audioSources.Length];
        source.Stop();
        source.clip = audioClips[UnityEngine.Random.Range(0, audioClips.Length)];
        source.pitch = UnityEngine.Random.Range(MIN_PITCH, MAX_PITCH);
        source.Play();
    }

    #endregion
}
