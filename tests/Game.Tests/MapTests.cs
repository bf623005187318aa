using System.Linq;
using UnityEngine;
using Xunit;

public class MapTests
{
    static KeyPoint Key(string name)
    {
        return Demo.map.keyPoints.First(k => k.name == name);
    }

    [Fact]
    public void MapAnswersTilesRoutesAndKeyPoints()
    {
        Demo.Start();
        var map = Demo.map;
        KeyPoint a = Key("KeyPoint A"), b = Key("KeyPoint B"), south = Key("KeyPoint South"), air = Key("KeyPoint Air");

        // Tiles by point (rounded to the tile grid) and the tiles around a point.
        Assert.Equal(new Vector3(8, 0, 4), map.GetTile(new Vector3(9.5f, 0, 3.1f)).position);
        Assert.Null(map.GetTile(new Vector3(-10, 0, 0)));
        Assert.Equal(9, map.GetMapTilesAround(new Vector3(8, 0, 8)).Count);
        Assert.Equal(4, map.GetMapTilesAround(Vector3.zero).Count);

        // The shortest route of any type crosses the air point; a ground route goes round it.
        var airPath = a.GetPath(b, Target.Type.Air);
        var groundPath = a.GetPath(b, Target.Type.Ground);
        Assert.Equal(new[] { a, air, b }, airPath.points);
        Assert.Equal(Target.Type.Air, airPath.type);
        Assert.Equal(new[] { a, south, b }, groundPath.points);
        float airLength = Vector3.Distance(a.position, air.position) + Vector3.Distance(air.position, b.position);
        float groundLength = Vector3.Distance(a.position, south.position) + Vector3.Distance(south.position, b.position);
        Assert.Equal(airLength, a.GetPathLength(b, Target.Type.Air), 3);
        Assert.Equal(groundLength, a.GetPathLength(b), 3);
        Assert.Equal(2, a.GetPaths(b).Count);
        Assert.Single(a.GetPaths(south));

        // The nearest key point skips air points for ground units.
        Assert.Equal(air, map.GetKeyPoint(air.position + Vector3.right, Target.Type.Air));
        Assert.NotEqual(air, map.GetKeyPoint(air.position + Vector3.right, Target.Type.Ground));
        Assert.Equal(a, map.GetKeyPoint(map.controlPoints[0]));
    }

    [Fact]
    public void StartPointsMineralPointsAndNavMeshDistances()
    {
        Demo.Start();
        var map = Demo.map;

        // A start point is remembered per id, and ids get different points.
        var first = map.GetStartPoint(7);
        Assert.Equal(first, map.GetStartPoint(7));
        Assert.NotEqual(first, map.GetStartPoint(8));

        // Only the faction's own control points offer their mineral point.
        Assert.Equal(map.controlPoints[0].mineralPoint, map.GetMineralPoint(Demo.player, map.controlPoints[1].position));
        Assert.Equal(map.controlPoints[1].mineralPoint, map.GetMineralPoint(Demo.enemy, map.controlPoints[0].position));

        Assert.Equal(5f, Map.GetNavMeshDistance(Vector3.zero, new Vector3(3, 0, 4), Map.LAND_MASK, 1), 3);
    }
}
