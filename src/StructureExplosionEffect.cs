/*
 * Spawns a copy of this effect through Effect's Instantiate and gives every listed renderer the
 * material at colorSchemeId, which must index colorSchemes.
 */
using UnityEngine;

public class StructureExplosionEffect : Effect {
	public Renderer[] schemesRenderers;
	public Material[] colorSchemes;

	public void Instantiate (Vector3 position, Quaternion rotation, int colorSchemeId) {
		var effect = Instantiate<StructureExplosionEffect>(position, rotation);
		effect.SetColorScheme(colorSchemeId);
	}

	private void SetColorScheme (int id) {
		for (int i = 0; i < schemesRenderers.Length; i++)
			schemesRenderers[i].material = colorSchemes[id];
	}
}
