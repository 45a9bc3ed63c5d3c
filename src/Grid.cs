/*
 * Builds the level grid and tracks how much of it has been explored. Init creates one tile per
 * cell and lets GridGenerator fill in the blocks. It then centers the grid, keeps only
 * border-flagged small blocks on the edge tiles, and totals the small blocks for progress. Update
 * checks unfinished blocks each frame and turns the explored count into a percentage. It raises
 * onFullExploration at 100% and marks the border explored once all its blocks are.
 */
using UnityEngine;
using System.Collections.Generic;

public class Grid : Entity
{
    private SDLevel levelSD;    
    [SerializeField] private GameObject tilePrefab;
    private bool isFullExplored;
    private List<SmallBlock> gridBorderBlocks;
    private bool isBorderFullyExplored;
    

    public void Init(SDLevel levelSD)
    {        
        this.levelSD = levelSD;

        isFullExplored = false;

        this.levelSD.grid.tiles = new List<Tile>();

        for (int w = 0; w < levelSD.grid.width; w++) {
            for (int h = 0; h < levelSD.grid.height; h++) {
                var go = Instantiate(tilePrefab, new Vector3(w, 0, h), Quaternion.identity);
                
                go.transform.SetParent(transform);

                var tile = go.GetComponent<Tile>();
                tile.Init(w, h, 0, levelSD);

                levelSD.grid.tiles.Add(tile);
            }
        }

        levelSD.grid.blocks = new List<GridBlock>();

        GridGenerator.Generate(levelSD.grid);

        foreach (var block in levelSD.grid.blocks) {
            block.SetBorderTiles();
        }

        foreach (var tile in levelSD.grid.tiles) {
            if (tile.isIntersection) {
                break;
            }
        }

        // Shifts the grid by half its size less half a tile. With width 10 the offset is -4.5, so
        // for a grid that started at the origin, columns 0 and 9 land at -4.5 and 4.5.
        transform.position = new Vector3(-levelSD.grid.width / 2f + 0.5f, transform.position.y, -levelSD.grid.height / 2f + 0.5f);

        foreach (var tile in levelSD.grid.tiles) {
            tile.SetupRays();
        }

        // Setup the blocks in the border
        SetupBorderTiles();

        // SetupBorderTiles has run just above, so the totals below count only the small blocks it
        // kept on edge tiles.
        levelSD.totalBorderBlockAmount = gridBorderBlocks.Count;
        levelSD.exploredBorderBlockAmount = 0;
        isBorderFullyExplored = false;

        // After generating the grid, count the number of small blocks
        levelSD.totalBlockAmount = 0;
        levelSD.exploredBlockAmount = 0;

        // Count the all the top tiles from the blocks
        foreach (var block in levelSD.grid.blocks) {
            foreach (var tile in block.tiles) {
                levelSD.totalBlockAmount += tile.smallBlocks.Count;
            }
        }

        // Count the border tiles from the grid
        foreach (var tile in levelSD.grid.tiles) {
            // Is a border tile
            if (tile.x == 0 || tile.y == 0 || tile.x == levelSD.grid.width - 1 || tile.y == levelSD.grid.height - 1) {
                levelSD.totalBlockAmount += tile.smallBlocks.Count;          
            }
        }            


        // Init the total amounts for each block
        foreach (var block in levelSD.grid.blocks) {
            block.InitBlockAmounts();
        }
    }

    void Update()
    {
        // Everything in this method, the border check included, stops once full exploration has
        // been reached.
        if (!isFullExplored) {
            if (levelSD.grid != null) {
                foreach (var block in levelSD.grid.blocks) {                
                    if (!block.isFullyExplored) {
                        
                        block.BlockCheck();

                        if (block.isFullyExplored) {
                            if (levelSD.respawnEnemiesOnCompleteBlock) {
                                gameEventManager.onEnemyRespawn.Raise();
                            }
                        }
                    }
                }

                // The percentage is truncated to an integer: 39 of 40 explored gives 97.5, stored
                // as 97. So 100 is reached only when every counted block is explored.
                levelSD.exploration = (int)((float)levelSD.exploredBlockAmount / levelSD.totalBlockAmount * 100f);

                if (levelSD.exploration == 100) {                    
                    gameEventManager.onFullExploration.Raise();
                    
                    isFullExplored = true;
                }
            }
            
            if (!isBorderFullyExplored) {
                // When the counts become equal, every border block is set fully explored. The flag
                // then keeps this from repeating.
                isBorderFullyExplored = levelSD.totalBorderBlockAmount == levelSD.exploredBorderBlockAmount;

                if (isBorderFullyExplored) {
                    foreach (var border in gridBorderBlocks) {
                        border.SetFullyExplored(true, 1.1f);
                    }
                }
            }
        }
    }

    private void SetupBorderTiles()
    {
        gridBorderBlocks = new List<SmallBlock>();

        foreach (var tile in levelSD.grid.tiles) {
            // Is a border tile
            if (tile.x == 0 || tile.y == 0 || tile.x == levelSD.grid.width - 1 || tile.y == levelSD.grid.height - 1) {
                // Blocks to drop are collected first and removed after the loop, since removing
                // from tile.smallBlocks while enumerating it would throw.
                var smallBlocksForDeletion = new List<SmallBlock>();

                foreach (var b in tile.smallBlocks) {
                    if (b.isBorderTile) {
                        gridBorderBlocks.Add(b);
                    }
                    else {
                        smallBlocksForDeletion.Add(b);
                    }
                }

                foreach (var smallBlock in smallBlocksForDeletion) {
                    tile.smallBlocks.Remove(smallBlock);

                    Destroy(smallBlock.gameObject);
                }
            }
        }
    }
    
    /// <summary>
    /// Returns the tiles one cell in from each corner, e.g. (1,1), (1,8), (8,1) and (8,8) on a
    /// 10×10 grid. The else-if chain adds a tile only once even when coordinates coincide, so a
    /// width or height of 3 yields fewer than four tiles.
    /// </summary>
    public List<Tile> GetCornerTiles()
    {
        var tiles = new List<Tile>();

        foreach (var tile in levelSD.grid.tiles) {
            if (tile.x == 1 && tile.y == 1) {
                tiles.Add(tile);
            }
            else if (tile.x == 1 && tile.y == levelSD.grid.height - 2) {
                tiles.Add(tile);
            }
            else if (tile.x == levelSD.grid.width - 2 && tile.y == 1) {
                tiles.Add(tile);
            }
            else if (tile.x == levelSD.grid.width - 2 && tile.y == levelSD.grid.height - 2) {
                tiles.Add(tile);
            }
        }
        return tiles;
    }
}
