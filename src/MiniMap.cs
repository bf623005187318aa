/*
 * Merges every map tile's mini-map mesh into one mesh at Start. Converts mini-map coordinates to
 * world points through the mini-map camera.
 */
using UnityEngine;

public class MiniMap : MonoBehaviour
{
    public Camera miniMapCamera;
    public MeshFilter meshFilter;

    private Transform cameraTransform;
    private float mapSize;

    void Start()
    {
        var map = Map.Find();
        if(map != null)
        {
            var tiles = map.tiles;
            var combinedMesh = new Mesh();

            var combine = new CombineInstance[tiles.Length];
            for (int a = 0; a < combine.Length; a++)
            {
                combine[a].mesh = tiles[a].GetMiniMapMesh();
                combine[a].transform = tiles[a].GetMiniMapWorldMatrix();
            }

            combinedMesh.CombineMeshes(combine);
            meshFilter.mesh = combinedMesh;
        }
    }

    public Vector3 GetWorldPoint(Vector2 miniMapPoint)
    {
        if(cameraTransform == null)
        {
            cameraTransform = miniMapCamera.transform;
            mapSize = miniMapCamera.orthographicSize;
        }

        // The camera transform and orthographic size are read on the first call only. A point
        // (0.5, -1) becomes camera-local (0.5·size, −size, 0) and is then transformed to world
        // space.
        return cameraTransform.TransformPoint(new Vector3(miniMapPoint.x * mapSize, miniMapPoint.y * mapSize, 0));
    }
}
