/*
 * Plays the game through the Play helper and the engine stubs. Each test starts play, runs
 * simulated seconds with Play.Wait or single frames with Engine.Step, and holds or presses keys
 * through Input and Play.Press. It then checks the visible texts, the sounds, the scene objects
 * found by type and the static flags on Level. A Play.Sounds() call whose result is dropped comes
 * before a later sound assertion, so that assertion reads only the sounds heard after that point.
 * Level.IS_RUNNING, Level.IS_GAME_OVER and Level.LEVEL_MAX are static and shared between tests, so
 * the one test that changes LEVEL_MAX restores it in a finally block.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Loading, playing and leaving levels, with the keys.</summary>
public class LevelTests
{
    /// <summary>
    /// Alpha of the Image on the FadeScreen object; 0 means the screen is fully clear.
    /// </summary>
    private static float FadeScreenAlpha() => Play.Find<FadeScreen>().GetComponent<Image>().color.a;

    /// <summary>
    /// Single throws when no AudioSource, or more than one, has this name, so a duplicated sound
    /// fails the test.
    /// </summary>
    private static AudioSource Sound(string name) => Play.FindAll<AudioSource>().Single(a => a.name == name);

    [Fact]
    public void ChoosingALevelLoadsItBehindTheLoadingScreen()
    {
        Play.Start(1, 2);
        Play.Wait(6f);
        Play.Press(KeyCode.Return);
        Play.Wait(6f);
        // Two down arrows move the selection two buttons down from the first, and the later "Level
        // 3" title confirms that the third level was chosen.
        Play.Press(KeyCode.DownArrow);
        Play.Press(KeyCode.DownArrow);
        Play.Press(KeyCode.Return);

        Play.Wait(5f);
        // The loading text still reads 0% at 5 s and reads 100% by 6.5 s.
        Assert.Equal(new[] { "Loading 0%" }, Play.Texts());
        Play.Wait(1.5f);
        Assert.Equal(new[] { "Loading 100%" }, Play.Texts());
        // An 11 by 11 grid has 121 tiles, with indices 0 to 10 on each axis, so the player's tile
        // (5, 5) is its centre.
        Assert.Equal(11 * 11, Play.FindAll<Tile>().Length);
        Assert.Equal((5, 5), (Play.PlayerTile().x, Play.PlayerTile().y));
        Assert.Single(Play.FindAll<Enemy>());
        Assert.NotNull(Play.Find<TimeDisplay>());
        Assert.NotNull(Play.Find<ExplorationDisplay>());

        Play.Sounds();
        Play.Wait(8f);
        Assert.Equal(new[] { "Level 3", "Press Return to continue" }, Play.Texts());
        Assert.Equal(new[] { "levelStartScreenBackground" }, Play.Sounds());
        Play.Wait(10f);
        // Ten more seconds without Return leave the level stopped, because the start screen waits
        // for the key.
        Assert.False(Level.IS_RUNNING);
    }

    [Fact]
    public void ContinueClearsTheFadeScreenAndStartsTheLevelWithItsMusic()
    {
        Play.Start();
        Play.LoadLevel(0);
        Play.Sounds();

        Play.Press(KeyCode.Return);
        // The level starts between 1.4 s and 1.6 s after Return.
        Play.Wait(1.4f);
        Assert.False(Level.IS_RUNNING);
        Play.Wait(0.2f);
        Assert.True(Level.IS_RUNNING);

        Play.Wait(4.5f);
        Assert.Equal(0f, FadeScreenAlpha());
        // Keeping only texts that begin with a letter drops the numeric values and leaves the two
        // labels.
        Assert.Equal(new[] { "Time", "Explored" }, Play.Texts().Where(t => char.IsLetter(t[0])));
        Assert.Equal(new[] { "buttonSubmit", "levelBackgroundMusic0" }, Play.Sounds());
        Assert.Equal(0.7f, Sound("levelBackgroundMusic0").volume);
    }

    [Fact]
    public void ArrowsMoveThePlayerAlongTheCorridorUntilAWall()
    {
        Play.Start();
        Play.LoadLevel(0);
        Play.StartLevel();
        Play.Sounds();
        var player = Play.Find<Player>();
        var tile = Play.PlayerTile();
        var keys = new[] { KeyCode.UpArrow, KeyCode.RightArrow, KeyCode.DownArrow, KeyCode.LeftArrow };
        var directions = new[] { TileDirection.North, TileDirection.West, TileDirection.South, TileDirection.East };
        // keys and directions are paired by index, so UpArrow goes with North and RightArrow with
        // West. FindIndex gives -1 when no neighbour matches, and keys[-1] would then throw.
        int open = Array.FindIndex(directions, d => tile.GetNeighbor(d).tile.type == 0);
        int wall = Array.FindIndex(directions, d => tile.GetNeighbor(d).tile.type == 1);

        var start = player.transform.position;
        Input.SetKey(keys[open], true);
        Play.Wait(1f);
        var moved = player.transform.position - start;
        // One second of holding the key moves the player 1.8 to 2.1 units along a single axis.
        Assert.InRange(moved.magnitude, 1.8f, 2.1f);
        Assert.True(MathF.Abs(moved.x) < 0.01f || MathF.Abs(moved.z) < 0.01f);
        Assert.Equal(new[] { "runSound", "runSound" }, Play.Sounds());

        // Footsteps fall on alternate sides of the way
        var steps = Play.FindAll<Footstep>().Select(f => MathF.Abs(moved.x) > 0.01f ? f.transform.position.z - start.z : f.transform.position.x - start.x).ToList();
        // Each step's offset is measured across the direction of motion: z when the player moved
        // along x, otherwise x. Each offset is 0.1 from the line, and the two have opposite signs.
        Assert.Equal(2, steps.Count);
        Assert.All(steps, side => Assert.Equal(0.1f, MathF.Abs(side), 3));
        Assert.Equal(-steps[0], steps[1], 3);

        Input.SetKey(keys[open], false);
        // A 0.1 s settle after release, then the player must not move, and no sound may play, for
        // a whole second.
        Play.Wait(0.1f);
        var stopped = player.transform.position;
        Play.Wait(1f);
        Assert.Equal(stopped, player.transform.position);
        Assert.Empty(Play.Sounds());

        Play.StepTo(tile);
        Input.SetKey(keys[wall], true);
        Play.Wait(1f);
        Input.SetKey(keys[wall], false);
        // After a second of pushing into the wall, the player has left the tile centre but is
        // still less than 0.75 from it, so the wall stopped it.
        Assert.InRange((player.transform.position - tile.transform.position).magnitude, 0.15f, 0.75f);
    }

    [Fact]
    public void WalkingBesideWallsExploresThemUntilTheirBlocksComplete()
    {
        Play.Start(1, 1);
        Play.LoadLevel(1);
        Play.StartLevel();
        Play.Sounds();

        // Explore runs until the predicate holds, here until the first grid block is fully
        // explored.
        Play.Explore(() => Play.FindAll<Tile>().Any(t => t.gridBlock != null && t.gridBlock.isFullyExplored));
        Assert.True(Level.IS_RUNNING);
        Assert.Contains("completeBlock", Play.Sounds());
        var block = Play.FindAll<Tile>().Select(t => t.gridBlock).First(b => b != null && b.isFullyExplored);
        Assert.Equal(block.totalBlockAmount, block.exploredBlockAmount);
        // At least one tile of the block, but not all of them, is on its border.
        Assert.InRange(block.totalBorderBlockAmount, 1, block.totalBlockAmount - 1);
        // Some percentage text lies strictly between 0% and 100%, so the level is only partly
        // explored.
        Assert.Contains(Play.Texts(), t => t.EndsWith('%') && t != "0%" && t != "100%");

        Play.Wait(4f);
        Assert.All(block.tiles, t => Assert.Empty(t.smallBlocks));
        // Passing true includes inactive children, so the FullyExploredTile child is found even
        // while it is hidden. Single then requires exactly one such child per tile.
        Assert.All(block.tiles, t => Assert.True(t.GetComponentsInChildren<Transform>(true).Single(c => c.name == "FullyExploredTile").gameObject.activeSelf));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CompletedBlocksBringEnemiesBackAtFreeCornersWhereTheLevelSaysSo(bool levelHasEnemies)
    {
        Play.Start(5, 4);
        // The first level of the run, with no enemies of its own
        if (!levelHasEnemies) ((System.Collections.Generic.List<SDLevel>)typeof(Level).GetField("levelListSD", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Play.Find<Level>()))[4].enemies.Clear();
        Play.LoadLevel(4);
        Play.StartLevel();
        int enemies = Play.FindAll<Enemy>().Length;

        Play.Explore(() => Play.FindAll<Tile>().Any(t => t.gridBlock != null && t.gridBlock.isFullyExplored));
        Engine.Step();
        var respawned = Play.FindAll<Enemy>().Last().transform.position;
        // Both cases expect exactly one enemy more, whether or not the level started with enemies.
        Assert.Equal(enemies + 1, Play.FindAll<Enemy>().Length);
        // The new enemy must stand on one of the four tiles whose x and y are each 1 or 13.
        Assert.Contains(Play.TileAt(respawned), Play.FindAll<Tile>().Where(t => (t.x == 1 || t.x == 13) && (t.y == 1 || t.y == 13)));
        Assert.True((respawned - Play.Find<Player>().transform.position).magnitude >= 3f);
    }

    [Fact]
    public void FullExplorationCompletesTheLevelAndLoadsTheNext()
    {
        Play.Start();
        Play.LoadLevel(0);
        Play.StartLevel();

        Play.Explore();
        Play.Wait(0.1f);
        Assert.False(Level.IS_RUNNING);
        Assert.Equal("100%", Play.Find<ExplorationDisplay>().GetComponentsInChildren<Text>()[1].text);
        Assert.Equal(1, PlayerPrefs.GetInt("unlockedLevelNr"));
        // Only the y component is compared, to 3 places. For a pure 125° turn about y it is
        // sin(62.5°), about 0.887.
        Assert.Equal(Quaternion.Euler(new Vector3(0f, 125f, 0f)).y, Play.Find<Player>().transform.rotation.y, 3);

        // The outer ring settles all together
        Play.Wait(4f);
        // The outer ring consists of the wall tiles (type 1) that belong to no grid block.
        var ring = Play.FindAll<Tile>().Where(t => t.type == 1 && t.gridBlock == null).SelectMany(t => t.smallBlocks).ToList();
        Assert.All(ring, b => Assert.Equal(0.35f, b.transform.position.y, 3));

        Play.Wait(16f);
        Assert.Equal(new[] { "Level 2", "Press Return to continue" }, Play.Texts());
        // Level 2 has 11 × 7 = 77 tiles.
        Assert.Equal(11 * 7, Play.FindAll<Tile>().Length);
    }

    [Fact]
    public void AfterTheLastLevelTheEndScreenLeadsBackToTheMainMenu()
    {
        // With LEVEL_MAX at 1, level 0 is the last level. The finally block restores 6 even when
        // an assertion fails, so other tests are unaffected.
        Level.LEVEL_MAX = 1;
        try {
            Play.Start();
            Play.LoadLevel(0);
            Play.StartLevel();
            Play.Explore();
            Play.Wait(8f);
            Assert.Equal(new[] { "All levels explored", "Press Return to continue" }, Play.Texts());

            Play.Press(KeyCode.Return);
            Play.Wait(6f);
            Assert.Equal(new[] { "Start", "Credits", "Sound: on" }, Play.Texts());
            Assert.Empty(Play.FindAll<Tile>());
        }
        finally {
            Level.LEVEL_MAX = 6;
        }
    }

    [Fact]
    public void WhenTheTimeIsUpThePlayerShattersAndTheGameIsOver()
    {
        Play.Start();
        Play.LoadLevel(0);
        Play.StartLevel();
        var time = Play.Find<TimeDisplay>().GetComponentsInChildren<Text>()[1];
        Assert.Equal("60", time.text);
        Play.Wait(10f);
        // The timer counts down one per second, from 60 to 50 after 10 s and to 0 after 60 s.
        Assert.Equal("50", time.text);

        Play.Wait(50f);
        Assert.True(Level.IS_GAME_OVER);
        Assert.Equal("0", time.text);
        Play.Sounds();
        var camera = Play.Find<IsometricCamera>().transform;
        var cameraPosition = camera.localPosition;
        // A destroyed Player converts to false, so the loop steps frame by frame until the shatter
        // removes it, and never ends if it doesn't.
        while (Play.Find<Player>()) {
            Engine.Step();
        }
        Assert.Equal(new[] { "enemyDestroy" }, Play.Sounds());
        // The camera's local position must have changed while the player shattered.
        Assert.NotEqual(cameraPosition, camera.localPosition);
        Assert.NotNull(Play.Find<PlayerFractured>());

        Play.Wait(6f);
        Assert.Equal(new[] { "Time is up", "Press Return to continue" }, Play.Texts());
        Play.Press(KeyCode.Return);
        Play.Wait(6f);
        Assert.Equal(new[] { "Start", "Credits", "Sound: on" }, Play.Texts());
    }

    [Fact]
    public void EnemiesWalkBetweenIntersectionsAndEatThePlayer()
    {
        Play.Start(1, 2);
        Play.LoadLevel(2);
        Play.StartLevel();
        var enemy = Play.Find<Enemy>();
        var visited = new System.Collections.Generic.HashSet<Tile>();
        // Every frame the enemy must be on a floor tile (type 0) and within 0.05 of the tile's
        // centre line on x or z. Intersections it passes within 0.05 of their centre are counted,
        // and at least 3 are needed.
        for (int frame = 0; frame < 500; frame++) {
            Engine.Step();
            var position = enemy.transform.position;
            var tile = Play.TileAt(position);
            Assert.Equal(0, tile.type);
            Assert.True(MathF.Abs(position.x - tile.transform.position.x) < 0.05f || MathF.Abs(position.z - tile.transform.position.z) < 0.05f);
            if (tile.isIntersection && Vector2.Distance(new Vector2(position.x, position.z), new Vector2(tile.transform.position.x, tile.transform.position.z)) < 0.05f) visited.Add(tile);
        }
        Assert.True(visited.Count >= 3);

        Play.Hunt(false, 60f);
        Assert.True(Level.IS_GAME_OVER);
        Play.Wait(6f);
        Assert.Equal(new[] { "Eaten by an enemy", "Press Return to continue" }, Play.Texts());
    }

    [Fact]
    public void EnemiesShatterAtFullExploration()
    {
        Play.Start(1, 2);
        Play.LoadLevel(2);
        Play.StartLevel();
        Play.Sounds();

        Play.Explore();
        Assert.False(Level.IS_GAME_OVER);
        Assert.Empty(Play.FindAll<Enemy>());
        Assert.NotNull(Play.Find<EnemyFractured>());
        Assert.Contains("enemyDestroy", Play.Sounds());
    }

    [Fact]
    public void AttackRaisesBlocksOnceASecondAndShattersTheEnemyItHits()
    {
        Play.Start(1, 3);
        Play.LoadLevel(3);
        Play.StartLevel();
        var player = Play.Find<Player>();
        Play.Sounds();

        Input.SetKey(KeyCode.LeftControl, true);
        Input.SetKey(KeyCode.UpArrow, true);
        Play.Wait(0.4f);
        var start = player.transform.position;
        Input.SetKey(KeyCode.LeftControl, false);
        Play.Press(KeyCode.LeftControl);
        Play.Wait(0.1f);
        // After the attack press, the player stays where it was, even though UpArrow is still
        // held.
        Assert.Equal(start, player.transform.position);
        Assert.Equal(new[] { "attack" }, Play.Sounds());
        var blocks = Play.Find<BlockAttack>().GetComponentsInChildren<BoxCollider>();
        // The attack makes 12 box colliders, all on layer 10.
        Assert.Equal(12, blocks.Length);
        Assert.All(blocks, b => Assert.Equal(10, b.gameObject.layer));
        Input.SetKey(KeyCode.UpArrow, false);

        Play.Hunt(true, 60f);
        Assert.Empty(Play.FindAll<Enemy>());
        Assert.False(Level.IS_GAME_OVER);
        Assert.Contains("enemyDestroy", Play.Sounds());
    }

    [Fact]
    public void EscapeLeavesTheLevelForTheMainMenuOnlyWhileItRuns()
    {
        Play.Start();
        Play.Wait(6f);
        // Escape on the main menu, before any level is running, does not set game over.
        Play.Press(KeyCode.Escape);
        Assert.False(Level.IS_GAME_OVER);

        Play.LoadLevel(0);
        Play.StartLevel();
        Play.Wait(4f);
        Play.Press(KeyCode.Escape);
        Assert.True(Level.IS_GAME_OVER);
        Play.Wait(4.5f);
        // At 4.5 s after Escape the music is partway down from its playing volume of 0.7, and by 6
        // s it has stopped.
        Assert.InRange(Sound("levelBackgroundMusic0").volume, 0.01f, 0.69f);
        Play.Wait(1.5f);
        Assert.Equal(new[] { "Start", "Credits", "Sound: on" }, Play.Texts());
        Assert.Empty(Play.FindAll<Tile>());
        Assert.False(Sound("levelBackgroundMusic0").isPlaying);
    }
}
