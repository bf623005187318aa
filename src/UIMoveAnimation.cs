/*
 * Moves and fades several UI transforms together over time. Each Element lerps its root's local
 * position between two points and sets its elements' alpha from a curve, as its flags allow.
 * OnStart puts every element at progress 0, and OnUpdate applies the shared clamped progress and
 * finishes at 1. The gizmos show each element's path in the editor.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMoveAnimation : UIAnimation {

	[System.Serializable]
	public class Element {
		[HideInInspector]
		public string name;
		public Transform rootTransform;
		/// <summary>
		/// Start and end are local positions. The gizmos draw them in the space of rootTransform's
		/// parent.
		/// </summary>
		public Vector3 startPosition;
		public Vector3 endPosition;
		public UIElement[] fadeElements;
		public AnimationCurve fadeAnimationCurve;
		public bool moving = true;
		public bool fade = true;

		public void DrawGizmos () {
			if (rootTransform != null) {
				var parent = rootTransform.parent;
				// Positions are local, so they are converted through the parent for drawing in
				// world space.
				var start = parent == null ? startPosition : parent.TransformPoint(startPosition);
				var end = parent == null ? endPosition : parent.TransformPoint(endPosition);

				Gizmos.color = Color.yellow;
				Gizmos.DrawCube(start, Vector3.one * 5f);

				Gizmos.color = Color.cyan;
				Gizmos.DrawCube(end, Vector3.one * 5f);

				Gizmos.DrawLine(start, end);
			}
		}

		public Vector3 TransformPoint (Vector3 point) {
			return rootTransform == null ? point : rootTransform.TransformPoint(point);
		}

		public void SetProgress (float progress) {
			// With moving on, progress 0 puts the root at startPosition and 1 puts it at
			// endPosition.
			if (moving)
				rootTransform.localPosition = Vector3.Lerp(startPosition, endPosition, progress);

			if (fade)
				SetAlpha(fadeAnimationCurve.Evaluate(progress));
		}

		/// <summary>
		/// Collects view, text and progress bar elements under rootTransform as the ones this
		/// element fades.
		/// </summary>
		public void GetViewElements () {
			var list = new List<UIElement>();

			list.AddRange(rootTransform.GetComponentsInChildren<UIView>());
			list.AddRange(rootTransform.GetComponentsInChildren<UIText>());
			list.AddRange(rootTransform.GetComponentsInChildren<UIProgressBar>());

			fadeElements = list.ToArray();
		}


		private void SetAlpha (float alpha) {
			for (int i = 0; i < fadeElements.Length; i++)
				fadeElements[i].SetAlphaParam(alpha);
		}
	}


	public Element[] elements;
	public float time;

	private float timer;



	protected override void OnStart () {
		timer = time;

		for (int i = 0; i < elements.Length; i++)
			elements[i].SetProgress(0f);
	}

	protected override void OnUpdate (float deltaTime) {
		timer -= deltaTime;

		// For example, time 2 and a timer of 1.5 give progress 0.25 for every element.
		var progress = Mathf.Clamp01(1f - timer / time);
		for (int i = 0; i < elements.Length; i++)
			elements[i].SetProgress(progress);

		if (progress == 1f)
			Finish();
	}


	[ContextMenu("Get Views Elements")]
	private void GetViewsElements () {
		for (int i = 0; i < elements.Length; i++)
			elements[i].GetViewElements();
	}

	private void OnDrawGizmosSelected () {
		if (elements != null)
			for (int i = 0; i < elements.Length; i++) {
				var element = elements[i];
				// Refreshes the hidden name field from the root transform, or "None" if it has
				// none.
				element.name = element.rootTransform == null ? "None" : element.rootTransform.name;
				element.DrawGizmos();
			}
	}
}
