/*
 * Shows a unit's minimap marker, choosing its material by colour-scheme index and toggling its
 * renderer.
 */
using UnityEngine;

public class UnitMiniMapView : AObject {

	public Renderer miniMapRenderer;
	public Material[] miniMapColorSchemes;

    public void SetColorScheme(int index) {
        miniMapRenderer.material = miniMapColorSchemes[index];
    }

    public void SetVisible(bool value) {
        miniMapRenderer.enabled = value;
    }
}
