/*
 * Represents a build slot that holds one structure, shows the owning faction's light color and
 * drives the construction animation. Construction mode plays the animation over the structure's
 * construction vertices, and Default stops it. Fog of war visibility is polled in FixedUpdate and
 * passed on to the animation. A color change made while hidden is applied when the platform
 * becomes visible, unless it was forced.
 */
using UnityEngine;

public class Platform : InteractiveElement
{
	private const int DELAY = 5;

	public enum Mode
	{
		Default,
		Construction
	}

	public Renderer lightRenderer;
	public Transform lightTransform;
	public Material[] colorSchemes;
	public UICursor selection;
	public Faction faction;
	public Structure structure;
	public Vector3 direction;
	public ConstructionAnimation constructionAnimation;
	public Mode mode;

	private int colorSchemeId;
	private bool isColorSchemeUpdated;
	private bool visible;
	private FogOfWar fogOfWar;

	void Awake ()
	{
		fogOfWar = FogOfWar.Find ();
		OnVisiblityUpdated (fogOfWar.CheckVisibility (position));
		RegisterElement ();
		SetSelect (false);
	}

	/// <summary>
	/// Attaching a structure moves it to this platform's position and turns it toward direction;
	/// clearing it also stops the construction animation.
	/// </summary>
	public void SetStructure (Structure value)
	{
		structure = value;
		if (structure != null) {
			structure.SetPlatform (this);
			structure.position = position;
			structure.rotation = Quaternion.LookRotation (direction, Vector3.up);
		} else {
			SetMode (Mode.Default);
		}
	}

	public void SetMode (Mode value)
	{
		if (mode != value) {
			mode = value;
			if (mode == Mode.Default) {
				constructionAnimation.Stop ();
			} else if (structure != null) {
				constructionAnimation.Play (structure.constructionVertices);
			}
		}
	}

	public void SetFaction (Faction value)
	{
		faction = value;
		// Platforms of factions that are not the player are marked disabled.
		disable = !faction.player;
		SetColorScheme (faction.colorSchemeId, false);
	}

	public void SetColorScheme (int value, bool forced = false)
	{
		colorSchemeId = value;
		if (forced || visible) {
			lightRenderer.material = colorSchemes [colorSchemeId];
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
		constructionAnimation.SetVisible (value);
		if (value && isColorSchemeUpdated) {
			lightRenderer.material = colorSchemes [colorSchemeId];
		}
	}

	public override void SetSelect (bool value)
	{
		selection.show = value;
	}

	void OnDrawGizmosSelected ()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawWireSphere (pivot, bound);
		Gizmos.color = Color.blue;
		Gizmos.DrawLine (position, position + direction);
	}
}
