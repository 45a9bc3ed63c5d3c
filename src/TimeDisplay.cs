using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the level's remaining time and counts it down while the level runs; at 0 the time is up.
/// It fades in and out with the exploration display.
/// </summary>
public class TimeDisplay : UIElement
{
    [SerializeField]
    private Text value;

    private SDLevel levelSD;
    private bool isTimeUp;

    public void Init(SDLevel levelSD)
    {
        this.levelSD = levelSD;

        AttachToCanvas(new Vector2(75, 10), new Vector2(150, 150.0f));

        isTimeUp = false;
    }

    private void Update()
    {
        if (Level.IS_RUNNING && !isTimeUp)
        {
            levelSD.remainingTime = Mathf.Max(levelSD.remainingTime - Time.deltaTime, 0.0f);

            // Raised once
            if (levelSD.remainingTime == 0.0f)
            {
                isTimeUp = true;
                gameEventManager.onTimeIsUp.Raise();
            }
        }

        value.text = Mathf.CeilToInt(levelSD.remainingTime).ToString();
    }

    private void OnContinuePress()
    {
        if (!Level.IS_GAME_OVER)
        {
            StartCoroutine(FadeInProcess(0.5f, 0.5f));
        }
    }

    private void OnFullExploration()
    {
        StartCoroutine(FadeOutProcess(0.5f, 1.0f));
    }

    private void OnTimeIsUp()
    {
        StartCoroutine(FadeOutProcess(0.5f, 1.0f));
    }

    private void OnEatenByEnemy()
    {
        StartCoroutine(FadeOutProcess(0.5f, 1.0f));
    }
}
