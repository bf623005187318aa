/*
 * Reports a structure's fog-of-war visibility, treating allied structures as visible at once. Once
 * the structure has been seen, marked latches true, and polling and further updates stop until
 * Init runs again.
 */
using UnityEngine;

public class StructureFogTracker : AObject
{
	private const int DELAY = 5;

	public Structure structure;

	private bool marked;
	private bool visible;
	private FogOfWar fogOfWar;

	public void Init (bool ally)
	{
		marked = false;
		if (ally) {
			OnVisiblityUpdated (true);
		} else {
			if (fogOfWar == null) {
				fogOfWar = FogOfWar.Find ();
			}
			OnVisiblityUpdated (fogOfWar.CheckVisibility (position));
		}
	}

	void FixedUpdate ()
	{
		if (!marked && GetTick (DELAY)) {
			bool newValue = fogOfWar.CheckVisibility (position);
			if (visible != newValue) {
				OnVisiblityUpdated (newValue);
			}
		}
	}

	public void OnVisiblityUpdated (bool value)
	{
		if (!marked) {
			marked = value;
			visible = value;
			structure.SetVisible (visible);
		}
	}
}
