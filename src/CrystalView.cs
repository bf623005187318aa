/*
 * Shows how much resource a crystal has left by choosing one of several meshes. It also gives a
 * world-space point where miners stand. Progress is stored on every call, but the mesh only
 * changes while the fog tracker reports the crystal visible, or when forced; when the crystal
 * becomes visible again, the stored progress is applied.
 */
using UnityEngine;

public class CrystalView : DefaultFogTracker
{
    public MeshFilter meshFilter;
    public Mesh[] meshes;

    public Vector3 miningOffset;
    public Vector3 miningLocation { get { return goTransform.TransformPoint(miningOffset); } }

    private float progress;

    public void SetProgress(float value, bool forced = false)
    {
        progress = value;
        if(visible || forced)
        {
            // Full progress picks mesh 0 and empty picks the last one; with 5 meshes, a progress
            // of 0.5 gives round(4 × 0.5) = 2.
            SetMesh(value == 0 ? meshes.Length - 1 : Mathf.RoundToInt((meshes.Length - 1) * (1.0f - progress)));
        }
    }

    void SetMesh(int index)
    {
        meshFilter.mesh = meshes[Mathf.Clamp(index, 0, meshes.Length - 1)];
    }

    public override void OnVisiblityUpdated(bool value)
    {
        base.OnVisiblityUpdated(value);
        if(value)
        {
            SetMesh(progress == 0 ? meshes.Length - 1 : Mathf.RoundToInt((meshes.Length - 1) * (1.0f - progress)));
        }
    }

#region EDITOR

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawSphere(miningLocation, 0.1f);
        Gizmos.DrawLine(position, miningLocation);
    }

#endregion
}
