/// <summary>
/// Directions between tiles, as SmallBlock reads them: East is the tile at x - 1, West x + 1,
/// North y + 1, South y - 1, and the diagonals combine them (SouthEast is x - 1, y - 1).
/// </summary>
public enum TileDirection
{
    North,
    East,
    South,
    West,
    NorthEast,
    NorthWest,
    SouthEast,
    SouthWest
}
