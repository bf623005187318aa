/*
 * A map cell MapTile.SIZE world units wide. It supplies its mini-map mesh and world matrix to
 * MiniMap and carries editor helpers for placement and for its shadow. Map keys tiles by position
 * divided by SIZE, so the snapping done while a tile is selected keeps it on that grid.
 */
using UnityEngine;

public class MapTile : AObject
{
    public const float SIZE = 4.0f;

    public GameObject[] tiles;
    public GameObject[] tilePrefabs;

    public Mesh miniMapMesh;
    public Transform miniMapTransfrom;

    public Renderer shadowRenderer;
    public MeshFilter shadowMeshFilter;
    public Mesh[] shadowsMeshs;

    public Mesh GetMiniMapMesh()
    {
        return miniMapMesh;
    }

    public Matrix4x4 GetMiniMapWorldMatrix()
    {
        return miniMapTransfrom.localToWorldMatrix;
    }

#region EDITOR

    /// <summary>
    /// Runs while the tile is selected in the editor. It parents a loose tile under an object named
    /// Tiles if one exists, then snaps it to a multiple of SIZE with y set to 0; for example, x 5.1
    /// becomes round(1.275) × 4 = 4.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        if (transform.parent == null)
        {
            var parentObject = GameObject.Find("Tiles");
            if (parentObject != null)
            {
                transform.parent = parentObject.transform;
            }
        }

        var x = Mathf.RoundToInt(position.x / MapTile.SIZE);
        var y = Mathf.RoundToInt(position.z / MapTile.SIZE);

        position = new Vector3(x * MapTile.SIZE, 0f, y * MapTile.SIZE);
    }


    [ContextMenu("Turn Off Shadow")]
    void TurnOffShadow()
    {
        if (shadowRenderer != null)
        {
            shadowRenderer.enabled = false;
        }
    }

    [ContextMenu("Turn On Shadow")]
    void TurnOnShadow()
    {
        if (shadowRenderer != null)
        {
            shadowRenderer.enabled = true;
        }
    }

    [ContextMenu("Set Ground Shadow")]
    void SetGroundShadow()
    {
        if (shadowRenderer != null)
        {
            shadowRenderer.transform.localPosition = Vector3.zero;
        }
    }

    [ContextMenu("Set LowGround Shadow")]
    void SetLowGroundShadow()
    {
        if (shadowRenderer != null)
        {
            shadowRenderer.transform.localPosition = Vector3.down * 0.5f;
        }
    }

    /// <summary>
    /// Switches to the next mesh in shadowsMeshs, wrapping from the last to the first; if the
    /// current mesh is not in the array, nothing changes.
    /// </summary>
    [ContextMenu("Next Shadow Mesh Type")]
    void NextShadowMeshType()
    {
        if (shadowMeshFilter != null && shadowsMeshs.Length > 0)
        {
            for(int a = 0; a < shadowsMeshs.Length; a++)
            {
                if(shadowMeshFilter.sharedMesh == shadowsMeshs[a])
                {
                    shadowMeshFilter.sharedMesh = shadowsMeshs[(a + 1) % shadowsMeshs.Length];
                    break;
                }
            }
        }
    }

#endregion
}
