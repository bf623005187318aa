/*
 * Forms a waypoint graph in which each node lists its neighbours in connections and may sit next
 * to a control point. CachePaths runs a shortest-distance search from this node to each given node
 * and stores up to two routes per destination: the best route over any node type, and, when that
 * route needs flight, a second one limited to ground neighbours. GetPath, GetPaths and
 * GetPathLength only read this cache, so CachePaths must have run for a destination before they
 * are asked about it. KeyPath holds one route as an ordered node list, its summed length and its
 * movement type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KeyPoint : AObject
{
    [System.Serializable]
    public class KeyPath
    {
        /// <summary>
        /// Sorts routes by ascending length and treats equal lengths as 0.
        /// </summary>
        public class LengthComparer : Comparer<KeyPath>
        {
            public override int Compare(KeyPath a, KeyPath b)
            {
                if (a.length == b.length)
                    return 0;

                return a.length < b.length ? -1 : 1;
            }
        }

        public KeyPath()
        {
            points = new List<KeyPoint>();
        }

        /// <summary>
        /// Nodes run from start to destination, because FindPath walks back from the destination
        /// and AddPoint inserts each node at the front.
        /// </summary>
        public List<KeyPoint> points { get; private set; }
        public float length { get; private set; }
        public Target.Type type { get; private set; }

        public string log
        {
            get
            {
                // Produces text such as "L : 12; A : Ground; P : A B C", with the length rounded
                // to the nearest whole number and the node names in route order.
                string text = string.Format("L : {0}; A : {1}; P :", Mathf.RoundToInt(length), type);

                for (int n = 0; n < points.Count; n++)
                    text += string.Format(" {0}", points[n].name);

                return text;
            }
        }

        public KeyPoint GetPenultPoint()
        {
            // Returns the node just before the destination, or null when the route has fewer than
            // two nodes.
            return points.Count > 1 ? points[points.Count - 2] : null;
        }

        public KeyPoint GetNextPoint(int index = 0)
        {
            // With the default index 0 this is the first node after the start; it returns null
            // when index + 1 runs past the end.
            return index + 1 < points.Count ? points[index + 1] : null;
        }

        public void AddPoint(KeyPoint point)
        {
            // Each new front node adds its distance to the previous front node, and the first node
            // adds nothing. For example, adding C, then B at distance 3, then A at distance 4
            // gives a length of 7.
            if (points.Count > 0)
                length += Vector3.Distance(points[0].position, point.position);

            points.Insert(0, point);

            // The type only moves from Ground to Air, so one air node anywhere on the route makes
            // the whole route Air.
            if (type == Target.Type.Ground && point.type == Target.Type.Air)
                type = Target.Type.Air;
        }

        public void GetPoints(List<Vector3> list)
        {
            list.Clear();

            // Starts at index 1, which leaves the start node out; the list is cleared first, so
            // the caller's earlier contents are lost.
            for (int n = 1; n < points.Count; n++)
                list.Add(points[n].position);
        }
    }

    public Target.Type type;

    public ControlPoint controlPoint;
    public List<KeyPoint> connections;
    public List<List<KeyPath>> keyPaths;

    /// <summary>
    /// Maps each destination to its routes from this node and is filled only by CachePaths. The
    /// unrestricted route comes first, followed by the ground-limited one when it was searched and
    /// found.
    /// </summary>
    Dictionary<KeyPoint, List<KeyPath>> cachedMap = new Dictionary<KeyPoint, List<KeyPath>>();

    public bool IsConnected(KeyPoint keyPoint)
    {
        return connections.Contains(keyPoint);
    }

    /// <summary>
    /// True when this node's control point, or the control point of any directly connected node,
    /// belongs to a listed faction; nodes without a control point are skipped.
    /// </summary>
    public bool GetFactionInfluence(List<Faction> factions)
    {
        if (controlPoint != null)
            if (factions.Contains(controlPoint.faction))
                return true;

        for (int n = 0; n < connections.Count; n++)
            if (connections[n].controlPoint != null)
                if (factions.Contains(connections[n].controlPoint.faction))
                    return true;

        return false;
    }

    public bool GetFactionInfluence(Faction faction)
    {
        if (controlPoint != null)
            if (controlPoint.faction == faction)
                return true;

        for (int n = 0; n < connections.Count; n++)
            if (connections[n].controlPoint != null)
                if (connections[n].controlPoint.faction == faction)
                    return true;

        return false;
    }

    public float GetPathLength(KeyPoint point, Target.Type type = Target.Type.Ground)
    {
        // The indexer throws KeyNotFoundException if CachePaths never cached this point.
        List<KeyPath> paths = cachedMap[point];

        // An Air request takes the first cached route. A Ground request takes the first route
        // whose type is Ground, and returns infinity when there is none.
        for (int n = 0; n < paths.Count; n++)
            if (type == Target.Type.Air || paths[n].type == Target.Type.Ground)
                return paths[n].length;

        return float.PositiveInfinity;
    }

    /// <summary>
    /// Dijkstra search from this node. Each round picks the open node with the smallest distance so
    /// far and stops when that node is finalPoint; otherwise it closes the node and relaxes its
    /// neighbours by straight-line distance. It returns null when finalPoint cannot be reached.
    /// </summary>
    KeyPath FindPath(KeyPoint finalPoint, Target.Type pathType = Target.Type.Air)
    {
        List<KeyPoint> opened = new List<KeyPoint>();
        List<KeyPoint> closed = new List<KeyPoint>();

        Dictionary<KeyPoint, float> length = new Dictionary<KeyPoint, float>();
        Dictionary<KeyPoint, KeyPoint> cameFrom = new Dictionary<KeyPoint, KeyPoint>();

        length.Add(this, 0);
        cameFrom.Add(this, null);

        opened.Add(this);

        KeyPoint current = null;

        while (opened.Count > 0)
        {
            float min = Mathf.Infinity;

            for (int n = 0; n < opened.Count; n++)
            {
                KeyPoint vertex = opened[n];

                float vertexValue = length[vertex];

                if (vertexValue < min)
                {
                    min = vertexValue;
                    current = vertex;
                }
            }

            // The goal test is made only on the node picked as cheapest, not when a neighbour is
            // first reached, so the route that comes back is a shortest one.
            if (current == finalPoint)
            {
                KeyPath keyPath = new KeyPath();

                KeyPoint point = current;

                // Follows cameFrom from the destination back to the start, whose predecessor is
                // null, and AddPoint's prepending leaves the route in forward order.
                while (point != null)
                {
                    keyPath.AddPoint(point);
                    point = cameFrom[point];
                }

                return keyPath;
            }

            closed.Add(current);
            opened.Remove(current);

            foreach (KeyPoint neighbor in current.connections)
            {
                if (neighbor != current)
                {
                    // An Air search accepts every neighbour, while a Ground search accepts only
                    // ground neighbours; the start node is always included, whatever its type.
                    if (neighbor.type == Target.Type.Ground || pathType == Target.Type.Air)
                    {
                        if (!closed.Contains(neighbor))
                        {
                            float value = length[current] + Vector3.Distance(neighbor.position, current.position);

                            if (opened.Contains(neighbor))
                            {
                                // Only a shorter total replaces the stored distance and
                                // predecessor of a node that is already open.
                                if (value < length[neighbor])
                                {
                                    length[neighbor] = value;
                                    cameFrom[neighbor] = current;
                                }
                            }
                            else
                            {
                                length.Add(neighbor, value);
                                cameFrom.Add(neighbor, current);
                                opened.Add(neighbor);
                            }
                        }
                    }
                }
            }
        }

        return null;
    }

    public List<KeyPath> GetPaths(KeyPoint point)
    {
        return cachedMap[point];
    }

    /// <summary>
    /// Applies the same selection rule as GetPathLength but returns the route itself, or null when
    /// no route qualifies.
    /// </summary>
    public KeyPath GetPath(KeyPoint point, Target.Type type = Target.Type.Ground)
    {
        List<KeyPath> paths = cachedMap[point];

        for (int n = 0; n < paths.Count; n++)
            if (type == Target.Type.Air || paths[n].type == Target.Type.Ground)
                return paths[n];

        return null;
    }

    public void CachePaths(KeyPoint[] points)
    {
        for (int n = 0; n < points.Length; n++)
        {
            KeyPoint point = points[n];

            // Dictionary.Add throws on a repeated key, so each destination may be cached only once
            // across all calls.
            cachedMap.Add(point, new List<KeyPath>());

            KeyPath path = FindPath(point, Target.Type.Air);

            if (path != null)
            {
                cachedMap[point].Add(path);

                // The ground-limited search runs only when the best route needs flight; a best
                // route of type Ground already serves both kinds of request.
                if (path.type == Target.Type.Air)
                {
                    path = FindPath(point, Target.Type.Ground);

                    if (path != null)
                        cachedMap[point].Add(path);
                }
            }
        }
    }

    [ContextMenu("Remove Connections")]
    void RemoveConnections()
    {
        // Removes this node from each neighbour's list as well, so no link to it is left on either
        // side.
        for (int n = 0; n < connections.Count; n++)
            connections[n].connections.Remove(this);

        connections.Clear();
    }

    [ContextMenu("Remove Null Connection")]
    void RemoveNullConnection()
    {
        // The index only advances when nothing was removed, because RemoveAt shifts the next item
        // into slot n.
        int n = 0;

        while (n < connections.Count)
        {
            if (connections[n] == null)
                connections.RemoveAt(n);
            else
                n++;
        }
    }

    [ContextMenu("Log Information")]
    void LogInformation()
    {
        foreach (KeyPoint keyPoint in cachedMap.Keys)
        {
            Debug.Log(string.Format("<=== {0} ===>", keyPoint.name));

            foreach (KeyPath keyPath in cachedMap[keyPoint])
                Debug.Log(keyPath.log);

            Debug.Log("========================");
        }
    }

    void OnDrawGizmos()
    {
        if (controlPoint != null)
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(position, controlPoint.position);
            Gizmos.DrawWireCube(controlPoint.position, Vector3.one * 2f);
        }

        // Air nodes, and any link that touches an air node, are drawn blue; everything else is
        // drawn cyan.
        if (type == Target.Type.Air)
            Gizmos.color = Color.blue;
        else
            Gizmos.color = Color.cyan;

        Gizmos.DrawSphere(position, 0.5f);

        if (connections != null)
        {
            for (int n = 0; n < connections.Count; n++)
            {
                KeyPoint point = connections[n];

                if (point != null)
                {
                    if (point.type == Target.Type.Air || type == Target.Type.Air)
                        Gizmos.color = Color.blue;
                    else
                        Gizmos.color = Color.cyan;

                    Gizmos.DrawLine(point.position, position);
                }
            }
        }
    }

    void OnDrawGizmosSelected()
    {
        if (connections != null)
        {
            for (int n = 0; n < connections.Count; n++)
            {
                KeyPoint point = connections[n];

                if (point != null)
                {
                    // Selecting a node in the editor writes this node into each neighbour's
                    // connections, which makes every link two-way; null entries are only logged.
                    if (!point.connections.Contains(this))
                        point.connections.Add(this);
                }
                else
                    Debug.Log("Null Connection");
            }
        }

        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(position, 1f);
    }
}
