/*
 * Indexes the scene's tiles and points of interest and answers spatial queries about them. Awake
 * maps each tile's grid cell to the tile and has every key point cache its paths against the
 * others. Later lookups round a world point to a cell and read that dictionary. StartConfiguration
 * hands out start points per id, nearest key points are chosen by straight-line distance, and
 * mineral points are chosen by NavMesh path length. A static reference, found on first use, lets
 * other components reach the map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Map : MonoBehaviour
{
    [Serializable]
    public class StartConfiguration
    {
        public ControlPoint[] startPoints;

        /// <summary>
        /// Remembers which start point each id was given, so repeated calls with one id return the
        /// same point and no two ids share one.
        /// </summary>
        private Dictionary<int, ControlPoint> startPointsMap = new Dictionary<int, ControlPoint>();

        public ControlPoint GetStartPoint(int id)
        {
            if (startPointsMap.ContainsKey(id))
                return startPointsMap[id];

            // The candidates are all start points minus the ones already assigned, so at most
            // startPoints.Length (maxPlayers) distinct ids can be given a point.
            var points = new List<ControlPoint>(startPoints);
            foreach(var point in startPointsMap.Values)
            {
                points.Remove(point);
            }

            var startPoint = points[UnityEngine.Random.Range(0, points.Count)];
            startPointsMap.Add(id, startPoint);

            return startPoint;
        }
    }

    public MiniMap miniMap;
    public Transform lightingTransform;
    public ControlPoint[] controlPoints;
    public KeyPoint[] keyPoints;
    public StartConfiguration startConfiguration;

    private const float MAX_MINERAL_RANGE = 1.5f;

    public const int MAP_MASK = -3;
    public const int LAND_MASK = 48;
    public const int AIR_MASK = 120;
    public const int JUMP_MASK = 128;

    private static Map mapReference;

    public MapTile[] tiles { get; private set; }

    /// <summary>
    /// Keyed by grid cell: world x and z divided by MapTile.SIZE and rounded, so a tile at (8, 0,
    /// -4) sits in cell (2, -1).
    /// </summary>
    private Dictionary<Vector2, MapTile> tilesMap = new Dictionary<Vector2, MapTile>();

    /// <summary>
    /// Reused by GetMapTilesAround, so the list it returns is overwritten by the next call and must
    /// not be kept.
    /// </summary>
    private List<MapTile> cachedList = new List<MapTile>();

    /// <summary>
    /// The 3×3 block of cell offsets around and including the centre, ordered from the +z row down
    /// to the -z row.
    /// </summary>
    private readonly Vector2[] tilesOffset = new Vector2[]
    {
        new Vector2(-1, 1), new Vector2(0, 1), new Vector2(1, 1),
        new Vector2(-1, 0), new Vector2(0,0), new Vector2(1, 0),
        new Vector2(-1, -1), new Vector2(0, -1), new Vector2(1, -1)
    };

    public int maxPlayers
    {
        get
        {
            return startConfiguration.startPoints.Length;
        }
    }

    /// <summary>
    /// Caches the first Map found; until one exists, each call searches again and returns null.
    /// </summary>
    public static Map Find()
    {
        if (mapReference == null)
        {
            mapReference = FindObjectOfType<Map>();
        }

        return mapReference;
    }

    private void Awake()
    {
        tiles = FindObjectsOfType<MapTile>();
        for (int a = 0; a < tiles.Length; a++)
        {
            var tile = tiles[a];
            var position = new Vector2(
                Mathf.Round(tile.position.x / MapTile.SIZE),
                Mathf.Round(tile.position.z / MapTile.SIZE));

            // Dictionary.Add throws if two tiles round to the same cell, and then the key-point
            // loop below never runs.
            tilesMap.Add(position, tile);
        }

        for(int a = 0; a < keyPoints.Length; a++)
        {
            keyPoints[a].CachePaths(keyPoints);
        }
    }

    private Vector2 GetTilePoint(Vector3 point)
    {
        return new Vector2(
            Mathf.Round(point.x / MapTile.SIZE),
            Mathf.Round(point.z / MapTile.SIZE));
    }

    public MapTile GetTile(Vector3 point)
    {
        var tilePoint = GetTilePoint(point);
        return tilesMap.ContainsKey(tilePoint) ? tilesMap[tilePoint] : null;
    }

    public List<MapTile> GetMapTilesAround(Vector3 point)
    {
        cachedList.Clear();

        var position = GetTilePoint(point);
        for (int a = 0; a < tilesOffset.Length; a++)
        {
            var tilePosition = position + tilesOffset[a];
            if (tilesMap.ContainsKey(tilePosition))
            {
                cachedList.Add(tilesMap[tilePosition]);
            }
        }

        return cachedList;
    }

    /// <summary>
    /// Air units may use any key point; other types only consider key points of type Ground.
    /// Squared distances keep the same order as real ones. Returns null when none qualify.
    /// </summary>
    public KeyPoint GetKeyPoint(Vector3 point, Target.Type type)
    {
        float minSqrDistance = float.PositiveInfinity;
        KeyPoint nearestKeyPoint = null;
        for (int a = 0; a < keyPoints.Length; a++)
        {
            var keyPoint = keyPoints[a];
            if (type == Target.Type.Air || keyPoint.type == Target.Type.Ground)
            {
                var sqrMagnitude = (point - keyPoint.position).sqrMagnitude;
                if (sqrMagnitude < minSqrDistance)
                {
                    nearestKeyPoint = keyPoint;
                    minSqrDistance = sqrMagnitude;
                }
            }
        }

        return nearestKeyPoint;
    }

    public KeyPoint GetKeyPoint(ControlPoint controlPoint)
    {
        for(int a = 0; a < keyPoints.Length; a++)
        {
            if (keyPoints[a].controlPoint == controlPoint)
                return keyPoints[a];
        }

        return null;
    }

    public ControlPoint[] GetStartPoints()
    {
        return startConfiguration.startPoints;
    }

    public ControlPoint GetStartPoint(int id)
    {
        return startConfiguration.GetStartPoint(id);
    }

    /// <summary>
    /// Considers only control points owned by the faction that have a mineral point, ranked by
    /// walking distance on LAND_MASK. An unreachable point yields Infinity and never beats the
    /// starting Infinity, so the result is null when none can be reached.
    /// </summary>
    public MineralPoint GetMineralPoint(Faction faction, Vector3 point)
    {
        float minDistance = Mathf.Infinity;
        MineralPoint mineralPoint = null;

        for (int a = 0; a < controlPoints.Length; a++)
        {
            var controlPoint = controlPoints[a];
            if (controlPoint.faction == faction && controlPoint.mineralPoint != null)
            {
                var distance = GetNavMeshDistance(point, controlPoint.mineralPoint.position, LAND_MASK, MAX_MINERAL_RANGE);
                if (distance < minDistance)
                {
                    minDistance = distance;
                    mineralPoint = controlPoint.mineralPoint;
                }
            }
        }

        return mineralPoint;
    }

    /// <summary>
    /// Both ends are snapped to the NavMesh within maxRange, falling back to the raw point. The
    /// lengths between path corners are then summed: corners (0,0,0), (3,0,0), (3,0,4) give 3 + 4 =
    /// 7. Infinity means no path was calculated.
    /// </summary>
    public static float GetNavMeshDistance(Vector3 pointA, Vector3 pointB, int areaMask, float maxRange)
    {
        var path = new NavMeshPath();
        var validPath = NavMesh.CalculatePath(
            GetNavMeshPoint(pointA, areaMask, maxRange),
            GetNavMeshPoint(pointB, areaMask, maxRange),
            areaMask, path);

        if(validPath)
        {
            float distance = 0;
            var corners = path.corners;
            for (int a = 0; a < corners.Length - 1; a++)
            {
                distance += Vector3.Distance(corners[a], corners[a + 1]);
            }

            return distance;
        }

        return Mathf.Infinity;
    }

    /// <summary>
    /// Returns the nearest NavMesh position within maxDistance on the given areas, or the input
    /// unchanged when none is found; the ref overload below reports that case as a bool.
    /// </summary>
    public static Vector3 GetNavMeshPoint(Vector3 point, int areaMask, float maxDistance = 1.0f)
    {
        NavMeshHit hit;
        if (NavMesh.SamplePosition(point, out hit, maxDistance, areaMask))
        {
            return hit.position;
        }

        return point;
    }

    public static bool GetNavMeshPoint(ref Vector3 point, int areaMask, float maxDistance = 1.0f)
    {
        NavMeshHit hit;
        if (NavMesh.SamplePosition(point, out hit, maxDistance, areaMask))
        {
            point = hit.position;
            return true;
        }

        return false;
    }

#region EDITOR

    [ContextMenu("Clean Tiles")]
    void CleanTiles()
    {
        var mapTiles = FindObjectsOfType<MapTile>();
        for (int a = 0; a < mapTiles.Length; a++)
        {
            DestroyImmediate(mapTiles[a].gameObject);
        }
    }

    [ContextMenu("Get Control Points")]
    void GetControlPoints()
    {
        controlPoints = GetComponentsInChildren<ControlPoint>();
    }

    [ContextMenu("Get KeyPoints")]
    void GetKeyPoints()
    {
        keyPoints = GetComponentsInChildren<KeyPoint>();
    }

    [ContextMenu("Check Overlay Tiles")]
    void CheckOverlayTiles()
    {
        // Compares every ordered pair, so each overlapping pair is reparented and logged twice.
        // Positions are rounded to whole units here, not to MapTile.SIZE cells as in Awake.
        var mapTiles = FindObjectsOfType<MapTile>();
        var overlayTiles = new GameObject("OverlayTiles").transform;

        for (int a = 0; a < mapTiles.Length; a++)
        {
            var tileA = mapTiles[a];
            for (int b = 0; b < mapTiles.Length; b++)
            {
                var tileB = mapTiles[b];
                if (tileA != tileB)
                {
                    var positionA = new Vector2(Mathf.RoundToInt(tileA.position.x), Mathf.RoundToInt(tileA.position.z));
                    var positionB = new Vector2(Mathf.RoundToInt(tileB.position.x), Mathf.RoundToInt(tileB.position.z));
                    if (positionA == positionB)
                    {
                        tileA.parent = overlayTiles;
                        tileB.parent = overlayTiles;

                        Debug.Log(tileA.name + " x " + tileB.name);
                    }
                }
            }
        }

        if(overlayTiles.childCount == 0)
        {
            DestroyImmediate(overlayTiles.gameObject);
        }

        Debug.Log("Check done.");
    }

#endregion
}
