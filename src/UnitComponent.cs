/*
 * Base for unit parts, holding their stats, renderers and colour materials. Copies come from a
 * scene pool: Instantiate pops and activates one, optionally parenting it to a unit. Remove
 * unparents it, deactivates it and pushes it back. Init binds the owning unit and applies the
 * faction's colour scheme. SetVisible switches the part's renderers on or off.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitComponent : AObject {
	public int componentIndex;
	public string title;
	public int price;
	public float constructionTime;
	public float supply;
	public float speed;
	public float health;

	public Renderer[] componentRenderers;
	public Renderer[] schemesRenderers;
	public Material[] colorSchemes;
	public List<Structure> requiredStructrures;

	public UnitComponentExplosionEffect explosionEffect;

	#region Public params

	public Unit unit { get; private set; }
	public bool visible { get; private set; }

    #endregion
	
	#region Init && Deinit

	public T Instantiate<T>(Vector3 position, Quaternion rotation) where T : UnitComponent {
		GameObject newObject = SceneResources.Pop(base.gameObject, position, rotation);
		newObject.gameObject.SetActive(true);
		return newObject.GetComponent<T>();
	}

	public T Instantiate<T>(Unit unit) where T : UnitComponent {
		// The copy is placed at the unit's pose first, then parented to the unit's transform.
		T newObject = Instantiate<T>(unit.position, unit.rotation);
		newObject.parent = unit.transform;
		return newObject;
	}

	public virtual void Remove() {
		parent = null;
		// Deactivated before being returned to the pool, so a pooled object is never left active.
		base.gameObject.SetActive(false);
		SceneResources.Push(base.gameObject);
	}

	public virtual void Init(Faction faction, Unit unit) {
		this.unit = unit;
		SetColorScheme(faction.colorSchemeId);
    }

	public virtual void SetVisible(bool value) {
		visible = value;
		for (int i = 0; i < componentRenderers.Length; i++) {
			componentRenderers[i].enabled = value;
		}
	}

	public virtual void SetColorScheme(int value) {
		if (colorSchemes.Length > 0) {
			// The faction's scheme id is used directly as the array index; an empty array leaves
			// the materials unchanged.
			Material colorSchmeme = colorSchemes[value];
			for (int i = 0; i < schemesRenderers.Length; i++) {
				schemesRenderers[i].material = colorSchmeme;
			}
		}
	}

	#endregion
}
