/*
 * Animates a flying unit's platform on each UpdateAnimation call. It keeps a shadow child offset
 * along the horizontal light direction, spins the engine parts, and tilts the model while the
 * unit's position changes, easing it back to level once the unit stops. Start caches the light
 * direction once. Init clears the tilt and records the starting position that the first update
 * compares against.
 */
using UnityEngine;

public class AirPlatformAnimation : UnitComponentAnimation {

    public Transform modelTransform;
    public Transform shadowTransform;
    public Transform[] engineTransfroms;

    public float shadowOffset = 0.1f;
    public Vector3 engineRotateSpeed = Vector3.up * (360 * 2);
    public float pitchAngle = 15;
    public float smoothRatio = 3.0f;

    Vector3 shadowDirection;
    Vector3 previousPosition;

    void Start() {
        Map map = Map.Find();
        if (map != null) {
            shadowDirection = map.lightingTransform.forward;
            // Zeroing y and normalizing leaves a unit horizontal vector; without a map it stays
            // zero and the shadow sits at the model's origin.
            shadowDirection.y = 0;
            shadowDirection.Normalize();
        }
    }

    public override void Init(UnitComponent component) {
        base.Init(component);
        previousPosition = position;
        modelTransform.localRotation = Quaternion.identity;
    }

    public override void UpdateAnimation(float deltaTime, bool visible = true) {
        if (visible == true) {
            Vector3 shadowPosition = goTransform.InverseTransformVector(shadowDirection);
            shadowTransform.localPosition = shadowPosition * shadowOffset;

            for (int i = 0; i < engineTransfroms.Length; i++) {
                engineTransfroms[i].Rotate(engineRotateSpeed * deltaTime, Space.Self);
            }

            Vector3 directionVector = position - previousPosition;
            if (directionVector != Vector3.zero) {
                // The tilt axis is the unit's right vector expressed in model space, scaled by
                // pitchAngle. The Lerp factor deltaTime * smoothRatio is about 0.05 per frame at
                // 60 fps with the default of 3.
                Quaternion modelRotation = Quaternion.Euler(modelTransform.InverseTransformVector(goTransform.right) * pitchAngle);
                modelTransform.localRotation = Quaternion.Lerp(modelTransform.localRotation, modelRotation, deltaTime * smoothRatio);
            } else {
                modelTransform.localRotation = Quaternion.Lerp(modelTransform.localRotation, Quaternion.identity, deltaTime * smoothRatio);
            }
        }
        // Stored even when invisible, so the first visible frame does not read the hidden travel
        // as a move.
        previousPosition = position;
    }
}
