/*
 * A square cell of the level grid, holding a type, its neighbour lists and, for type 1, a collider
 * and a 5x5 grid of small blocks. Init must run first, because it creates the lists that SetType
 * fills. SetupRays is then forwarded to every small block. A small block calls SetFullyExplored
 * when it removes itself after full exploration.
 */
using UnityEngine;
using System.Collections.Generic;

public class Tile : Entity
{
    public int x;
    public int y;
    public int type;
    public List<Neighbor> neighbors;
    public List<Neighbor> nodeNeighbors;
    private BoxCollider boxCollider;
    public bool isIntersection;

    [SerializeField]
    private Transform smallBlockTransform;
    [SerializeField]
    private GameObject smallBlocksPrefab;

    public GridBlock gridBlock;
    public List<SmallBlock> smallBlocks;
    private List<Ray> rays;
    private SDLevel levelSD;

    [SerializeField]
    private GameObject fullyExploredTile;

    public void Init(int x, int y, int type, SDLevel levelSD)
    {
        this.x = x;
        this.y = y;
        this.type = type;
        this.levelSD = levelSD;

        smallBlocks = new List<SmallBlock>();
        neighbors = new List<Neighbor>();
        nodeNeighbors = new List<Neighbor>();
        SetIntersection(false);

        rays = new List<Ray>();

        // The fully explored marker stays hidden until SetFullyExplored is called.
        fullyExploredTile.SetActive(false);
    }


    public void SetType(int type)
    {
        this.type = type;

        // Any other type is only stored. Calling this with 1 more than once adds another collider
        // and another 25 blocks.
        if (type == 1)
        {
            // Add a box collider so that not only the pellets but the player
            // characters and the enemies can all collide with the tile
            boxCollider = gameObject.AddComponent<BoxCollider>();
            boxCollider.size = new Vector3(1.0f, 5.0f, 1.0f);

            // Generate 25 small blocks in a 5x5 grid across the tile,
            // starting at the lower left corner and spaced 0.2 apart.
            for (int i = 0; i < 5; ++i)
            {
                for (int j = 0; j < 5; ++j)
                {
                    GameObject smallBlockObject = Instantiate(smallBlocksPrefab);
                    smallBlockObject.transform.SetParent(smallBlockTransform);
                    // Column i maps to local x and row j to local z, so 0 gives -0.4 and 4 gives
                    // 0.4. For the height, the new instance keeps its current world y as its local
                    // y.
                    smallBlockObject.transform.localPosition = new Vector3(-0.4f + (i * 0.2f), smallBlockObject.transform.position.y, -0.4f + j * 0.2f);

                    SmallBlock smallBlock = smallBlockObject.GetComponent<SmallBlock>();

                    // Blocks with i or j at 0 or 4 form the border ring, 16 of the 25. The 9 inner
                    // blocks start as non-border.
                    switch (i)
                    {
                        case 0:
                            smallBlock.Init(true, i, j, levelSD, this);
                            break;
                        case 4:
                            smallBlock.Init(true, i, j, levelSD, this);
                            break;
                        default:
                            if (j == 0 || j == 4)
                            {
                                smallBlock.Init(true, i, j, levelSD, this);
                            }
                            else
                            {
                                smallBlock.Init(false, i, j, levelSD, this);
                            }
                            break;
                    }

                    smallBlocks.Add(smallBlock);
                }
            }
            
        }
    }

    public Neighbor GetNeighbor(TileDirection direction)
    {
        // Returns the first neighbour in that direction, or null if there is none.
        foreach (Neighbor neighbor in neighbors)
        {
            if (neighbor.direction == direction)
            {
                return neighbor;
            }
        }
        return null;
    }

    public void SetIntersection(bool isIntersection)
    {
        this.isIntersection = isIntersection;
    }

    public void SetupRays()
    {
        // The neighbour lists must be filled first, since each block reads them.
        foreach (SmallBlock smallBlock in smallBlocks)
        {
            smallBlock.SetupRays();
        }
    }

    public void SetFullyExplored()
    {
        fullyExploredTile.SetActive(true);
    }
}
