/*
 * Builds level 5 with Play, indexes every Tile by its (x, y) and checks the generated 19 by 15
 * maze tile by tile: an outer wall ring with a path just inside it, neighbour links at fixed
 * offsets, wall blocks, no dead ends, intersection flags and the straight links between
 * intersections. A breadth-first walk from the centre tile then confirms that every path tile
 * joins one network.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules of the maze that the generator makes, read on the largest level.</summary>
public class MazeTests
{
    /// <summary>
    /// The one-tile offset for each direction; East steps to x−1 and West to x+1, and the neighbour
    /// and node checks below compare positions against exactly these offsets.
    /// </summary>
    private static readonly Dictionary<TileDirection, (int x, int y)> steps = new Dictionary<TileDirection, (int, int)> {
        [TileDirection.North] = (0, 1), [TileDirection.East] = (-1, 0), [TileDirection.South] = (0, -1), [TileDirection.West] = (1, 0),
        [TileDirection.NorthEast] = (-1, 1), [TileDirection.NorthWest] = (1, 1), [TileDirection.SouthEast] = (-1, -1), [TileDirection.SouthWest] = (1, -1)
    };

    [Fact]
    public void GeneratorMakesARingedConnectedMazeWithoutDeadEnds()
    {
        Play.Start(2, 5);
        Play.LoadLevel(5);
        int width = 19, height = 15;
        var tiles = Play.FindAll<Tile>().ToDictionary(t => (t.x, t.y));
        bool IsPath(int x, int y) => tiles[(x, y)].type == 0;
        // 19 × 15 = 285 tiles, so the level holds one tile per cell and no duplicates, since
        // ToDictionary would throw on a repeated position.
        Assert.Equal(width * height, tiles.Count);

        foreach (var tile in tiles.Values) {
            int x = tile.x, y = tile.y;
            // Ring tiles must be walls and tiles one step inside must be paths; (1, 7), for
            // example, has to be a path, while the interior is left unchecked.
            bool ring = x == 0 || y == 0 || x == width - 1 || y == height - 1;
            bool besideRing = !ring && (x == 1 || y == 1 || x == width - 2 || y == height - 2);
            Assert.True(ring ? !IsPath(x, y) : besideRing ? IsPath(x, y) : true);

            // Neighbours lie in the directions as SmallBlock reads them
            Assert.Equal(steps.Count(s => tiles.ContainsKey((x + s.Value.x, y + s.Value.y))), tile.neighbors.Count);
            // A corner such as (0, 0) gets three neighbours, North, West and NorthWest, because
            // the other five offsets fall outside the grid.
            Assert.All(tile.neighbors, n => Assert.Equal((x + steps[n.direction].x, y + steps[n.direction].y), (n.tile.x, n.tile.y)));

            // Every wall inside the ring belongs to the block of the walls beside it
            Assert.Equal(!ring && !IsPath(x, y), tile.gridBlock != null);
            if (tile.gridBlock != null) {
                Assert.Contains(tile, tile.gridBlock.tiles);
                // Only neighbours whose direction is at or before West in the enum's order count,
                // so adjacent walls in those directions must share the very same block object.
                Assert.All(tile.neighbors.Where(n => n.direction <= TileDirection.West && n.tile.type == 1 && n.tile.gridBlock != null), n => Assert.Same(tile.gridBlock, n.tile.gridBlock));
            }
            if (!IsPath(x, y)) {
                continue;
            }

            var open = tile.neighbors.Where(n => n.direction <= TileDirection.West && n.tile.type == 0).ToList();
            // Two or more open ways means no dead ends, and a path tile is an intersection unless
            // it has exactly two ways sharing an x or a y; open North and South is straight, North
            // and East is a corner and so counts.
            Assert.True(open.Count >= 2);
            bool straight = open.Count == 2 && (open[0].tile.x == open[1].tile.x || open[0].tile.y == open[1].tile.y);
            Assert.Equal(!straight, tile.isIntersection);

            // From an intersection, straight along each open way to the next one
            Assert.Equal(tile.isIntersection ? open.Count : 0, tile.nodeNeighbors.Count);
            foreach (var node in tile.nodeNeighbors) {
                var (stepX, stepY) = steps[node.direction];
                // The distance is the step count along the single axis: a node four tiles north
                // gives 4, expects (x, y + 4) and requires y + 1 to y + 3 to be non-intersection
                // path.
                int distance = System.Math.Abs(node.tile.x - x) + System.Math.Abs(node.tile.y - y);
                Assert.Equal((x + stepX * distance, y + stepY * distance), (node.tile.x, node.tile.y));
                Assert.True(node.tile.isIntersection);
                for (int i = 1; i < distance; i++) {
                    Assert.True(IsPath(x + stepX * i, y + stepY * i) && !tiles[(x + stepX * i, y + stepY * i)].isIntersection);
                }
            }
        }

        // One path, reached from the start tile
        var reached = new HashSet<Tile> { tiles[(width / 2, height / 2)] };
        var frontier = new Queue<Tile>(reached);
        while (frontier.Count > 0) {
            // reached.Add in the filter both skips tiles already seen and marks new ones, so each
            // tile is queued at most once.
            foreach (var n in frontier.Dequeue().neighbors.Where(n => n.direction <= TileDirection.West && n.tile.type == 0 && reached.Add(n.tile))) {
                frontier.Enqueue(n.tile);
            }
        }
        // Equal counts prove that no path tile lies outside the network grown from the centre (9,
        // 7).
        Assert.Equal(tiles.Values.Count(t => t.type == 0), reached.Count);
    }
}
