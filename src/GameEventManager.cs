/*
 * Gathers the event assets that other code raises, such as onStartPress from MainMenu or
 * onContinuePress from LevelStartMenu, so every raiser and listener reaches the same asset.
 */
using UnityEngine;

/// <summary>
/// Holds one event asset per game event. Entity finds it on the scene object named
/// "GameEventManager".
/// </summary>
public class GameEventManager : MonoBehaviour
{
    public GameEvent onShowMainMenu;
    public GameEvent onStartPress;
    public GameEvent onShowLevelSelectionMenu;
    public GameEvent onSelectLevel;
    public GameEvent onShowCreditsMenu;
    public GameEvent onUserInputWait;
    public GameEvent onContinuePress;
    public GameEvent onCancelLevelPress;
    public GameEvent onFullExploration;
    /// <summary>
    /// TimeDisplay raises this once, when the level's remaining time reaches 0.
    /// </summary>
    public GameEvent onTimeIsUp;
    public GameEvent onEatenByEnemy;
    public GameEvent onEnemyDestroy;
    public GameEvent onEnemyRespawn;
    public GameEvent onPlayerAttack;
    public GameEvent onPlayerDestroy;
    public GameEvent onStartLevelBackgroundMusic;
    public GameEvent onStopLevelBackgroundMusic;
    public GameEvent onStartLevelStartScreenBackgroundMusic;
    /// <summary>
    /// UIElement raises these two for its buttons' select and submit sounds.
    /// </summary>
    public GameEvent onButtonSelect;
    public GameEvent onButtonSubmit;
}
