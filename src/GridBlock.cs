using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A group of joined wall tiles inside the outer ring. Once the player has explored every small
/// block of it that can be reached, the whole block is explored and turns fully explored.
/// </summary>
[System.Serializable]
public class GridBlock
{
    public List<Tile> tiles = new List<Tile>();
    public bool isFullyExplored;
    public int totalBlockAmount;
    public int exploredBlockAmount;
    public int totalBorderBlockAmount;
    public int exploredBorderBlockAmount;

    /// <summary>
    /// Links the tiles to this block, so that their small blocks count for it and not for the
    /// level's outer ring.
    /// </summary>
    public void SetBorderTiles()
    {
        foreach (var tile in tiles) {
            tile.gridBlock = this;
        }
    }

    /// <summary>
    /// Counts all small blocks, and those still border tiles after SetupRays: the ones that rays
    /// can reach.
    /// </summary>
    public void InitBlockAmounts()
    {
        totalBlockAmount = 0;
        totalBorderBlockAmount = 0;

        foreach (var tile in tiles) {
            foreach (var smallBlock in tile.smallBlocks) {
                totalBlockAmount++;

                if (smallBlock.isBorderTile) {
                    totalBorderBlockAmount++;
                }
            }
        }
    }

    public void BlockCheck()
    {
        if (exploredBorderBlockAmount < totalBorderBlockAmount) {
            return;
        }

        isFullyExplored = true;

        foreach (var tile in tiles) {
            foreach (var smallBlock in tile.smallBlocks) {
                // The blocks that rays can't reach count toward the level's exploration now
                if (!smallBlock.explored) {
                    smallBlock.SetExplored(true, 0.0f);
                }
                // Waits for the explore animation to finish, as the outer ring does
                smallBlock.SetFullyExplored(true, 1.1f);
            }
        }

        GameObject.Find("AudioListener").GetComponent<AudioListener>().PlayCompleteBlock();
    }
}
