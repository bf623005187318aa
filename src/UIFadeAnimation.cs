/*
 * Fades a set of UI elements over aminationTime, reading alpha from a curve. OnStart sets the
 * curve's start value, and each update maps elapsed time to progress from 0 to 1 and finishes at
 * 1.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIFadeAnimation : UIAnimation {
	public float aminationTime = 1f;
	public UIElement[] fadeElements;
	public Transform rootTransform;
	public AnimationCurve fadeAnimationCurve;

	private float timer;


	protected override void OnStart () {
		timer = aminationTime;
		SetAlpha(fadeAnimationCurve.Evaluate(0f));
	}

	protected override void OnUpdate (float deltaTime) {
		// timer counts down from aminationTime.
		timer -= deltaTime;

		// For example, aminationTime 1 and a timer of 0.75 give progress 0.25. Clamping makes
		// progress exactly 1 once the time runs out, so the equality check below does finish the
		// animation.
		var progress = Mathf.Clamp01(1f - timer / aminationTime);
		SetAlpha(fadeAnimationCurve.Evaluate(progress));

		if (progress == 1f)
			Finish();
	}


	/// <summary>
	/// Editor menu action that collects view, text and progress bar elements under rootTransform as
	/// fade targets.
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
