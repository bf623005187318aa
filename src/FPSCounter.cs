/*
 * Displays a frame rate on textLabel, using unscaled frame time so a changed time scale does not
 * affect it. Start shows a single-frame reading, then LateUpdate sums per-frame rates (1 /
 * unscaledDeltaTime) and, once about a second has passed, shows their mean and starts a new
 * window.
 */
using UnityEngine;

public class FPSCounter : MonoBehaviour {
	public UIText textLabel;

	private int framesCount;
	private float fpsSum;
	private float timer = 0f;


	private void Start () {
		textLabel.text = string.Format("FPS : {0}", Mathf.RoundToInt(1f / Time.unscaledDeltaTime));
	}

	private void LateUpdate () {
		var deltaTime = Time.unscaledDeltaTime;

		if (timer >= 1f) {
			// Mean of the window's per-frame rates, e.g. 60 frames at 1/60 s each give 3600 / 60 =
			// 60.
			textLabel.text = string.Format("FPS : {0}", Mathf.RoundToInt(fpsSum / framesCount));

			timer -= (1f + deltaTime);
			// The current frame's rate seeds the next window, which is why the count restarts at 1
			// rather than 0.
			fpsSum = 1f / Time.unscaledDeltaTime;
			framesCount = 1;
		} else {
			fpsSum += 1f / deltaTime;

			timer += deltaTime;
			++framesCount;
		}
	}
}
