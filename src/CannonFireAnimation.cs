/*
 * Plays one cannon shot per Fire call and returns the shell's flight time. Each call takes the
 * next fire point, aims at a point jittered around the target's pivot, emits a muzzle flash and a
 * moving shell, and plays a random clip on the next audio source in turn. Fire also arms a recoil
 * timer. Update uses that timer to slide the matching animated element from animationDirection
 * back to its rest position. Release cancels the recoil and puts every element back at rest. Start
 * must have run first, since it looks up the effects library.
 */
using UnityEngine;

public class CannonFireAnimation : FireAnimation {

    #region Config

    const float MIN_PITCH = 0.8f;
    const float MAX_PITCH = 1.2f;

    const float SPREADING = 0.1f;
    const float FLASH_SIZE = 0.4f;
    const float TRACER_OFFSET = 0.15f;

    #endregion

    #region Public variables

    public Transform[] firePoints;
    public Transform[] animatedElements;
    public Vector3 animationDirection;
    public float animationTime;
    public float mountSpeed;

    public AudioSource[] audioSources;
    public AudioClip[] audioClips;

    #endregion

    #region Private variables

    int audioSourceIndex;
    int firePointIndex;
    Transform animatedElement;
    float animationTimer;
    EffectsLibrary effectsLibrary;

    #endregion

    #region Init

    void Start() {
        effectsLibrary = EffectsLibrary.Find();
    }

    #endregion

    #region FireAnimation

    public override float Fire(Target target) {
        Transform firePoint = firePoints[firePointIndex];
        animatedElement = animatedElements[firePointIndex];

        animationTimer = animationTime;
        // Both firePoints and animatedElements are read with this one index, which wraps by the
        // length of animatedElements.
        firePointIndex = (firePointIndex + 1) % animatedElements.Length;

        // The aim point lies anywhere inside a sphere of radius 0.1 around the pivot.
        Vector3 point = target.pivot + UnityEngine.Random.insideUnitSphere * SPREADING;
        Vector3 direction = (point - firePoint.position).normalized;
        Vector3 origin = firePoint.position + direction * TRACER_OFFSET;
        // Flight time is distance over speed; for example 5 units at a mountSpeed of 20 gives 0.25
        // s. The shell effect and the caller both use this value.
        float time = Vector3.Distance(origin, point) / mountSpeed;

        effectsLibrary.Emit(EffectsLibrary.EffectType.Flash, firePoint.position, FLASH_SIZE);
        effectsLibrary.Emit(EffectsLibrary.EffectType.Shell, origin, direction * mountSpeed, time);

        PlaySound();

        return time;
    }

    void Update() {
        if (animationTimer > 0) {
            float deltaTime = Time.deltaTime;
            if (deltaTime > 0) {
                animationTimer -= deltaTime;
                // Progress runs from 0 when the timer is full to 1 when it is empty, so the
                // element starts at animationDirection and ends at zero. Vector3.Lerp clamps, so
                // an overshoot below zero still leaves it at zero.
                animatedElement.localPosition = Vector3.Lerp(animationDirection, Vector3.zero, 1 - animationTimer / animationTime);
            }
        }
    }

    public override void Release() {
        animationTimer = 0;
        for (int i = 0; i < animatedElements.Length; i++) {
            animatedElements[i].localPosition = Vector3.zero;
        }
    }

    void PlaySound() {
        // Sources are used round-robin, so a new shot stops a clip only on the source whose turn
        // has come back.
        AudioSource source = audioSources[audioSourceIndex++ % audioSources.Length];
        source.Stop();
        source.clip = audioClips[UnityEngine.Random.Range(0, audioClips.Length)];
        source.pitch = UnityEngine.Random.Range(MIN_PITCH, MAX_PITCH);
        source.Play();
    }

    #endregion
}
