/*
 * Builds the hidden menus and the loading screen once at start, then loads levels on request by
 * tearing down the previous level's objects and creating the grid, player and enemies from the
 * chosen SDLevel entry while advancing the loading screen's progress bar. The static fields
 * LEVEL_NR, IS_RUNNING and IS_GAME_OVER are shared state: LEVEL_NR picks the entry in levelListSD,
 * and Player reads IS_RUNNING to gate input and movement. The expected order is OnStartPress, then
 * OnSelectLevel, which loads LEVEL_NR and waits for input, then OnContinuePress, which starts
 * play. The outcome handlers either load the next level or set the game-over state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Level : Entity
{
    /// <summary>
    /// Number of levels; LEVEL_NR is used as an index into levelListSD, so the list needs at least
    /// this many entries or LoadLevelProcess throws.
    /// </summary>
    public static int LEVEL_MAX = 6;
    /// <summary>
    /// Zero-based index of the current level; every game-over path resets it to 0, and
    /// OnSelectLevel loads whatever value it holds at that moment.
    /// </summary>
    public static int LEVEL_NR = 0;
    public static bool IS_RUNNING = false;
    public static bool IS_GAME_OVER = false;

    [SerializeField]
    private GameObject gridPrefab;
    [SerializeField]
    private GameObject playerPrefab;
    [SerializeField]
    private GameObject enemyPrefab;
    [SerializeField]
    private GameObject levelStartMenuPrefab;
    [SerializeField]
    private GameObject timeDisplayPrefab;
    [SerializeField]
    private GameObject explorationDisplayPrefab;
    [SerializeField]
    private GameObject mainMenuPrefab;
    [SerializeField]
    private GameObject levelSelectionMenuPrefab;
    [SerializeField]
    private GameObject creditsMenuPrefab;
    [SerializeField]
    private GameObject loadingScreenPrefab;
    [SerializeField]
    private List<SDLevel> levelListSD;

    /// <summary>
    /// Entry of the currently loaded level, set only in LoadLevelProcess; OnContinuePress and
    /// OnEnemyRespawn read it, so a level must be loaded before either runs.
    /// </summary>
    private SDLevel levelSD;


    private Grid grid;
    private Player player;
    /// <summary>
    /// Stays null until the first level load.
    /// </summary>
    private List<Enemy> enemies;
    private LevelStartMenu levelStartMenu;
    private LevelSelectionMenu levelSelectionMenu;
    private CreditsScreen creditsMenu;
    private TimeDisplay timeDisplay;
    private ExplorationDisplay explorationDisplay;
    private MainMenu mainMenu;
    private LoadingScreen loadingScreen;
    private AudioListener audioListener;



    override public void Start()
    {
        Cursor.visible = false;
        base.Start();
        audioListener = GameObject.Find("AudioListener").GetComponent<AudioListener>();

        mainMenu = InstantiateEntity<MainMenu>(mainMenuPrefab);
        mainMenu.Init();
        // The menus are created once and hidden, while the loading screen stays active.
        mainMenu.gameObject.SetActive(false);

        levelSelectionMenu = InstantiateEntity<LevelSelectionMenu>(levelSelectionMenuPrefab);
        levelSelectionMenu.Init();
        levelSelectionMenu.gameObject.SetActive(false);

        creditsMenu = InstantiateEntity<CreditsScreen>(creditsMenuPrefab);
        creditsMenu.Init();
        creditsMenu.gameObject.SetActive(false);
        
        loadingScreen = InstantiateEntity<LoadingScreen>(loadingScreenPrefab);
        loadingScreen.Init();

        gameEventManager.onShowMainMenu.Raise();
    }

    private void OnFullExploration()
    {
        StartCoroutine(SetLevelRunning(0f, false));
        // Example: finishing index 2 makes LEVEL_NR 3, which is below 6, so 3 is saved as unlocked
        // if the stored value is lower (GetInt returns 0 when the key is missing), and level 3
        // loads after 6 seconds. Finishing index 5 makes it 6, so the else branch ends the game
        // instead.
        LEVEL_NR++;
        if (LEVEL_NR < LEVEL_MAX)
        {

            if (PlayerPrefs.GetInt("unlockedLevelNr") < LEVEL_NR)
            {
                PlayerPrefs.SetInt("unlockedLevelNr", LEVEL_NR);
            }

            StartCoroutine(LoadLevelProcess(LEVEL_NR, 6f));

        }
        else
        {
            LEVEL_NR = 0;
            IS_RUNNING = false;
            IS_GAME_OVER = true;
            gameEventManager.onUserInputWait.Raise();
        }
        // Music stops in both branches.
        gameEventManager.onStopLevelBackgroundMusic.Raise();
    }

    private void OnTimeIsUp()
    {
        LEVEL_NR = 0;
        IS_RUNNING = false;
        IS_GAME_OVER = true;
        gameEventManager.onUserInputWait.Raise();
        gameEventManager.onStopLevelBackgroundMusic.Raise();
    }

    private void OnEatenByEnemy()
    {
        LEVEL_NR = 0;
        IS_RUNNING = false;
        IS_GAME_OVER = true;
        gameEventManager.onUserInputWait.Raise();
        gameEventManager.onStopLevelBackgroundMusic.Raise();
    }

    private void OnContinuePress()
    {
        // True once LEVEL_NR has reached LEVEL_MAX or beyond; it is reset to 0 and play stays
        // stopped.
        if (LEVEL_NR > LEVEL_MAX - 1)
        {
            LEVEL_NR = 0;
            StartCoroutine(SetLevelRunning(0f, false));
        }
        else
        {
            // After a game over this returns to the main menu and removes the level objects after
            // 1 second. Otherwise a freshly loaded level is waiting, so play starts after 1.5
            // seconds with that level's music track.
            if (IS_GAME_OVER)
            {
                gameEventManager.onShowMainMenu.Raise();
                DestroyLevelObjects(1f);
            }
            else
            {
                StartCoroutine(SetLevelRunning(1.5f, true));
                audioListener.SetLevelTrackId(levelSD.trackId);
                gameEventManager.onStartLevelBackgroundMusic.Raise();
            }
        }
    }

    private void OnCancelLevelPress()
    {
        LEVEL_NR = 0;
        IS_RUNNING = false;
        IS_GAME_OVER = true;
        gameEventManager.onShowMainMenu.Raise();
        gameEventManager.onStopLevelBackgroundMusic.Raise();
        DestroyLevelObjects(1f);
    }

    private void OnStartPress()
    {
        IS_GAME_OVER = false;
        // Cancels any pending LoadLevelProcess or SetLevelRunning started on this component, so a
        // delayed load or flag change cannot fire after the new start.
        StopAllCoroutines();
        

        levelSelectionMenu.gameObject.SetActive(true);
        gameEventManager.onShowLevelSelectionMenu.Raise();
        
    }

    private void OnSelectLevel()
    {

        StartCoroutine(LoadLevelProcess(LEVEL_NR, 1f));


    }


    private IEnumerator LoadLevelProcess(int levelNr, float delay)
    {

        // Progress is reset before the delay so the bar starts empty when the loading screen fades
        // in.
        loadingScreen.SetProgress(0f);
        
        yield return new WaitForSeconds(delay);
        // Waits for the fade-in to finish before any teardown begins.
        yield return StartCoroutine(loadingScreen.FadeInProcess(1f, 0.25f));

        levelSD = levelListSD[levelNr];

        if (levelStartMenu != null) Destroy(levelStartMenu.gameObject);
        levelStartMenu = InstantiateEntity<LevelStartMenu>(levelStartMenuPrefab);
        levelStartMenu.Init(levelSD);
        loadingScreen.SetProgress(0.1f);
        // Each yield spreads the work over frames so the progress value can be shown between
        // steps.
        yield return null;

        if (timeDisplay != null) Destroy(timeDisplay.gameObject);
        timeDisplay = InstantiateEntity<TimeDisplay>(timeDisplayPrefab);
        timeDisplay.Init(levelSD);

        if (explorationDisplay != null) Destroy(explorationDisplay.gameObject);
        explorationDisplay = InstantiateEntity<ExplorationDisplay>(explorationDisplayPrefab);
        explorationDisplay.Init(levelSD);


        // Destroy without a delay only takes effect at the end of the frame, so the yield below
        // lets the old grid, player and enemies vanish before the new ones are created.
        if (grid != null) Destroy(grid.gameObject);

        if (player != null) Destroy(player.gameObject);

        if (enemies != null && enemies.Count > 0)
        {
            foreach (Enemy e in enemies)
            {
                // Unity's overloaded null check skips enemies that were already destroyed
                // elsewhere.
                if (e != null) Destroy(e.gameObject);
            }

        }

        loadingScreen.SetProgress(0.3f);
        yield return null;

        grid = InstantiateEntity<Grid>(gridPrefab);
        grid.Init(levelSD);
        loadingScreen.SetProgress(0.7f);
        yield return null;

        player = InstantiateEntity<Player>(playerPrefab);
        player.Init(levelSD);
        loadingScreen.SetProgress(0.9f);
        yield return null;

        // A new list for each level, also one with no enemies, so respawned enemies can be added.
        enemies = new List<Enemy>();
        if (levelSD.enemies.Count > 0)
        {

            foreach (SDEnemy enemySD in levelSD.enemies)
            {

                Enemy newEnemy = InstantiateEntity<Enemy>(enemyPrefab);
                newEnemy.Init(levelSD, enemySD);
                enemies.Add(newEnemy);
            }

        }

        // Refills the level's countdown before play.
        levelSD.remainingTime = levelSD.totalTime;


        loadingScreen.SetProgress(1f);
        yield return null;

        yield return StartCoroutine(loadingScreen.FadeOutProcess(1f, 0.25f));

        levelStartMenu.FadeIn(1f);
        // The level now waits on the start menu until OnContinuePress sets it running.
        gameEventManager.onUserInputWait.Raise();


    }

    /// <summary>
    /// Sets IS_RUNNING only after the delay, so callers can postpone the start or stop of play.
    /// </summary>
    private IEnumerator SetLevelRunning(float delay, bool isRunning)
    {
        yield return new WaitForSeconds(delay);
        IS_RUNNING = isRunning;
    }


    /// <summary>
    /// Parents the new object under this Level and returns its T component, which is null if the
    /// prefab lacks one.
    /// </summary>
    private T InstantiateEntity<T>(GameObject prefab)
    {

        GameObject entityObj = Instantiate(prefab);
        entityObj.transform.SetParent(this.transform);

        return entityObj.GetComponent<T>();
    }

    /// <summary>
    /// The objects remain in place for the delay while the references are kept, so the menu can
    /// appear before they disappear.
    /// </summary>
    private void DestroyLevelObjects(float delay)
    {
        if (levelStartMenu != null) Destroy(levelStartMenu.gameObject, delay);
        if (timeDisplay != null) Destroy(timeDisplay.gameObject, delay);
        if (explorationDisplay != null) Destroy(explorationDisplay.gameObject, delay);
        if (grid != null) Destroy(grid.gameObject, delay);
        if (player != null) Destroy(player.gameObject, delay);
        if (enemies != null && enemies.Count > 0)
        {
            foreach (Enemy e in enemies)
            {
                if (e) Destroy(e.gameObject, delay);
            }
        }
        // The list is emptied at once even though its enemies are destroyed only after the delay.
        if (enemies != null) enemies.Clear();
    }

    /// <summary>
    /// Spawns up to nrOfEnemyToRespawn enemies on grid corner tiles that are at least 3 units from
    /// the player, measured in the XZ plane.
    /// </summary>
    private void OnEnemyRespawn()
    {
        //get tiles away from the player
        List<Tile> cornerTiles = grid.GetCornerTiles();
        // Iterates over a copy so that removing tiles from the list does not break the loop.
        foreach (Tile t in cornerTiles.ToArray())
        {
            if (Vector2.Distance(new Vector2(t.transform.position.x, t.transform.position.z), new Vector2(player.transform.position.x, player.transform.position.z)) < 3.0f)
            {
                cornerTiles.Remove(t);
            }
        }

        //create enemies
        for (int e=0; e<levelSD.nrOfEnemyToRespawn; e++)
        {
            // Example: with 3 enemies to respawn and 2 eligible corners, only 2 spawn; each used
            // tile is removed, so no two enemies share a corner.
            if (cornerTiles.Count > 0)
            {
                var randIndex = Random.Range(0, cornerTiles.Count);
                var enemyTile = cornerTiles[randIndex];

                Enemy newEnemy = InstantiateEntity<Enemy>(enemyPrefab);
                newEnemy.Init(levelSD, enemyTile);
                enemies.Add(newEnemy);
                cornerTiles.Remove(enemyTile);
            }
        }
    }
}
