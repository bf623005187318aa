/*
 * Animates a walking unit. It swings two legs in opposite phase, rocks the shadow while moving,
 * and keeps the shadow offset along the horizontal light direction. When tracks are on, it also
 * drops footprints and emits jump dust. Init resets the pose, records the position and subscribes
 * to the unit's movement state changes, so Release must be called to unsubscribe. The stride cycle
 * lives in animationProgress, in the range [0,1). While the unit stands still or is mid-jump, a
 * stride already under way runs on to the next half-cycle boundary, resets to 0 and then stays
 * idle.
 */
using UnityEngine;

public class LegsPlatfromAnimation : UnitComponentAnimation {

    public Transform leftLegTransform;
    public Transform rightLegTransform;
    public AnimationCurve animationCurve;
    public float animationSpeed;
    public Vector3 legAnimationAngle;
    public Vector3 shadowAnimationAngle;

    public Transform shadowTransform;
    public AnimationCurve shadowJumpAnimationCurve;
    public float shadowOffset = 0.1f;

    public bool tracksEffect;
    public float trackSize = 0.5f;
    public float tracksDistance = 0.2f;

    /// <summary>
    /// Rest rotation that Init applies to both legs and the shadow.
    /// </summary>
    Quaternion defaultRotation = Quaternion.identity;

    /// <summary>
    /// Foot positions in this object's local space. Footprints use them one at a time in turn, and
    /// jump dust uses all of them at once.
    /// </summary>
    public Vector3[] trackPoints;
    Vector3 previousTrackPosition;
    int trackPointIndex;

    Vector3 shadowDirection;

    Quaternion legAnimationRotationA;
    Quaternion legAnimationRotationB;
    Quaternion shadowAnimationRotationA;
    Quaternion shadowAnimationRotationB;
    float animationProgress;
    Vector3 previousPosition;
    EffectsLibrary effectsLibrary;
    Movement movement;
    /// <summary>
    /// Cached from UpdateAnimation because the movement event handler has no visibility argument of
    /// its own.
    /// </summary>
    bool visible;

    void Start() {
        Map map = Map.Find();
        if (map != null) {
            shadowDirection = map.lightingTransform.forward;
            shadowDirection.y = 0;
            shadowDirection.Normalize();
        }
        legAnimationRotationA = Quaternion.Euler(legAnimationAngle);
        // The A and B rotations mirror each other, so a leg swings between +legAnimationAngle and
        // -legAnimationAngle.
        legAnimationRotationB = Quaternion.Euler(-legAnimationAngle);
        shadowAnimationRotationA = Quaternion.Euler(shadowAnimationAngle);
        shadowAnimationRotationB = Quaternion.Euler(-shadowAnimationAngle);
        if (tracksEffect == true) {
            // Looked up only when tracks are enabled; every path that emits checks tracksEffect
            // first.
            effectsLibrary = EffectsLibrary.Find();
        }
    }

    public override void Init(UnitComponent component) {
        leftLegTransform.localRotation = defaultRotation;
        rightLegTransform.localRotation = defaultRotation;
        shadowTransform.localRotation = defaultRotation;
        shadowTransform.localPosition = Vector3.zero;
        previousPosition = position;
        animationProgress = 0;
        previousTrackPosition = position;
        movement = component.unit.movement;
        // C# events keep every added handler, so calling Init again without Release would run this
        // handler twice.
        movement.onStateUpdated += OnMovementStateUpdated;
    }

    public override void Release() {
        movement.onStateUpdated -= OnMovementStateUpdated;
    }

    void OnMovementStateUpdated(Movement movement, Movement.State state) {
        if (visible == true && tracksEffect == true) {
            // On both take-off and landing, dust is emitted at every track point, converted to
            // world space.
            if (state == Movement.State.Jumping || state == Movement.State.Landing) {
                for (int i = 0; i < trackPoints.Length; i++) {
                    effectsLibrary.Emit(EffectsLibrary.EffectType.Dust, goTransform.TransformPoint(trackPoints[i]));
                }
            }
        }
    }

    public override void UpdateAnimation(float deltaTime, bool visible = true) {
        this.visible = visible;
        if (visible == true) {
            //Set shadows.
            Vector3 shadowPosition = goTransform.InverseTransformVector(shadowDirection);
            shadowTransform.localPosition = shadowPosition * shadowOffset;

            if (previousPosition != position) {
                float jumpProgress = movement.jumpProgress;
                // A positive jumpProgress is treated as airborne. The legs only finish a stride
                // already under way, and the shadow follows the jump curves.
                if (jumpProgress > 0) {
                    if (animationProgress > 0) {
                        if (animationProgress > 0.5f) {
                            animationProgress += deltaTime * animationSpeed;
                            if (animationProgress >= 1) {
                                animationProgress = 0;
                            }
                            SetLegsAnimation(animationProgress);
                        } else {
                            animationProgress += deltaTime * animationSpeed;
                            if (animationProgress >= 0.5f) {
                                animationProgress = 0;
                            }
                            SetLegsAnimation(animationProgress);
                        }
                    }
                    // Pulls the shadow back along the jumping vector by the curve's value and
                    // rescales it, so the ground shadow separates from the body during the jump.
                    shadowTransform.localPosition -= movement.jumpingVector * movement.jumpingAnimationCurve.Evaluate(jumpProgress);
                    shadowTransform.localScale = Vector3.one * shadowJumpAnimationCurve.Evaluate(jumpProgress);
                } else {
                    // For example, an animationSpeed of 2 at a deltaTime of 0.1 adds 0.2 per call,
                    // so a full stride takes five calls before wrapping to 0.
                    animationProgress += deltaTime * animationSpeed;
                    if (animationProgress >= 1) {
                        animationProgress = 0;
                    }
                    SetLegsAnimation(animationProgress);

                    Vector3 directionVector = position - previousTrackPosition;
                    // Squared lengths avoid a square root; a tracksDistance of 0.2 gives a
                    // threshold of 0.04.
                    if (tracksEffect == true && directionVector.sqrMagnitude > tracksDistance * tracksDistance) {
                        previousTrackPosition = position;
                        effectsLibrary.Emit(
                            EffectsLibrary.EffectType.FootTrack, 
                            goTransform.TransformPoint(trackPoints[trackPointIndex++ % trackPoints.Length]), 
                            trackSize);
                    }
                }
            } else {
                // Stationary: only a stride already under way continues; progress 0 leaves the
                // legs untouched.
                if (animationProgress > 0) {
                    if (animationProgress > 0.5f) {
                        animationProgress += deltaTime * animationSpeed;
                        if (animationProgress >= 1) {
                            animationProgress = 0;
                        }
                        SetLegsAnimation(animationProgress);
                    } else {
                        animationProgress += deltaTime * animationSpeed;
                        if (animationProgress >= 0.5f) {
                            animationProgress = 0;
                        }
                        SetLegsAnimation(animationProgress);
                    }
                }
            }
        }
        // Updated even while invisible, so hidden travel does not count as a step later.
        previousPosition = position;
    }

    void SetLegsAnimation(float progress) {
        float leftLegBlend = animationCurve.Evaluate(progress);
        // The right leg samples the curve at 1 - progress, putting it in opposite phase. At
        // progress 0.25 the left leg reads curve(0.25) and the right leg reads curve(0.75).
        float rightLegBlend = animationCurve.Evaluate(1 - progress);
        leftLegTransform.localRotation = Quaternion.Lerp(legAnimationRotationA, legAnimationRotationB, leftLegBlend);
        rightLegTransform.localRotation = Quaternion.Lerp(legAnimationRotationA, legAnimationRotationB, rightLegBlend);
        shadowTransform.localRotation = Quaternion.Lerp(
            shadowAnimationRotationA,
            shadowAnimationRotationB,
            animationCurve.Evaluate(progress));
    }

    /// <summary>
    /// Editor-only display of the track points as flat wire squares when the object is selected.
    /// </summary>
    void OnDrawGizmosSelected() {
        Gizmos.color = Color.blue;
        if (trackPoints != null) {
            for (int i = 0; i < trackPoints.Length; i++) {
                Vector3 position = goTransform.TransformPoint(trackPoints[i]);
                Gizmos.DrawWireCube(position, new Vector3(0.1f, 0.0f, 0.1f));
            }
        }
    }
}
