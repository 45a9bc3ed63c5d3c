/*
 * Drives the game from tests: Start resets shared static state, redirects the console and loads
 * the main scene, then every helper advances the game through Engine frames while setting keys on
 * Input. Start must run before Sounds, because Sounds reads and clears the writer Start creates.
 * LoadLevel and StartLevel press keys through the menus. StepTo, Explore and Hunt walk the player
 * between tiles, and all three use the corridor rule in PathNeighbors, which PathTo searches
 * breadth first. Because this state is static, test parallelization is turned off for the
 * assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game as the player program does: the start, then frames and keys.
/// </summary>
static class Play
{
    private static StringWriter output;

    public static void Start(int seed = 1, int unlockedLevelNr = 0)
    {
        Engine.Reset();
        Level.LEVEL_NR = 0;
        Level.IS_RUNNING = false;
        Level.IS_GAME_OVER = false;
        AudioListener.IS_MOVING = false;
        UnityEngine.Random.InitState(seed);
        if (unlockedLevelNr > 0) PlayerPrefs.SetInt("unlockedLevelNr", unlockedLevelNr);
        Console.SetOut(output = new StringWriter());
        MainScene.Load();
    }

    public static void Wait(float seconds) => Engine.Run(seconds);

    /// <summary>
    /// The key is down for one Engine.Step and up for the next, so the press and its release each
    /// get their own frame.
    /// </summary>
    public static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Engine.Step();
        Input.SetKey(key, false);
        Engine.Step();
    }

    /// <summary>The sounds played since the last call.</summary>
    public static List<string> Sounds()
    {
        // Lines without the "sound: " prefix are kept unchanged, and empty lines are dropped.
        var sounds = output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(line => line.Replace("sound: ", "")).ToList();
        output.GetStringBuilder().Clear();
        return sounds;
    }

    public static T Find<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault();

    public static T[] FindAll<T>() where T : Component => UnityEngine.Object.FindObjectsOfType<T>();

    /// <summary>
    /// Texts with alpha at or below 0.5, or with empty text, are skipped, so faded-out labels are
    /// not listed.
    /// </summary>
    public static List<string> Texts() => FindAll<Text>().Where(t => t.color.a > 0.5f && t.text != "").Select(t => t.text).ToList();

    public static string Selected() => UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject?.name;

    /// <summary>From the main menu's start to the start screen of the level, which waits.</summary>
    public static void LoadLevel(int levelNr)
    {
        Wait(6f);
        Press(KeyCode.Return);
        Wait(6f);
        // Each DownArrow moves the selection to the next active sibling button, so levelNr 2
        // selects the third active button.
        for (int i = 0; i < levelNr; i++) Press(KeyCode.DownArrow);
        Press(KeyCode.Return);
        Wait(14f);
    }

    /// <summary>Continue on the start screen, until the level runs.</summary>
    public static void StartLevel()
    {
        Press(KeyCode.Return);
        Wait(2f);
    }

    public static Tile TileAt(Vector3 position) => FindAll<Tile>().OrderBy(t => (t.transform.position - position).magnitude).First();

    public static Tile PlayerTile() => TileAt(Find<Player>().transform.position);

    /// <summary>Holds the arrow towards a next tile until the player stands on its centre.</summary>
    public static void StepTo(Tile tile)
    {
        var player = Find<Player>();
        var target = tile.transform.position;
        // The larger offset picks the axis, and a tie picks z. For example, a player at (0,0,0)
        // and a target at (1,0,0.05) give axis 0 and sign +1, so RightArrow is used. On z, a
        // positive sign maps to UpArrow.
        int axis = MathF.Abs(target.x - player.transform.position.x) > MathF.Abs(target.z - player.transform.position.z) ? 0 : 2;
        float sign = Math.Sign(target[axis] - player.transform.position[axis]);
        var key = axis == 0 ? (sign > 0 ? KeyCode.RightArrow : KeyCode.LeftArrow) : (sign > 0 ? KeyCode.UpArrow : KeyCode.DownArrow);

        Input.SetKey(key, true);
        // Stops when the remaining distance on the chosen axis is 0.06 or less, after 100 frames,
        // or when the player object is gone.
        for (int frame = 0; frame < 100 && player && (target[axis] - player.transform.position[axis]) * sign > 0.06f; frame++) Engine.Step();
        Input.SetKey(key, false);
        Engine.Step();
    }

    /// <summary>
    /// A neighbor counts only if its direction is at or before West and its tile type is 0.
    /// </summary>
    private static IEnumerable<Tile> PathNeighbors(Tile tile) => tile.neighbors.Where(n => n.direction <= TileDirection.West && n.tile.type == 0).Select(n => n.tile);

    /// <summary>Walks every corridor, depth first, while the level runs and until holds.</summary>
    public static void Explore(Func<bool> until = null) => Explore(PlayerTile(), new HashSet<Tile>(), until ?? (() => false));

    private static void Explore(Tile tile, HashSet<Tile> visited, Func<bool> until)
    {
        visited.Add(tile);
        foreach (var next in PathNeighbors(tile)) {
            if (visited.Contains(next) || !Level.IS_RUNNING || until()) continue;
            StepTo(next);
            Explore(next, visited, until);
            // Returns to this tile after each branch, so the next neighbor is reached in one step.
            if (Level.IS_RUNNING && !until()) StepTo(tile);
        }
    }

    /// <summary>
    /// Walks towards the enemy; to attack, it faces the enemy and attacks once it stands in line
    /// within reach.
    /// </summary>
    public static void Hunt(bool attack, float seconds)
    {
        for (float end = Time.time + seconds; Time.time < end && Level.IS_RUNNING && Find<Enemy>();) {
            var from = PlayerTile();
            var path = PathTo(from, TileAt(Find<Enemy>().transform.position));
            // Attacks only when the enemy is 1 to 3 tiles away in a straight line. For example,
            // from x=2 with a path of x=3 and x=4 on the same y, RightArrow is pressed first.
            if (attack && path.Count > 0 && path.Count <= 3 && (path.All(t => t.x == from.x) || path.All(t => t.y == from.y))) {
                Press(path[0].x > from.x ? KeyCode.RightArrow : path[0].x < from.x ? KeyCode.LeftArrow : path[0].y > from.y ? KeyCode.UpArrow : KeyCode.DownArrow);
                Press(KeyCode.LeftControl);
                Wait(1.5f);
            }
            else if (path.Count > 0) StepTo(path[0]);
            else Engine.Step();
        }
    }

    /// <summary>The tiles after from on a shortest path to the target.</summary>
    private static List<Tile> PathTo(Tile from, Tile target)
    {
        var cameFrom = new Dictionary<Tile, Tile> { [from] = null };
        var open = new Queue<Tile>(new[] { from });
        // Breadth first, so the first parent recorded for the target lies on a path with the
        // fewest steps.
        while (open.Count > 0 && !cameFrom.ContainsKey(target)) {
            var tile = open.Dequeue();
            foreach (var next in PathNeighbors(tile).Where(n => !cameFrom.ContainsKey(n))) {
                cameFrom[next] = tile;
                open.Enqueue(next);
            }
        }
        var path = new List<Tile>();
        // An unreached target, or a target equal to from, gives an empty list.
        for (var tile = target; cameFrom.ContainsKey(tile) && tile != from; tile = cameFrom[tile]) path.Insert(0, tile);
        return path;
    }
}
