/*
 * Recolors a beacon's model, light and minimap renderers to the faction that takes its control
 * point, but only while fog of war shows the beacon. Awake reads the first visibility and
 * subscribes to the control point, and FixedUpdate polls visibility through GetTick. A faction
 * change seen while hidden is stored and applied when the beacon next becomes visible.
 */
using UnityEngine;

public class Beacon : AObject
{
	private const int DELAY = 5;

	public ControlPoint controlPoint;
	public Renderer modelRenderer;
	public Material[] modelColorSchemes;
	public Renderer lightRenderer;
	public Material[] lightColorSchemes;
	public Renderer miniMapRenderer;
	public Material[] miniMapColorSchemes;

	private int colorSchemeId;
	private bool isColorSchemeUpdated;
	private bool visible;
	private FogOfWar fogOfWar;

	void Awake()
	{
		fogOfWar = FogOfWar.Find ();
		OnVisiblityUpdated (fogOfWar.CheckVisibility (position, 0));
		controlPoint.onFactionSet += OnControlPointFactionSet;
	}

	void OnControlPointFactionSet (ControlPoint controlPoint, Faction faction)
	{
		colorSchemeId = faction.colorSchemeId;
		if (visible) {
			SetColorScheme (colorSchemeId);
		} else {
			isColorSchemeUpdated = true;
		}
	}

	void FixedUpdate ()
	{
		if (GetTick (DELAY)) {
			bool newValue = fogOfWar.CheckVisibility (position);
			if (visible != newValue) {
				OnVisiblityUpdated (newValue);
			}
		}
	}

	void OnVisiblityUpdated (bool value)
	{
		visible = value;
		if (value && isColorSchemeUpdated) {
			SetColorScheme (colorSchemeId);
		}
	}

	/// <summary>
	/// id indexes all three material arrays, so each array needs an entry for every color scheme id
	/// in use; a null renderer is skipped.
	/// </summary>
	void SetColorScheme (int id)
	{
		if (modelRenderer != null) {
			modelRenderer.material = modelColorSchemes [id];
		}

		if (lightRenderer != null) {
			lightRenderer.material = lightColorSchemes [id];
		}

		if (miniMapRenderer != null) {
			miniMapRenderer.material = miniMapColorSchemes [id];
		}
	}
}
