/*
 * Like UIFadeAnimation, but also scales rootTransform uniformly from a second curve over the same
 * progress. Both curves are sampled at 0 in OnStart, and the animation finishes when the clamped
 * progress reaches 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIFadeScaleAnimation : UIAnimation {
	public float aminationTime = 1f;
	public UIElement[] fadeElements;
	public Transform rootTransform;
	public AnimationCurve scaleAnimationCurve;
	public AnimationCurve fadeAnimationCurve;

	private float timer;


	protected override void OnStart () {
		timer = aminationTime;
		// Setting the start scale and alpha at once avoids showing the end state for a frame
		// before the first update.
		rootTransform.localScale = Vector3.one * scaleAnimationCurve.Evaluate(0f);
		SetAlpha(fadeAnimationCurve.Evaluate(0f));
	}

	protected override void OnUpdate (float deltaTime) {
		timer -= deltaTime;

		// For example, aminationTime 0.5 and a timer of 0.1 give progress 0.8, so both curves are
		// read at 0.8.
		var progress = Mathf.Clamp01(1f - timer / aminationTime);
		rootTransform.localScale = Vector3.one * scaleAnimationCurve.Evaluate(progress);
		SetAlpha(fadeAnimationCurve.Evaluate(progress));

		// Mathf.Clamp01 returns exactly 1 once the timer reaches zero or below, so Finish is
		// reached.
		if (progress == 1f)
			Finish();
	}


	/// <summary>
	/// Editor menu action that fills fadeElements from rootTransform's children.
	/// </summary>
	[ContextMenu("Get Elements")]
	private void GetElements () {
		var list = new List<UIElement>();

		list.AddRange(rootTransform.GetComponentsInChildren<UIView>());
		list.AddRange(rootTransform.GetComponentsInChildren<UIText>());
		list.AddRange(rootTransform.GetComponentsInChildren<UIProgressBar>());

		fadeElements = list.ToArray();
	}

	private void SetAlpha (float value) {
		for (int i = 0; i < fadeElements.Length; i++)
			fadeElements[i].SetAlphaParam(value);
	}
}
