/*
 * Wanders an enemy between neighboring grid tiles at random. Init places it and records its
 * current tile. Update picks a random neighbor as the target and snaps onto it once close, while
 * FixedUpdate moves the Rigidbody toward that target. Touching the player raises onEatenByEnemy.
 * Hitting a layer-10 object, or the full-exploration event, kills the enemy: it raises
 * onEnemyDestroy and spawns enemyFracturedPrefab in its place.
 */
using UnityEngine;
using System.Collections.Generic;

public class Enemy : Entity
{
    private SDLevel levelSD;
    private Tile tile;
    private Tile target;
    private Rigidbody rigidBody;
    private const float SPEED = 1.6f;
    private bool isAlive;

    [SerializeField] private GameObject enemyFracturedPrefab;

    public void Init(SDLevel levelSD, SDEnemy enemySD)
    {
        this.levelSD = levelSD;

        rigidBody = GetComponent<Rigidbody>();

        // Candidates are intersection tiles away from the start position. A tile is added once for
        // every neighbor that is not the start tile, so tiles with more such neighbors are
        // proportionally likelier to be chosen.
        if (enemySD.randomPosition) {
            var tiles = new List<Tile>();

            foreach (var tile in levelSD.grid.tiles) {
                if (tile.isIntersection) {
                    if (tile.x != levelSD.grid.startPositionX || tile.y != levelSD.grid.startPositionZ) {
                        foreach (var nTile in tile.nodeNeighbors) {
                            if (nTile.tile.x != levelSD.grid.startPositionX || nTile.tile.y != levelSD.grid.startPositionZ) {
                                tiles.Add(tile);
                            }
                        }
                    }
                }
            }

            var rIndex = Random.Range(0, tiles.Count);
            var targetTile = tiles[rIndex];

            transform.position = new Vector3(targetTile.x - levelSD.grid.width / 2, 0.5f, targetTile.y - levelSD.grid.height / 2);
            this.tile = targetTile;
        }
        else {
            transform.position = new Vector3(enemySD.startPosX - levelSD.grid.width / 2, 0.5f, enemySD.startPosY - levelSD.grid.height / 2);
            // The configured coordinates may not sit exactly on a tile, so the tile nearest in the
            // horizontal plane becomes the current one.
            this.tile = GetCurrentTile();
        }

        target = null;

        isAlive = true;
    }

    public void Init(SDLevel levelSD, Tile tile)
    {
        this.levelSD = levelSD;

        rigidBody = GetComponent<Rigidbody>();

        this.tile = tile;

        transform.position = new Vector3(tile.x - levelSD.grid.width / 2, 0.5f, tile.y - levelSD.grid.height / 2);

        target = null;

        isAlive = true;
    }

    private void OnFullExploration()
    {
        Death();
    }

    void Update()
    {
        if (isAlive && Level.IS_RUNNING) {
            if (target == null) {
                //findTarget
                List<Neighbor> n = tile.nodeNeighbors;
                var rIndex = UnityEngine.Random.Range(0, n.Count);
                target = n[rIndex].tile;
                return;
            }

            float distance = Vector2.Distance(new Vector2(transform.position.x, transform.position.z), new Vector2(target.transform.position.x, target.transform.position.z));

            // Within 0.1 units the enemy is snapped onto the tile center. The target then becomes
            // the current tile, and the next frame picks a new neighbor.
            if (distance < 0.1f) {
                transform.position = new Vector3(target.transform.position.x, transform.position.y, target.transform.position.z);
                tile = target;
                target = null;
            }
        }
    }

    private void FixedUpdate()
    {
        if (isAlive && Level.IS_RUNNING) {
            if (target != null) {
                // The direction is recomputed every step, so an enemy that passes its target turns
                // back and stays near it until Update snaps it. At 1.6 units/s and a 0.02 s step,
                // it moves 0.032 units per step.
                Vector3 direction = new Vector3(target.transform.position.x - transform.position.x, 0f, target.transform.position.z - transform.position.z).normalized;
                rigidBody.MovePosition(transform.position + direction * Time.fixedDeltaTime * SPEED);
            }
        }
    }

    private Tile GetCurrentTile()
    {
        float distance = float.MaxValue;
        Tile tile =  null;

        foreach (var t in levelSD.grid.tiles) {
            if (Vector2.Distance(new Vector2(t.transform.position.x, t.transform.position.z), new Vector2(transform.position.x, transform.position.z)) < distance) {
               tile = t;
                distance = Vector2.Distance(new Vector2(t.transform.position.x, t.transform.position.z), new Vector2(transform.position.x, transform.position.z));
            }
        }

        return tile;
    } 

    private void OnCollisionEnter(Collision collision)
    {
        // isAlive stops a second Death from further collisions before Destroy takes effect at the
        // end of the frame.
        if (isAlive) {
            if (collision.gameObject.tag == "Player") {
                gameEventManager.onEatenByEnemy.Raise();
            }
            else if (collision.gameObject.layer == 10) {
                Death();
            }
        }
    }

    private void Death()
    {
        gameEventManager.onEnemyDestroy.Raise();

        Instantiate(enemyFracturedPrefab, transform.position, Quaternion.identity);

        isAlive = false;

        Destroy(gameObject);
    }
}
