/*
 * Spawns a copy of this effect at the unit's position and rotation, then paints every listed
 * renderer with the material for the unit's faction colour scheme.
 */
using UnityEngine;

public class UnitExplosionEffect : Effect {
    public Renderer[] schemesRenderers;
    public Material[] colorSchemes;

    public void Instantiate(Unit unit) {
        UnitExplosionEffect effect = Instantiate<UnitExplosionEffect>(unit.position, unit.rotation);
        effect.SetColorScheme(unit.faction.colorSchemeId);
    }

    void SetColorScheme(int id) {
        for (int i = 0; i < schemesRenderers.Length; i++) {
            schemesRenderers[i].material = colorSchemes[id];
        }
    }
}
