/*
 * Animates construction on a platform: the platform rises, heads wander over the structure's mesh,
 * and a shared laser draws a beam from each head. Play and Stop drive State through Openning,
 * Constructing, Closing and back to Default, and Update advances it. Timers run even while hidden,
 * but transforms and sounds change only while visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConstructionAnimation : AObject
{
	public enum State
	{
		Default,
		Openning,
		Constructing,
		Closing
	}

	private const float MIN_PITCH = 0.8f;
	private const float MAX_PITCH = 1.2f;
	private const float WEIGHT_DELTA = 2.0f;
	private const float MIN_VERTEX_HEIGHT = 0.25f;

	[System.Serializable]
	public class ConstructionHead
	{
		private const float STOPPING_DISTANCE = 0.01f;

		public Transform transform;
		public Vector3 laserOffset;
		public float speed = 0.5f;

		private int id;
		private Vector3 point;
		private Vector3 location;
		private Vector3 velocity;
		private ConstructionLaser laser;
		private float timer;
		private Vector3 defaultPosition;

		public Vector3 laserPoint
        {
			get {
				return transform.TransformPoint (laserOffset);
			}
        }

		public void Init (int id, ConstructionLaser laser)
		{
			this.id = id;
			this.laser = laser;
			timer = 0;
			defaultPosition = transform.localPosition;
		}
		
		/// <summary>
		/// Returns true when the dwell timer has run out, asking for a new work point. Until then
		/// the head eases toward location and, once within STOPPING_DISTANCE, snaps there and casts
		/// its ray to point. Snapping makes location equal localPosition, so the cast happens once
		/// per move.
		/// </summary>
		public bool Update (float deltaTime)
		{
			if (timer > 0) {
				timer -= deltaTime;
				if (location != transform.localPosition) {
					if (Utils.IsDistanceLow (location, transform.localPosition, STOPPING_DISTANCE)) {
						location = transform.localPosition;
						laser.Cast (id, laserPoint, point);
					} else {
						transform.localPosition = Vector3.SmoothDamp (transform.localPosition, location, ref velocity, speed);
					}
				}
				return false;
			}
			return true;
		}

		public void Reset ()
		{
			transform.localPosition = defaultPosition;
		}

		public void Closing (float progress)
		{
			transform.localPosition = Vector3.Lerp (transform.localPosition, defaultPosition, progress);
		}

		/// <summary>
		/// The ray stays hidden while the head travels.
		/// </summary>
		public void SetWorkPoint (Vector3 location, Vector3 point, float time)
		{
			this.location = location;
			this.point = point;
			timer = time;
			laser.Hide (id);
		}
	}

	private struct WorkPoint
	{
		public Vector3 point;
		public float weight;
		
		public WorkPoint (Vector3 point, float weight)
		{
			this.point = point;
			this.weight = weight;
		}
	}

	public Interval headHeightRange;
	public Interval headUpdateDelay;
	public float platformAnimationTime = 1;
	public Transform constructionPlatform;
	public Vector3 platformConstructionPosition = Vector3.up;

	public ConstructionHead[] heads;
	public ConstructionLaser laser;

	public AudioSource audioSource;
	public AudioClip openPlatformClip;
	public AudioClip moveHeadClip;
	public AudioClip closePlatformClip;

	private float timer;
	private List<WorkPoint> workPoints = new List<WorkPoint>();

	public State state
    {
		get;
		private set;
    }

	public bool visible
    {
		get;
		private set;
	}

	void Awake ()
	{
		laser.Init (heads.Length);
		laser.show = false;
		for (int i=0; i < heads.Length; i++) {
			heads[i].Init (i, laser);
		}
	}

	public void Play (Vector3[] vertices)
	{
		if (state != State.Openning) {
			// Reversing from Closing starts from the mirrored time: with platformAnimationTime 1
			// and 0.3 left to close, opening runs 0.7, so the platform continues from where it
			// was.
			timer = state == State.Closing ? platformAnimationTime - timer : platformAnimationTime;
			state = State.Openning;
			PlaySound (openPlatformClip);
		}
		InitWorkPoints (vertices);
	}

	public void Stop ()
	{
		// Stop from Default or Closing leaves the state alone but still hides the laser.
		if (state != State.Default && state != State.Closing) {
			timer = state == State.Openning ? platformAnimationTime - timer : platformAnimationTime;
			state = State.Closing;
			PlaySound (closePlatformClip);
		}
		laser.Stop ();
		laser.show = false;
	}

	/// <summary>
	/// Becoming visible snaps the platform and heads to the pose of Default or Constructing, since
	/// Update does not move them while hidden; other states catch up on the next Update.
	/// </summary>
	public void SetVisible (bool value)
	{
		visible = value;
		laser.SetVisible (value);
		if (visible) {
			audioSource.enabled = true;
			if (state == State.Default) {
				audioSource.Stop ();
				laser.Clear ();
				constructionPlatform.localPosition = Vector3.zero;
				for (int i=0; i < heads.Length; i++) {
					heads [i].Reset ();
				}
			} else if (state == State.Constructing) {
				constructionPlatform.localPosition = platformConstructionPosition;
			}
		} else {
			audioSource.enabled = false;
		}
	}

	void Update ()
	{
		float deltaTime = Time.deltaTime;
		if (deltaTime > 0) {
			switch (state) {
				case State.Openning:
					if (timer > 0) {
						timer -= deltaTime;
						if (visible) {
							// progress grows from 0 to 1 as timer falls; Lerp clamps the overshoot
							// when timer drops below zero.
							float progress = 1 - timer / platformAnimationTime;
							constructionPlatform.localPosition = Vector3.Lerp (Vector3.zero, platformConstructionPosition, progress);
						}
						if (timer <= 0) {
							state = State.Constructing;
							laser.show = true;
						}
					}
					break;
				case State.Constructing:
					if (visible && workPoints.Count > 0) {
						for (int i=0; i < heads.Length; i++) {
							if (heads [i].Update (deltaTime)) {
								Vector3 location = heads [i].transform.localPosition;
								// An idle head keeps its horizontal position, takes a random
								// height and dwell time, and aims at the best work point from
								// there; the move sound does not cut into one already playing.
								location.y = headHeightRange.random;
								heads [i].SetWorkPoint (location, GetWorkPoint (location), headUpdateDelay.random);
								PlaySound (moveHeadClip, false);
							}
						}
					}
					break;
				case State.Closing:
					if (timer > 0) {
						timer -= deltaTime;
						if (visible) {
							float progress = 1 - timer / platformAnimationTime;
							constructionPlatform.localPosition = Vector3.Lerp (platformConstructionPosition, Vector3.zero, progress);
							for (int i=0; i < heads.Length; i++) {
								heads [i].Closing (progress);
							}
						}
						if (timer <= 0) {
							state = State.Default;
						}
					}
					break;
			}
		}
	}

	void PlaySound (AudioClip clip, bool forced = true)
	{
		if (visible) {
			if (forced || !audioSource.isPlaying) {
				audioSource.Stop ();
				audioSource.pitch = Random.Range (MIN_PITCH, MAX_PITCH);
				audioSource.clip = clip;
				audioSource.Play ();
			}
		}
	}

	void InitWorkPoints (Vector3[] vertices)
	{
		workPoints = new List<WorkPoint> ();
		for (int i=0; i < vertices.Length; i++) {
			Vector3 position = vertices [i];
			// Vertices at or below MIN_VERTEX_HEIGHT are skipped, and each kept point starts with
			// a random weight below WEIGHT_DELTA so heads spread out.
			if (position.y > MIN_VERTEX_HEIGHT) {
				workPoints.Add (new WorkPoint (position, Random.Range (0f, WEIGHT_DELTA)));
			}
		}
	}

	Vector3 GetWorkPoint (Vector3 location)
	{
		float distance = float.PositiveInfinity;
		int id = -1;
		for (int i=0; i < workPoints.Count; i++) {
			// Lowest distance plus weight wins, and the winner's weight then rises by
			// WEIGHT_DELTA. For example, points at distance 1 with weight 0.5 and at 1.2 with
			// weight 0 score 1.5 and 1.2, so the second is chosen and next time scores 3.2. The
			// chosen vertex is returned in world space through goTransform.
			float newDistance = Vector3.Distance (workPoints [i].point, location) + workPoints [i].weight;
			if (newDistance < distance) {
				id = i;
				distance = newDistance;
			}
		}
		if (id >= 0) {
			WorkPoint wp = workPoints [id];
			wp.weight += WEIGHT_DELTA;
			workPoints [id] = wp;
			return goTransform.TransformPoint (wp.point);
		} else {
			return location;
		}
	}

	void OnDrawGizmosSelected ()
	{
		if (heads != null) {
			Gizmos.color = Color.green;
			for (int i=0; i < heads.Length; i++) {
				Gizmos.DrawSphere (heads [i].laserPoint, 0.025f);
			}
		}
	}
}
