using UnityEngine;

/// <summary>
/// Pooled bar over a unit or structure. Status 0..1 scales the bar along x; the type picks the
/// bar's material: 0 construction, 1 health.
/// </summary>
public class StatusBar : AObject
{
	public Transform bar;
	public Renderer barRenderer;
	public Material[] typeMaterials;
	public GameObject selection;

	public float status
	{
		get;
		private set;
	}

	public int type
	{
		get;
		private set;
	}

	public bool selected
	{
		get
		{
			return selection.activeSelf;
		}
		set
		{
			selection.SetActive (value);
		}
	}

	/// <summary>
	/// Attaches a pooled bar to parent at this prefab's local offset.
	/// </summary>
	public StatusBar Instantiate (Transform parent)
	{
		var output = SceneResources.Pop (gameObject, parent.position, rotation).GetComponent<StatusBar> ();
		output.parent = parent;
		output.localPosition = localPosition;
		output.selected = false;
		output.gameObject.SetActive (true);
		return output;
	}

	public void Remove ()
	{
		parent = null;
		gameObject.SetActive (false);
		SceneResources.Push (gameObject);
	}

	public void SetStatus (float rate)
	{
		status = rate;
		Vector3 scale = bar.localScale;
		scale.x = rate;
		bar.localScale = scale;
	}

	public void SetType (int value)
	{
		type = value;
		barRenderer.material = typeMaterials[value];
	}
}
