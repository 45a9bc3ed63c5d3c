using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes the maze in a grid whose tiles are all path: the outer ring is wall and a path runs
/// along it; inside, wall blocks stand on the tiles whose x and y are both even, and walls join
/// them, in random order, wherever that leaves no dead end and no path cut off. So width and
/// height must be 3 more than a multiple of 4, which puts the middle start tile on the path.
/// </summary>
public static class GridGenerator
{
    // The four straight directions first, then the diagonals
    private static readonly TileDirection[] directions = {
        TileDirection.North, TileDirection.East, TileDirection.South, TileDirection.West,
        TileDirection.NorthEast, TileDirection.NorthWest, TileDirection.SouthEast, TileDirection.SouthWest
    };
    private static readonly int[] stepX = { 0, -1, 0, 1, -1, 1, -1, 1 };
    private static readonly int[] stepY = { 1, 0, -1, 0, 1, 1, -1, -1 };

    public static void Generate(SDGrid grid)
    {
        int width = grid.width;
        int height = grid.height;
        var wall = new bool[width, height];
        var joints = new List<(int x, int y)>();

        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                wall[x, y] = IsOuterRing(grid, x, y) || (x % 2 == 0 && y % 2 == 0);

                // A joint lies between two wall blocks, one path tile away from the outer ring
                if (x >= 2 && y >= 2 && x <= width - 3 && y <= height - 3 && (x + y) % 2 == 1) {
                    joints.Add((x, y));
                }
            }
        }

        while (joints.Count > 0) {
            int index = Random.Range(0, joints.Count);
            var (x, y) = joints[index];
            joints.RemoveAt(index);

            // The two path tiles that the joint connects
            int ax = x % 2 == 0 ? x - 1 : x;
            int ay = x % 2 == 0 ? y : y - 1;
            int bx = x % 2 == 0 ? x + 1 : x;
            int by = x % 2 == 0 ? y : y + 1;

            if (CountOpenSides(wall, ax, ay) > 2 && CountOpenSides(wall, bx, by) > 2) {
                wall[x, y] = true;

                if (!IsConnected(grid, wall)) {
                    wall[x, y] = false;
                }
            }
        }

        foreach (var tile in grid.tiles) {
            if (wall[tile.x, tile.y]) {
                tile.SetType(1);
            }

            for (int d = 0; d < directions.Length; d++) {
                int x = tile.x + stepX[d];
                int y = tile.y + stepY[d];

                if (x >= 0 && y >= 0 && x < width && y < height) {
                    tile.neighbors.Add(new Neighbor { direction = directions[d], tile = GetTile(grid, x, y) });
                }
            }
        }

        AddBlocks(grid, wall);
        SetIntersections(grid, wall);
    }

    private static bool IsOuterRing(SDGrid grid, int x, int y)
    {
        return x == 0 || y == 0 || x == grid.width - 1 || y == grid.height - 1;
    }

    private static Tile GetTile(SDGrid grid, int x, int y)
    {
        return grid.tiles[x * grid.height + y];
    }

    private static int CountOpenSides(bool[,] wall, int x, int y)
    {
        int count = 0;

        for (int d = 0; d < 4; d++) {
            if (!wall[x + stepX[d], y + stepY[d]]) {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// True when every path tile can be reached from the start tile.
    /// </summary>
    private static bool IsConnected(SDGrid grid, bool[,] wall)
    {
        var reached = new bool[grid.width, grid.height];
        var open = new Stack<(int x, int y)>();
        int pathCount = 0;
        int reachedCount = 0;

        foreach (var isWall in wall) {
            if (!isWall) {
                pathCount++;
            }
        }

        open.Push((grid.startPositionX, grid.startPositionZ));
        reached[grid.startPositionX, grid.startPositionZ] = true;

        while (open.Count > 0) {
            var (x, y) = open.Pop();
            reachedCount++;

            for (int d = 0; d < 4; d++) {
                int nx = x + stepX[d];
                int ny = y + stepY[d];

                if (!wall[nx, ny] && !reached[nx, ny]) {
                    reached[nx, ny] = true;
                    open.Push((nx, ny));
                }
            }
        }
        return reachedCount == pathCount;
    }

    /// <summary>
    /// One grid block for each group of joined wall tiles inside the outer ring.
    /// </summary>
    private static void AddBlocks(SDGrid grid, bool[,] wall)
    {
        var inBlock = new bool[grid.width, grid.height];

        foreach (var tile in grid.tiles) {
            if (!wall[tile.x, tile.y] || IsOuterRing(grid, tile.x, tile.y) || inBlock[tile.x, tile.y]) {
                continue;
            }

            var block = new GridBlock();
            var open = new Stack<Tile>();
            open.Push(tile);
            inBlock[tile.x, tile.y] = true;

            while (open.Count > 0) {
                var blockTile = open.Pop();
                block.tiles.Add(blockTile);

                for (int d = 0; d < 4; d++) {
                    int x = blockTile.x + stepX[d];
                    int y = blockTile.y + stepY[d];

                    if (wall[x, y] && !IsOuterRing(grid, x, y) && !inBlock[x, y]) {
                        inBlock[x, y] = true;
                        open.Push(GetTile(grid, x, y));
                    }
                }
            }
            grid.blocks.Add(block);
        }
    }

    /// <summary>
    /// Intersections are the path tiles where the path branches or turns. Each gets, for every
    /// open direction, the next intersection straight along the path.
    /// </summary>
    private static void SetIntersections(SDGrid grid, bool[,] wall)
    {
        foreach (var tile in grid.tiles) {
            if (!wall[tile.x, tile.y]) {
                bool straight = wall[tile.x, tile.y + 1] == wall[tile.x, tile.y - 1] && wall[tile.x - 1, tile.y] == wall[tile.x + 1, tile.y];
                tile.SetIntersection(CountOpenSides(wall, tile.x, tile.y) != 2 || !straight);
            }
        }

        foreach (var tile in grid.tiles) {
            if (!tile.isIntersection) {
                continue;
            }

            for (int d = 0; d < 4; d++) {
                int x = tile.x + stepX[d];
                int y = tile.y + stepY[d];

                if (wall[x, y]) {
                    continue;
                }

                while (!GetTile(grid, x, y).isIntersection) {
                    x += stepX[d];
                    y += stepY[d];
                }
                tile.nodeNeighbors.Add(new Neighbor { direction = directions[d], tile = GetTile(grid, x, y) });
            }
        }
    }
}
