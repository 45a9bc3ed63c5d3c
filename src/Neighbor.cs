/// <summary>
/// A tile next to another one, or the next intersection along a path, in the given direction.
/// </summary>
public class Neighbor
{
    public TileDirection direction;
    public Tile tile;
}
