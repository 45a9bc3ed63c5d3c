using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start screen of a level: shows which level starts and waits for the continue key (Return or
/// Space). After a game over the same wait shows the outcome, and Level leads back to the main menu.
/// </summary>
public class LevelStartMenu : UIElement
{
    [SerializeField]
    private Text title;

    private SDLevel levelSD;
    private float fadeSpeed = 0.5f;

    public void Init(SDLevel levelSD)
    {
        this.levelSD = levelSD;

        AttachToCanvas(Vector2.zero, new Vector2(500.0f, 300.0f));

        title.text = "Level " + levelSD.levelNr;
    }

    public void FadeIn(float delay)
    {
        gameEventManager.onStartLevelStartScreenBackgroundMusic.Raise();
        StartCoroutine(FadeInProcess(delay, fadeSpeed));
    }

    private void OnUserInputWait()
    {
        StartCoroutine(UserInputWaitProcess());
    }

    private IEnumerator UserInputWaitProcess()
    {
        if (Level.IS_GAME_OVER)
        {
            // The outcome follows from the run's counters: all explored, time up, or eaten
            if (levelSD.exploration == 100)
            {
                title.text = "All levels explored";
            }
            else if (levelSD.remainingTime <= 0.0f)
            {
                title.text = "Time is up";
            }
            else
            {
                title.text = "Eaten by an enemy";
            }
            // Appears once the fade screen has darkened
            StartCoroutine(FadeInProcess(3.0f, fadeSpeed));
        }

        // Waits from the next frame on, so the key that led here doesn't count
        do
        {
            yield return null;
        }
        while (!Input.GetKeyDown(KeyCode.Return) && !Input.GetKeyDown(KeyCode.Space));

        OnSubmit();
        // Stops a fade-in still running, which would otherwise work against the fade-out
        StopAllCoroutines();
        StartCoroutine(FadeOutProcess(0.0f, fadeSpeed));
        gameEventManager.onContinuePress.Raise();
    }
}
