/*
 * Spawns a pooled copy of this explosion and gives each of the copy's scheme renderers the
 * material at the colour scheme index.
 */
using UnityEngine;

public class HarvesterExplosionEffect : Effect
{
	public Renderer[] schemesRenderers;
	public Material[] colorSchemes;

	public void Instantiate(Vector3 position, Quaternion rotation, int colorSchemeId)
	{
		var effect = Instantiate<HarvesterExplosionEffect>(position, rotation);
		effect.SetColorScheme(colorSchemeId);
	}

	void SetColorScheme(int id)
	{
		for (int i = 0; i < schemesRenderers.Length; i++)
		{
			schemesRenderers[i].material = colorSchemes[id];
		}
	}
}
