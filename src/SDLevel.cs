using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level's settings, and the counters of its current run.
/// </summary>
public class SDLevel : ScriptableObject
{
    public int levelNr;
    // Index into AudioListener's levelBackgroundMusic
    public int trackId;
    public float totalTime;
    public float remainingTime;
    public bool playerCanAttack;
    public bool respawnEnemiesOnCompleteBlock;
    public int nrOfEnemyToRespawn;
    public SDGrid grid;
    public List<SDEnemy> enemies;

    // Counters of the current run, set up by Grid.Init; exploration is a percentage.
    public int exploration;
    public int totalBlockAmount;
    public int exploredBlockAmount;
    public int totalBorderBlockAmount;
    public int exploredBorderBlockAmount;
}
