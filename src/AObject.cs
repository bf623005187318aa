using UnityEngine;

/// <summary>
/// Base of the game's scripts: the transform is cached on first use (not in Awake, which the
/// subclasses' own Awake would hide), and a tick counter lets objects do work every few frames.
/// </summary>
public class AObject : MonoBehaviour {
	private Transform cachedTransform;
	private int tick;

	public Transform goTransform {
		get {
			if (cachedTransform == null)
				cachedTransform = transform;
			return cachedTransform;
		}
	}

	public Vector3 position {
		get { return goTransform.position; }
		set { goTransform.position = value; }
	}

	public Quaternion rotation {
		get { return goTransform.rotation; }
		set { goTransform.rotation = value; }
	}

	public Vector3 forward {
		get { return goTransform.forward; }
		set { goTransform.forward = value; }
	}

	public Vector3 localPosition {
		get { return goTransform.localPosition; }
		set { goTransform.localPosition = value; }
	}

	public Vector3 localScale {
		get { return goTransform.localScale; }
		set { goTransform.localScale = value; }
	}

	public Transform parent {
		get { return goTransform.parent; }
		set { goTransform.parent = value; }
	}

	public virtual bool show {
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}

	/// <summary>
	/// True once every delay calls.
	/// </summary>
	protected bool GetTick (int delay) {
		return ++tick % delay == 0;
	}

	/// <summary>
	/// Starts the count at a random offset in [0, range), so objects with the same delay do their
	/// work on different frames.
	/// </summary>
	protected void RandomizeTick (int range) {
		tick = Random.Range(0, range);
	}
}
