/*
 * Builds a flat frame mesh on the XZ plane at Start or from the context menu. The mesh is a square
 * of side size with an opening of size area in the centre, and a band of half the border width on
 * each side of the opening. Vertices 0–3 are the outer corners, 4–15 are a ring of twelve points
 * at the band's outer edge, and 16–19 are the corners of the opening. The UVs stretch the outer
 * square over the whole texture.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class MapBorder : MonoBehaviour
{
    public Rect uv = new Rect(0f, 0f, 1f, 1f);

    public Vector2 size = new Vector2(10, 10);
    public Vector2 area = new Vector2(6, 6);
    public Vector2 border = new Vector2(1, 1);

    void Start()
    {
        GenerateMesh();
    }
    
    [ContextMenu("Generate Mesh")]
    void GenerateMesh()
    {
        var meshFilter = GetComponent<MeshFilter>();
        meshFilter.mesh = CreateMesh();
    }

    Mesh CreateMesh()
    {
        var mesh = new Mesh();

        var halfSize = size / 2;
        var halfArea = area / 2;
        // With the defaults, halfSize is 5, halfArea is 3 and halfMaxArea is 3 + 0.5 = 3.5, so the
        // band spans 3 to 3.5 from the centre on each axis.
        var halfMaxArea = halfArea + border / 2;

        mesh.vertices = new Vector3[]
        {
            //OUTER BORDER(0-3)
            VX(-halfSize.x, -halfSize.y),
            VX(-halfSize.x, halfSize.y),
            VX(halfSize.x, halfSize.y ),
            VX(halfSize.x, -halfSize.y),
            //INNER BORDER(4-7)
            VX(-halfMaxArea.x, -halfMaxArea.y),
            VX(-halfMaxArea.x, -halfArea.y),
            VX(-halfMaxArea.x, halfArea.y),
            VX(-halfMaxArea.x, halfMaxArea.y),
            //INNER BORDER(8-11)
            VX(-halfArea.x, halfMaxArea.y),
            VX(halfArea.x, halfMaxArea.y),
            VX(halfMaxArea.x, halfMaxArea.y),
            VX(halfMaxArea.x, halfArea.y),
            //INNER BORDER(12-15)
            VX(halfMaxArea.x, -halfArea.y),
            VX(halfMaxArea.x, -halfMaxArea.y),
            VX(halfArea.x, -halfMaxArea.y),
            VX(-halfArea.x, -halfMaxArea.y),
            //AREA (16- 19)
            VX(-halfArea.x, -halfArea.y),
            VX(-halfArea.x, halfArea.y),
            VX(halfArea.x, halfArea.y ),
            VX(halfArea.x, -halfArea.y)
        };

        // Ring vertices lie at 0.5/4 and 3.5/4 on each axis and the opening's corners at 1.5/4 and
        // 2.5/4, so the band always samples the same slice of the texture whatever the sizes are.
        mesh.uv = new Vector2[]
        {
            //OUTER BORDER(0-3)
            UV(0,0),
            UV(0,1),
            UV(1,1),
            UV(1,0),
            //INNER BORDER(4-7)
            UV(0.5f / 4, 0.5f / 4),
            UV(0.5f / 4, 1.5f / 4),
            UV(0.5f / 4, 2.5f / 4),
            UV(0.5f / 4, 3.5f / 4),
            //INNER BORDER(8-11)
            UV(1.5f / 4, 3.5f / 4),
            UV(2.5f / 4, 3.5f / 4),
            UV(3.5f / 4, 3.5f / 4),
            UV(3.5f / 4, 2.5f / 4),
            //INNER BORDER(12-15)
            UV(3.5f / 4, 1.5f / 4),
            UV(3.5f / 4, 0.5f / 4),
            UV(2.5f / 4, 0.5f / 4),
            UV(1.5f / 4, 0.5f / 4),
            //AREA (16- 19)
            UV(1.5f / 4, 1.5f / 4),
            UV(1.5f / 4, 2.5f / 4),
            UV(2.5f / 4, 2.5f / 4 ),
            UV(2.5f / 4, 1.5f / 4)
        };

        // Triangles fill the region between the outer corners 0–3 and the ring, then the band
        // between the ring and vertices 16–19. No triangle spans the opening itself, so the
        // opening stays empty.
        mesh.triangles = new int[]
        {
            0, 1, 4,
            1, 7, 4,

            4, 5, 15,
            5, 16, 15,
            5, 6, 16,
            6, 17, 16,
            6, 7, 17,
            7, 8, 17,
            
            1, 2, 7,
            7, 2, 10,
            17, 8, 9,
            9, 18, 17,
            9, 10, 18,
            10, 11, 18,

            2, 13, 10,
            13, 2, 3,

            18, 11, 19,
            11, 12, 19,
            12, 14, 19,
            12, 13, 14,

            0, 4, 13,
            0,13,3,

            16,19,15,
            15,19,14
        };

        // One white colour per vertex, so the colour array matches the vertex count.
        var colors = new Color[mesh.vertices.Length];
        for (int a = 0; a < colors.Length; a++)
        {
            colors[a] = Color.white;
        }

        mesh.colors = colors;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        return mesh;
    }

    /// <summary>
    /// Maps a 2D point onto the XZ plane at height 0.
    /// </summary>
    Vector3 VX(float x, float y)
    {
        return new Vector3(x, 0, y);
    }

    Vector2 UV(float u, float v)
    {
        return new Vector2(u, v);
    }
}
