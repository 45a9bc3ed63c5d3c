/*
 * One cell of the 5x5 grid of blocks that covers a tile. It stays hidden until an object on the
 * Player layer crosses one of its rays, then rises into view with a glow and updates the level's
 * exploration counters. Init must run before SetupRays. SetupRays reads the owning tile's
 * neighbours and builds outward rays only for edge blocks that face a type 0 neighbour. Update
 * casts those rays each frame while the block is unexplored and the level is running.
 * SetFullyExplored flattens the block to a common height and, for a block that was already
 * explored, marks its tile and removes and destroys the block.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SmallBlock : Entity
{
    /// <summary>
    /// Set by Init for blocks on the outer ring of the grid, and cleared by SetupRays when no ray
    /// was built.
    /// </summary>
    public bool isBorderTile;
    /// <summary>
    /// x and z are the block's column and row in its tile's 5x5 grid, from 0 to 4. SetupRays treats
    /// 0 and 4 as the edges.
    /// </summary>
    private int x;
    private int z;
    private Tile tile;
    private SDLevel levelSD;

    [SerializeField]
    private GameObject meshObj;
    /// <summary>
    /// Built once, in world space, by SetupRays from the block's position at that moment.
    /// </summary>
    private List<Ray> rays;
    [SerializeField]
    private List<Texture2D> textures;
    [SerializeField]
    private MeshRenderer meshRenderer;
    [SerializeField]
    private SpriteRenderer glowSprite;

    private int raycastLayerMask;
    public bool explored;

    public void Init(bool isBorderTile, int x, int z, SDLevel levelSD, Tile tile)
    {
        this.levelSD = levelSD;
        this.isBorderTile = isBorderTile;
        this.x = x;
        this.z = z;
        this.tile = tile;

        rays = new List<Ray>();
        raycastLayerMask = LayerMask.GetMask("Player");

        // Starts unexplored. This hides the mesh through SetExplored's false branch without
        // touching any counter.
        SetExplored(false, 0.0f);

        // With int bounds, Random.Range excludes the upper bound, so any entry of the list can be
        // picked. An empty list would throw here.
        Texture2D randomTexture = textures[Random.Range(0, textures.Count)];
        meshRenderer.material.SetTexture("_MainTex", randomTexture);

        // The glow is invisible when started
        Color glowColor = glowSprite.color;
        glowColor.a = 0.0f;
        glowSprite.color = glowColor;
    }

    private void Update()
    {
        // Explored blocks stop casting, so each block reveals itself from here at most once.
        if (!explored && Level.IS_RUNNING)
        {
            if (rays != null && rays.Count > 0)
            {
                foreach (Ray ray in rays)
                {
                    // Ray stores a normalized direction, so each cast reaches 1.0 world unit
                    // whatever the length of the vector it was built from.
                    if (Physics.Raycast(ray, 1.0f, raycastLayerMask))
                    {
                        SetExplored(true, 0.0f);
                        // One hit is enough, and the remaining rays are skipped for this frame.
                        return;
                    }
                }
            }
        }
    }

    public void SetExplored(bool explored, float delay)
    {
        // The previous flag decides whether the counters move, so a repeated call with true does
        // not count the block twice.
        bool alreadyExplored = this.explored;
        this.explored = explored;

        if (explored)
        {
            // Runs even for a block that is already explored. In that case ExploreProcess only
            // waits and does not move it.
            StartCoroutine(ExploreProcess(delay, alreadyExplored));

            if (!alreadyExplored)
            {
                levelSD.exploredBlockAmount++;

                // On a tile with a grid block, the block counts towards that grid block's explored
                // and border totals. Otherwise the border count goes to the level.
                if (tile.gridBlock != null)
                {
                    tile.gridBlock.exploredBlockAmount++;
                    tile.gridBlock.exploredBorderBlockAmount++;
                }
                else
                {
                    levelSD.exploredBorderBlockAmount++;
                }
            }
        }
        else
        {
            // Only hides the mesh. None of the counters are decreased.
            meshObj.SetActive(explored);
        }
    }

    public void SetFullyExplored(bool explored, float delay)
    {
        // The flag from before the change is passed on, because only a block that was already
        // explored is removed at the end of FullyExploredProcess.
        bool saveExplored = this.explored;

        this.explored = explored;
        StartCoroutine(FullyExploredProcess(saveExplored, delay));
    }

    private IEnumerator ExploreProcess(float delay, bool alreadyExplored)
    {
        float t = 0.0f;
        Vector3 startPosition = Vector3.zero;
        Vector3 targetPosition = Vector3.zero;
        Vector3 targetPosition2 = Vector3.zero;

        if (!alreadyExplored)
        {
            // Int bounds give 1 to 5, so the block's height scale ends up between 0.1 and 0.5.
            int heightMultiplier = Random.Range(1, 6);
            transform.localScale = new Vector3(transform.localScale.x, heightMultiplier / 10.0f, transform.localScale.z);

            meshObj.SetActive(explored);
            // The block starts below its resting point by 0.2 plus half its height and overshoots
            // 0.1 above it. Example: resting at y = 0 with height 0.3, it starts at -0.35, rises
            // to 0.1 and settles back to 0.
            startPosition = new Vector3(transform.position.x, transform.position.y - 0.2f - transform.localScale.y / 2.0f, transform.position.z);
            targetPosition = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
            targetPosition2 = new Vector3(transform.position.x, transform.position.y, transform.position.z);
            transform.position = startPosition;

            // The glow starts at once, not after the delay. It fades at speed 1.5 with a 0.4
            // second hold.
            StartCoroutine(GlowProcess(1.5f, 0.4f));
        }

        yield return new WaitForSeconds(delay);

        while (t < 1.0f)
        {
            if (!alreadyExplored)
            {
                transform.position = Vector3.Lerp(startPosition, targetPosition, t);
            }
            // At 2 per second, the rise takes about half a second. For an already explored block,
            // this loop only spends that time.
            t += 2.0f * Time.deltaTime;
            yield return null;
        }

        if (!alreadyExplored)
        {
            transform.position = targetPosition;

            // t is reset only for a new block. Otherwise it stays at 1 or above, and the settle
            // loop below is skipped.
            t = 0.0f;
        }
        // Waits one frame between the rise and the settle.
        yield return null;

        while (t < 1.0f)
        {
            if (!alreadyExplored)
            {
                // Lerping from the current position each frame eases the block towards its resting
                // point, covering more of the remaining gap as t grows.
                transform.position = Vector3.Lerp(transform.position, targetPosition2, t);
                t += 2.0f * Time.deltaTime;
            }
            yield return null;
        }

        if (!alreadyExplored)
        {
            transform.position = targetPosition2;
        }
    }

    private IEnumerator FullyExploredProcess(bool alreadyExplored, float delay)
    {
        float t = 0.0f;

        yield return new WaitForSeconds(delay);

        Vector3 startPosition =  transform.position;
        // Every block ends at height 0.35 with a y scale of 0.5, whatever height ExploreProcess
        // gave it.
        Vector3 targetPosition = new Vector3(transform.position.x, 0.35f, transform.position.z);
        Vector3 startScale = transform.localScale;
        Vector3 targetScale = new Vector3(transform.localScale.x, 0.5f, transform.localScale.z);

        while (t < 1.0f)
        {
            transform.position = Vector3.Lerp(startPosition, targetPosition, t);
            transform.localScale = Vector3.Lerp(startScale, targetScale, t);

            t += 2.0f * Time.deltaTime;
            yield return null;
        }

        transform.position = targetPosition;
        transform.localScale = targetScale;

        yield return null;

        // Waits for the whole glow (fade in, one second hold, fade out) before any removal.
        yield return StartCoroutine(GlowProcess(1.5f, 1.0f));

        // This is the explored flag as it was before SetFullyExplored changed it.
        if (alreadyExplored)
        {
            if (tile.gridBlock != null)
            {
                // Change tile state in tiles array
                tile.SetFullyExplored();

                // Remove it from the list
                tile.smallBlocks.Remove(this);

                // Destroy this small block
                Destroy(gameObject);
            }
        }
    }

    private IEnumerator GlowProcess(float fadeSpeed, float duration)
    {
        // Alpha ramps from 0 to 1 over 1/fadeSpeed seconds, holds for duration, then ramps back to
        // 0. At speed 1.5, each ramp takes about 0.67 seconds.
        float t = 0.0f;
        Color glowColor;

        while (t < 1.0f)
        {
            glowColor = glowSprite.color;
            glowColor.a = t;
            glowSprite.color = glowColor;
            t += Time.deltaTime * fadeSpeed;
            yield return null;
        }

        // The alpha is set exactly at the end of each ramp, because the loop stops on a value
        // short of it.
        glowColor = glowSprite.color;
        glowColor.a = 1.0f;
        glowSprite.color = glowColor;

        yield return new WaitForSeconds(duration);

        t = 0.0f;

        while (t < 1.0f)
        {
            glowColor = glowSprite.color;
            glowColor.a = 1.0f - t;
            glowSprite.color = glowColor;
            t += Time.deltaTime * fadeSpeed;
            yield return null;
        }

        glowColor = glowSprite.color;
        glowColor.a = 0.0f;
        glowSprite.color = glowColor;
    }

    /// <summary>
    /// Builds rays only from the outer ring of the grid, towards neighbouring tiles of type 0. It
    /// adds to the list Init creates, and it reads tile.neighbors, so that list must be filled
    /// before the call.
    /// </summary>
    public void SetupRays()
    {
        // Column 0 checks the East neighbour and casts to its local left. Column 4 checks West and
        // casts right, row 0 checks South and casts back, and row 4 checks North and casts
        // forward.
        if (x == 0)
        {
            foreach (Neighbor neighbor in tile.neighbors)
            {
                // Check if we are neighbours with a blank piece, and make a ray towards it
                if (neighbor.direction == TileDirection.East)
                {
                    if (neighbor.tile.type == 0)
                    {
                        // Each edge gets two rays, fanned to either side of the outward axis, each
                        // turned by atan(0.5), about 26.6 degrees.
                        Vector3 rayDirection = transform.TransformDirection((Vector3.left + Vector3.forward / 2.0f) * 1.5f);
                        Ray ray = new Ray(transform.position, rayDirection);
                        rays.Add(ray);
                        rayDirection = transform.TransformDirection((Vector3.left + Vector3.back / 2.0f) * 1.5f);
                        ray = new Ray(transform.position, rayDirection);
                        rays.Add(ray);
                    }
                }
            }
        }

        if (x == 4)
        {
            foreach (Neighbor neighbor in tile.neighbors)
            {
                if (neighbor.direction == TileDirection.West)
                {
                    if (neighbor.tile.type == 0)
                    {
                        Vector3 rayDirection = transform.TransformDirection((Vector3.right + Vector3.forward / 2.0f) * 1.5f);
                        Ray ray = new Ray(transform.position, rayDirection);
                        rays.Add(ray);
                        rayDirection = transform.TransformDirection((Vector3.right + Vector3.back / 2.0f) * 1.5f);
                        ray = new Ray(transform.position, rayDirection);
                        rays.Add(ray);
                    }
                }
            }
        }

        if (z == 0)
        {
            foreach (Neighbor neighbor in tile.neighbors)
            {
                if (neighbor.direction == TileDirection.South)
                {
                    if (neighbor.tile.type == 0)
                    {
                        Vector3 rayDirection = transform.TransformDirection((Vector3.back + Vector3.left / 2.0f) * 1.5f);
                        Ray ray = new Ray(transform.position, rayDirection);
                        rays.Add(ray);
                        rayDirection = transform.TransformDirection((Vector3.back + Vector3.right / 2.0f) * 1.5f);
                        ray = new Ray(transform.position, rayDirection);
                        rays.Add(ray);
                    }
                }
            }
        }

        if (z == 4)
        {
            foreach (Neighbor neighbor in tile.neighbors)
            {
                if (neighbor.direction == TileDirection.North)
                {
                    if (neighbor.tile.type == 0)
                    {
                        Vector3 rayDirection = transform.TransformDirection((Vector3.forward + Vector3.left / 2.0f) * 1.5f);
                        Ray ray = new Ray(transform.position, rayDirection);
                        rays.Add(ray);
                        rayDirection = transform.TransformDirection((Vector3.forward + Vector3.right / 2.0f) * 1.5f);
                        ray = new Ray(transform.position, rayDirection);
                        rays.Add(ray);
                    }
                }
            }
        }

        // A corner block can already hold rays from both of its edges above. This extra diagonal
        // ray covers the case where both side neighbours are type 1 and only the diagonal
        // neighbour is type 0.
        if (x == 0 && z == 0)
        {
            Neighbor horizontalNeighbor = null;
            Neighbor verticalNeighbor = null;
            Neighbor diagonalNeighbor = null;

            foreach (Neighbor neighbor in tile.neighbors)
            {
                if (neighbor.direction == TileDirection.South && neighbor.tile.type == 1)
                {
                    verticalNeighbor = neighbor;
                }
                if (neighbor.direction == TileDirection.East && neighbor.tile.type == 1)
                {
                    horizontalNeighbor = neighbor;
                }
                if (neighbor.direction == TileDirection.SouthEast && neighbor.tile.type == 0)
                {
                    diagonalNeighbor = neighbor;
                }
            }

            if (horizontalNeighbor != null && verticalNeighbor != null && diagonalNeighbor != null)
            {
                Vector3 rayDirection = transform.TransformDirection((Vector3.back + Vector3.left) * 1.5f);
                Ray ray = new Ray(transform.position, rayDirection);
                rays.Add(ray);
            }
        }

        if (x == 4 && z == 0)
        {
            Neighbor horizontalNeighbor = null;
            Neighbor verticalNeighbor = null;
            Neighbor diagonalNeighbor = null;

            foreach (Neighbor neighbor in tile.neighbors)
            {
                if (neighbor.direction == TileDirection.South && neighbor.tile.type == 1)
                {
                    verticalNeighbor = neighbor;
                }
                if (neighbor.direction == TileDirection.West && neighbor.tile.type == 1)
                {
                    horizontalNeighbor = neighbor;
                }
                if (neighbor.direction == TileDirection.SouthWest && neighbor.tile.type == 0)
                {
                    diagonalNeighbor = neighbor;
                }
            }

            if (horizontalNeighbor != null && verticalNeighbor != null && diagonalNeighbor != null)
            {
                Vector3 rayDirection = transform.TransformDirection((Vector3.back + Vector3.right) * 1.5f);
                Ray ray = new Ray(transform.position, rayDirection);
                rays.Add(ray);
            }
        }

        if (x == 0 && z == 4)
        {
            Neighbor horizontalNeighbor = null;
            Neighbor verticalNeighbor = null;
            Neighbor diagonalNeighbor = null;

            foreach (Neighbor neighbor in tile.neighbors)
            {
                if (neighbor.direction == TileDirection.North && neighbor.tile.type == 1)
                {
                    verticalNeighbor = neighbor;
                }
                if (neighbor.direction == TileDirection.East && neighbor.tile.type == 1)
                {
                    horizontalNeighbor = neighbor;
                }
                if (neighbor.direction == TileDirection.NorthEast && neighbor.tile.type == 0)
                {
                    diagonalNeighbor = neighbor;
                }
            }

            if (horizontalNeighbor != null && verticalNeighbor != null && diagonalNeighbor != null)
            {
                Vector3 rayDirection = transform.TransformDirection((Vector3.forward + Vector3.left) * 1.5f);
                Ray ray = new Ray(transform.position, rayDirection);
                rays.Add(ray);
            }
        }

        if (x == 4 && z == 4)
        {
            Neighbor horizontalNeighbor = null;
            Neighbor verticalNeighbor = null;
            Neighbor diagonalNeighbor = null;

            foreach (Neighbor neighbor in tile.neighbors)
            {
                if (neighbor.direction == TileDirection.North && neighbor.tile.type == 1)
                {
                    verticalNeighbor = neighbor;
                }
                if (neighbor.direction == TileDirection.West && neighbor.tile.type == 1)
                {
                    horizontalNeighbor = neighbor;
                }
                if (neighbor.direction == TileDirection.NorthWest && neighbor.tile.type == 0)
                {
                    diagonalNeighbor = neighbor;
                }
            }

            if (horizontalNeighbor != null && verticalNeighbor != null && diagonalNeighbor != null)
            {
                Vector3 rayDirection = transform.TransformDirection((Vector3.forward + Vector3.right) * 1.5f);
                Ray ray = new Ray(transform.position, rayDirection);
                rays.Add(ray);
            }
        }

        // A ring block that received no ray never casts in Update, so it loses its border flag.
        if (rays.Count == 0)
        {
            isBorderTile = false;
        }
    }
}
