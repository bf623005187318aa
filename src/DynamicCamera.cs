using UnityEngine;

/// <summary>
/// The game camera (this object's transform). MoveTo centres the view on a point: the camera keeps
/// its orientation and height and slides along its view so that its forward passes through the
/// point.
/// </summary>
public class DynamicCamera : MonoBehaviour {

    public float moveTime = 0.5f;

    Vector3 startPosition;
    Vector3 targetPosition;
    float timer;
    bool moving;

    #region Moving

    public void MoveTo(Vector3 point, bool animated) {
        Vector3 position = transform.position;
        Vector3 forward = transform.forward;
        // Distance along forward from the camera down to the height of the point.
        float distance = (point.y - position.y) / forward.y;
        targetPosition = point - forward * distance;

        if (animated == true) {
            startPosition = position;
            timer = moveTime;
            moving = true;
        } else {
            moving = false;
            transform.position = targetPosition;
        }
    }

    #endregion

    #region MonoBehaviour

    void Update() {
        if (moving == true) {
            timer -= Time.unscaledDeltaTime;
            float progress = (timer > 0) ? Mathf.Clamp01(1 - timer / moveTime) : 1;
            transform.position = Vector3.Lerp(startPosition, targetPosition, progress);
            if (progress == 1) {
                moving = false;
            }
        }
    }

    #endregion
}
