/*
 * Base for UI animations driven by unscaled time, so they keep running when the time scale is
 * zero. Play marks the animation as playing and calls OnStart. Update then feeds OnUpdate every
 * frame until a subclass calls Finish, which stops it, calls OnFinished and raises onFinished.
 */
using UnityEngine;

public class UIAnimation : MonoBehaviour {
	public event System.Action<UIAnimation> onFinished;

	public bool isPlaying { get; private set; }

	public void Play () {
		isPlaying = true;
		OnStart();
	}
	
	public void Finish () {
		isPlaying = false;
		OnFinished();

		if (onFinished != null)
			onFinished.Invoke(this);
	}


	private void Update () {
		if (isPlaying)
			OnUpdate(Time.unscaledDeltaTime);
	}

	protected virtual void OnStart () { }

	protected virtual void OnUpdate (float deltaTime) { }

	protected virtual void OnFinished () { }
}
