/*
 * Pooled visual for a Structure that hides or shows itself by fog of war. Instantiate takes a copy
 * from SceneResources, and Init binds it to a structure, applies a colour scheme and sets the
 * first visibility. Allied views are always visible. Enemy views re-check the fog in FixedUpdate.
 * Once an enemy view has been seen ("marked"), its renderers stay on, so a destroyed structure
 * keeps its last seen look until the view becomes visible again and returns itself to the pool.
 */
using UnityEngine;

public class StructureView : AObject {
	/// <summary>
	/// Passed to GetTick so enemy fog checks do not run on every physics step.
	/// </summary>
	private const int DELAY = 5;

	[System.Serializable]
	public class SchemesElement {
		public Renderer renderer;
		public Material[] colorSchemes;

		public void SetColorScheme (int id) {
			// id must be a valid index into colorSchemes.
			renderer.material = colorSchemes[id];
		}
	}


	public Vector3[] constructionVertices { get { return constructionMesh.vertices; } }
	public GameObject[] stages;
	public Renderer[] renderers;
	public Mesh constructionMesh;
	public SchemesElement[] schemesElements;
	public StructureExplosionEffect[] explosionEffects;

	protected bool marked;
	protected bool ally;
	protected bool visible;
	protected FogOfWar fogOfWar;
	protected Structure structure;
	protected int colorSchemeId;
	protected int stage;


	public StructureView Instantiate (Transform parent) {
		var output = Instantiate(parent.position, parent.rotation);
		// The parent is assigned after the pooled object is placed at the parent's pose.
		output.parent = parent;
		return output;
	}

	public StructureView Instantiate (Vector3 position, Quaternion rotation) {
		var output = SceneResources.Pop(gameObject, position, rotation);
		output.gameObject.SetActive(true);
		return output.GetComponent<StructureView>();
	}

	public virtual void Remove () {
		parent = null;
		gameObject.SetActive(false);
		SceneResources.Push(gameObject);
	}

	public virtual void Init (Structure structure, bool ally, int colorSchemeId, int stage = 0) {
		this.structure = structure;
		this.ally = ally;
		this.stage = stage;
		this.colorSchemeId = colorSchemeId;

		for (int i = 0; i < schemesElements.Length; i++)
			schemesElements[i].SetColorScheme(colorSchemeId);

		// Views are reused from the pool, so the seen-once flag must be cleared before visibility
		// is set again.
		marked = false;

		if (ally)
			OnVisiblityUpdated(true);
		else {
			// fogOfWar is looked up only for enemy views. FixedUpdate relies on it being set,
			// because that code runs only when ally is false.
			if (fogOfWar == null)
				fogOfWar = FogOfWar.Find();

			OnVisiblityUpdated(fogOfWar.CheckVisibility(position));
		}
	}

	public virtual void Explode () {
		// stage indexes explosionEffects, so each stage needs an effect. Hidden structures explode
		// with no effect.
		if (visible)
			explosionEffects[stage].Instantiate(position, rotation, colorSchemeId);
	}

	public virtual void Destroy () {
		structure = null;

		// A visible or never-seen view returns to the pool at once. A hidden but previously seen
		// view only detaches and stays as a remnant. Its next visibility change finds structure
		// null and removes it.
		if (visible)
			Remove();
		else if (marked)
			parent = null;
		else
			Remove();
	}

	public void SetStage (int value) {
		stage = value;

		// Stage objects are switched only while visible. OnVisiblityUpdated reapplies the stored
		// stage when the view becomes visible.
		if (visible)
			for (int i = 0; i < stages.Length; i++)
				stages[i].SetActive(stage == i);
	}


	protected virtual void OnVisiblityUpdated (bool value) {
		visible = value;
		
		if (structure != null) {
			structure.SetVisible(visible);

			if (visible)
				SetStage(stage);

			// marked latches. After the first visible update, renderers are no longer switched off
			// by later fog changes until Init clears the flag.
			if (!marked) {
				marked = visible;

				for (int i = 0; i < renderers.Length; i++)
					renderers[i].enabled = visible;
			}
		} else
			Remove();
	}

	private void FixedUpdate () {
		if (!ally && GetTick(DELAY)) {
			var currentValue = fogOfWar.CheckVisibility(position);

			if (visible != currentValue)
				OnVisiblityUpdated(currentValue);
		}
	}
}
