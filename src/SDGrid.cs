using System.Collections.Generic;

/// <summary>
/// A level's maze. Width and height are odd and the start tile, where the player begins, is the
/// middle one (width / 2, height / 2). Tiles are listed x-major, as Grid makes them.
/// </summary>
[System.Serializable]
public class SDGrid
{
    public int width;
    public int height;
    public int startPositionX;
    public int startPositionZ;
    public List<Tile> tiles;
    public List<GridBlock> blocks;
}
