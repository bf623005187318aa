/*
 * Damage pairs an amount with its optional source. Target tracks accumulated injury against a
 * maximum health, applies armor on hits, and raises events for hits, health changes, visibility
 * and destruction. Init restores health, joins the faction and registers the element. Hit applies
 * damage until the injury reaches health, and then calls Explose instead of the hit events.
 * Destroy raises onDestroyed and unregisters the element, and Remove returns the object to the
 * SceneResources pool.
 */
using UnityEngine;

public struct Damage {
	public Target source;
	public float value;

	public Damage (float value, Target source = null) {
		this.value = value;
		this.source = source;
	}
}

public class Target : InteractiveElement {
	private const int DATA = 1;
	
	public enum Type {
		Ground,
		Air
	};


	public event System.Action<Target> onInitiated;
	public event System.Action<Target> onDestroyed;
	public event System.Action<Target, Damage> onHit;
	public event System.Action<Target, float> onHealthUpdated;
	public event System.Action<Target> onVisibilityUpdated;


	public int id;
	public Type type;
	public float health;
	public float armor;
	public int attackPriority;

	public float injury { get; protected set; }
	public bool visible { get; protected set; }
	public Faction faction { get; protected set; }

	/// <summary>
	/// health is the maximum, and injury is the damage taken so far. The target is alive only while
	/// shown and not fully injured.
	/// </summary>
	public virtual bool alive { get { return show && health > injury; } }
	public virtual float heathRate { get { return 1f - injury / health; } }
	public virtual float hitPoints { get { return health - injury; } }
	public virtual float airDPS { get { return 0f; } }
	public virtual float groundDPS { get { return 0f; } }
	public virtual float attackRange { get { return 0f; } }


	public T Instantiate <T> (Vector3 position, Quaternion rotation) where T : Target {
		var output = SceneResources.Pop(gameObject, position, rotation);
		output.gameObject.SetActive(true);
		return output.GetComponent<T>();
	}

	public virtual void Init (Faction faction) {
		RestoreHealth();
		this.faction = faction;
		faction.AddElement(this);

		if (onInitiated != null)
			onInitiated.Invoke(this);

		RegisterElement();
	}

	public virtual void Hit (Damage damage) {
		if (alive) {
			// armor is a fraction of the damage that is absorbed. For example, 10 damage with
			// armor 0.25 applies 7.5.
			var deltaDamage = damage.value - damage.value * armor;

			// The injury is added before the check, so a killing hit leaves the injury at or above
			// health, and the hit events are not raised.
			if ((injury += deltaDamage) >= health) {
				Explose();
			} else {

				if (onHit != null)
					onHit.Invoke(this, damage);

				if (onHealthUpdated != null)
					onHealthUpdated.Invoke(this, heathRate);

			}
		}
	}

	public virtual void Explose () {}

	public virtual void Destroy () {
		if (onDestroyed != null)
			onDestroyed.Invoke(this);

		UnregisterElement();
	}

	public virtual void Remove () {
		gameObject.SetActive(false);
		SceneResources.Push(gameObject);
	}

	public virtual void SetHealthRate (float rate = 1f) {
		// rate is the remaining health fraction. For example, health 200 and rate 0.75 give an
		// injury of 50, and a rate outside 0 to 1 is clamped.
		injury = Mathf.Clamp(health * (1f - rate), 0f, health);

		if (onHealthUpdated != null)
			onHealthUpdated.Invoke(this, heathRate);
	}

	public virtual void RestoreHealth (float rate = 1f) {
		// This heals by rate times health. For example, an injury of 50 on health 200 with rate
		// 0.1 becomes 30, and the default rate of 1 clears all injury.
		injury = Mathf.Clamp(Mathf.Min(injury, health) - health * rate, 0f, health);

		if (onHealthUpdated != null)
			onHealthUpdated.Invoke(this, heathRate);
	}

	public virtual void SetVisible (bool value) {
		// A hidden target is also disabled for interaction.
		disable = !value;
		visible = value;

		if (onVisibilityUpdated != null)
			onVisibilityUpdated.Invoke(this);
	}
}
