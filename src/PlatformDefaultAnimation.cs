/*
 * Default animation for ground platforms. It keeps a shadow child offset along the horizontal
 * light direction. When tracks are enabled, it stamps a track effect at every configured point
 * each time the unit moves more than tracksDistance from the last stamp. Start finds the light
 * direction and, only if tracks are on, the effects library. Init sets the position that the first
 * stamp is measured from.
 */
using UnityEngine;

public class PlatformDefaultAnimation : UnitComponentAnimation {

    public Transform shadowTransform;

    public float shadowOffset = 0.1f;
    public float tracksDistance = 0.125f;

    public bool tracksEffect;
    /// <summary>
    /// Track points in this object's local space; each is converted to world space when stamped.
    /// </summary>
    public Vector3[] points;

    Vector3 shadowDirection;

    Vector3 previousTrackPosition;
    EffectsLibrary effectsLibrary;

    //Init

    void Start() {
        Map map = Map.Find();
        if (map != null) {
            shadowDirection = map.lightingTransform.forward;
            shadowDirection.y = 0;
            shadowDirection.Normalize();
        }
        if (tracksEffect == true) {
            effectsLibrary = EffectsLibrary.Find();
        }
    }

    public override void Init(UnitComponent component) {
        previousTrackPosition = position;
    }

    //Update

    public override void UpdateAnimation(float deltaTime, bool visible = true) {
        if (visible == true) {
            Vector3 shadowPosition = goTransform.InverseTransformVector(shadowDirection);
            shadowTransform.localPosition = shadowPosition * shadowOffset;

            if (tracksEffect == true) {
                // Squared comparison; the default of 0.125 gives a threshold of 0.015625.
                if ((previousTrackPosition - position).sqrMagnitude > tracksDistance * tracksDistance) {
                    // The reference moves only when a stamp is made, so slow movement still adds
                    // up to a stamp eventually.
                    previousTrackPosition = position;
                    EmitEffect();
                    
                }
            }
        }
    }

    void EmitEffect() {
        for (int i = 0; i < points.Length; i++) {
            Vector3 position = goTransform.TransformPoint(points[i]);
            effectsLibrary.Emit(EffectsLibrary.EffectType.Track, position);
        }
    }

    void OnDrawGizmosSelected() {
        Gizmos.color = Color.blue;
        if (points != null) {
            for (int i = 0; i < points.Length; i++) {
                Vector3 position = goTransform.TransformPoint(points[i]);
                Gizmos.DrawWireCube(position, new Vector3(0.1f, 0.0f, 0.1f));
            }
        }
    }
}
