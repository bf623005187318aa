/*
 * Setting size stores the new size and at once rebuilds the four corner vertices, UVs and two
 * triangles; writing meshSize directly changes nothing on screen until size is set next.
 */
using UnityEngine;

/// <summary>
/// Keeps the quad mesh of its MeshFilter at the given size, centred on the object.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class MeshEditor : MonoBehaviour {

    public Vector2 meshSize = Vector2.one;

    #region Params

    public Vector2 size {
        get {
            return meshSize;
        }
        set {
            meshSize = value;
            UpdateMesh();
        }
    }

    #endregion

    #region Mesh

    void UpdateMesh() {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        float x = meshSize.x / 2;
        float y = meshSize.y / 2;

        mesh.vertices = new Vector3[] {
            new Vector3(-x, -y, 0),
            new Vector3(x, -y, 0),
            new Vector3(-x, y, 0),
            new Vector3(x, y, 0)
        };
        mesh.uv = new Vector2[] {
            new Vector2(0, 0),
            new Vector2(1, 0),
            new Vector2(0, 1),
            new Vector2(1, 1)
        };
        // Corners are 0 bottom-left, 1 bottom-right, 2 top-left, 3 top-right; both triangles wind
        // clockwise seen from -z, the face Unity draws.
        mesh.triangles = new int[] { 0, 2, 1, 2, 3, 1 };
        mesh.RecalculateBounds();
    }

    #endregion
}
