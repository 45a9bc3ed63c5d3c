/*
 * Shows the level's exploration percentage as a titled label on the canvas, starting fully
 * transparent. The number is rewritten every frame from levelSD.exploration. The label fades in
 * when play continues, unless the game is over. It fades out on full exploration, when time runs
 * out, or when the player is eaten. Both fades wait half a second, then ramp the value and title
 * alpha together, and finish by setting the alpha exactly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class ExplorationDisplay : Entity
{
    private SDLevel levelSD;

    [SerializeField]
    private Text value;
    [SerializeField]
    private Text title;

    // Use this for initialization
    public void Init(SDLevel levelSD)
    {
        this.levelSD = levelSD;

        transform.SetParent(GameObject.Find("Canvas").transform);

        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.anchoredPosition = new Vector2(-75, 10);
        rectTransform.sizeDelta = new Vector2(150, 150.0f);

        // Alpha starts at 0, so the label stays hidden until OnContinuePress fades it in.
        Color textColor = value.color;
        textColor.a = 0.0f;
        value.color = textColor;

        textColor = title.color;
        textColor.a = 0.0f;
        title.color = textColor;
    }

    // Update is called once per frame
    void Update()
    {
        value.text = levelSD.exploration.ToString() + "%";
    }
    
    void OnContinuePress()
    {
        if (!Level.IS_GAME_OVER)
        {
            StartCoroutine(FadeInProcess());
        }
    }

    void OnFullExploration()
    {
        StartCoroutine(FadeOutProcess());
    }

    void OnTimeIsUp()
    {
        StartCoroutine(FadeOutProcess());
    }

    void OnEatenByEnemy()
    {
        StartCoroutine(FadeOutProcess());
    }

    private IEnumerator FadeInProcess()
    {
        yield return new WaitForSeconds(0.5f);
        float t = 0.0f;

        while (t < 1.0f)
        {
            Color textColor = value.color;
            textColor.a = t;
            value.color = textColor;

            textColor = title.color;
            textColor.a = t;
            title.color = textColor;

            // Halving deltaTime makes the fade-in last about two seconds. At 60 fps, t rises about
            // 0.0083 per frame and reaches 1 after roughly 120 frames.
            t += Time.deltaTime / 2.0f;
            yield return null;
        }

        // The last alpha written inside the loop is below 1, so the final value is set explicitly.
        Color termineTextColor = value.color;
        termineTextColor.a = 1.0f;
        value.color = termineTextColor;

        termineTextColor = title.color;
        termineTextColor.a = 1.0f;
        title.color = termineTextColor;
    }

    private IEnumerator FadeOutProcess()
    {
        yield return new WaitForSeconds(0.5f);
        float t = 0.0f;

        while (t < 1.0f)
        {
            Color textColor = value.color;
            textColor.a = 1.0f - t;
            value.color = textColor;

            textColor = title.color;
            textColor.a = 1.0f - t;
            title.color = textColor;

            // The fade-out uses the full deltaTime, so it takes about one second, half as long as
            // the fade-in.
            t += Time.deltaTime;
            yield return null;
        }

        Color termineTextColor = value.color;
        termineTextColor.a = 0.0f;
        value.color = termineTextColor;

        termineTextColor = title.color;
        termineTextColor.a = 0.0f;
        title.color = termineTextColor;
    }
}
