/*
 * Renders unit and structure previews into textures. A camera kept disabled renders only on
 * demand. RenderUnit shows one platform and the weapon mapped for it, while RenderStructure shows
 * structures by name. Each hides everything else before rendering once into the given texture.
 * Colour schemes apply to every element.
 */
using UnityEngine;
using System;

public class UnitRenderer : MonoBehaviour {
    [Serializable]
    public class WeaponsMap {
        /// <summary>
        /// Per platform, maps a weapon choice index to an index into weapons.
        /// </summary>
        public int[] weaponIndexes;
    }

    [Serializable]
    public class RenderersElement {
        /// <summary>
        /// Filled from the root object's name while selected in the editor; RenderStructure matches
        /// on it.
        /// </summary>
        [HideInInspector] public string name;
        public GameObject rootElement;
        public SchemesElement[] schemesElements;

        public bool active { set { rootElement.SetActive(value); } }

        public void SetColorScheme(int id) {
            for (int i = 0; i < schemesElements.Length; ++i) {
                schemesElements[i].SetColorScheme(id);
            }
        }
    }

    [Serializable]
    public class SchemesElement {
        public Renderer renderer;
        public Material[] colorSchemes;

        public void SetColorScheme(int id) {
            // id must index colorSchemes; the same id is applied across all elements.
            renderer.material = colorSchemes[id];
        }
    }

    public Camera renderCamera;
    public RenderersElement[] weapons;
    public RenderersElement[] platforms;
    public WeaponsMap[] weaponsMap;
    public RenderersElement[] structures;

    /// <summary>
    /// Static cache; FindObjectOfType runs only while it is null.
    /// </summary>
    private static UnitRenderer rendererReference;

    public static UnitRenderer Find() {
        if (rendererReference == null) {
            rendererReference = FindObjectOfType<UnitRenderer>();
        }
        return rendererReference;
    }

    void Start() {
        // Disabled so it never draws each frame; Render calls draw it explicitly.
        renderCamera.enabled = false;
    }

    public void SetColorScheme(int id) {
        for (int i = 0; i < platforms.Length; ++i) {
            platforms[i].SetColorScheme(id);
        }
        for (int i = 0; i < weapons.Length; ++i) {
            weapons[i].SetColorScheme(id);
        }
        for (int i = 0; i < structures.Length; ++i) {
            structures[i].SetColorScheme(id);
        }
    }

    public void RenderUnit(int platformIndex, int weaponIndex, RenderTexture texture) {
        for (int i = 0; i < structures.Length; ++i) {
            structures[i].active = false;
        }
        for (int i = 0; i < platforms.Length; ++i) {
            platforms[i].active = i == platformIndex;
        }
        // For example, if weaponsMap[1].weaponIndexes[2] is 4, platform 1 with weapon 2 shows
        // weapons[4].
        weaponIndex = GetWeaponIndex(platformIndex, weaponIndex);
        for (int i = 0; i < weapons.Length; ++i) {
            weapons[i].active = i == weaponIndex;
        }
        // The texture stays assigned after rendering until the next call replaces it.
        renderCamera.targetTexture = texture;
        renderCamera.Render();
    }

    public void RenderStructure(string name, RenderTexture texture) {
        for (int i = 0; i < structures.Length; ++i) {
            // Every structure with a matching name is shown; no match shows none.
            structures[i].active = structures[i].name == name;
        }
        for (int i = 0; i < platforms.Length; ++i) {
            platforms[i].active = false;
        }
        for (int i = 0; i < weapons.Length; ++i) {
            weapons[i].active = false;
        }
        renderCamera.targetTexture = texture;
        renderCamera.Render();
    }


    private int GetWeaponIndex(int platformIndex, int weaponIndex) {
        return weaponsMap[platformIndex].weaponIndexes[weaponIndex];
    }

    void OnDrawGizmosSelected() {
        UpdateElementsNames(weapons);
        UpdateElementsNames(platforms);
        UpdateElementsNames(structures);
    }

    private void UpdateElementsNames(RenderersElement[] elements) {
        if (elements != null) {
            for (int i = 0; i < elements.Length; ++i) {
                // Elements without a root object are labelled Empty.
                elements[i].name = elements[i].rootElement != null ? elements[i].rootElement.name : "Empty";
            }
        }
    }
}
