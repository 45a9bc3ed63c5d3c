/*
 * Shows a credits panel on the canvas that fades in, lets the player move between its buttons, and
 * fades out on the way back to the main menu. OnShowCreditsMenu marks the panel visible and starts
 * the fade-in. Navigation is switched on only once that fade has finished, and from then on Update
 * keeps some button selected. OnBackToMenu cancels any running fade, fades the panel out and
 * raises the main-menu event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine;

public class CreditsScreen : UIElement
{
    bool isVisible;
    bool navigationIsShown;

    [SerializeField]
    private Button firstSelectedButton;
    [SerializeField]
    private List<Button> buttons;
    private Button currentSelectedButton;


    private float fadeSpeed;

    public void Init()
    {
        transform.SetParent(GameObject.Find("Canvas").transform);

        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.anchoredPosition = Vector2.zero;
        rectTransform.sizeDelta = new Vector2(500.0f, 300.0f);

        isVisible = false;
        navigationIsShown = false;
        currentSelectedButton = firstSelectedButton;

        fadeSpeed = 0.25f;
    }

    void OnShowCreditsMenu()
    {
        gameObject.SetActive(true);
        // The one-second delay comes before the base fade, and the buttons stay unselectable until
        // the whole coroutine completes.
        StartCoroutine(FadeInProcess(1.0f, fadeSpeed));

        isVisible = true;
    }

    public override IEnumerator FadeInProcess(float delay, float fadeSpeed)
    {
        yield return StartCoroutine(base.FadeInProcess(delay, fadeSpeed));

        // Selection starts only after the base fade has finished, so the first button is never
        // selected while the panel is still fading in.
        SetSelectedButton(firstSelectedButton);

        navigationIsShown = true;
    }
    private void Update()
    {
        if (isVisible && navigationIsShown)
        {
            // If input has cleared the selection, the last remembered button is restored before it
            // is read back below.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                SetSelectedButton(currentSelectedButton);
            }

            currentSelectedButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
            currentSelectedButton.GetComponentInChildren<Text>().fontSize = 52;
        }
        else if (isVisible && !navigationIsShown)
        {
            // While the fade-in is still running, nothing may stay selected.
            SetSelectedButton(null);
        }
    }

    public override IEnumerator FadeOutProcess(float delay, float fadeSpeed)
    {
        // Turned off first so that Update stops forcing a selection while the panel fades out.
        navigationIsShown = false;
        yield return StartCoroutine(base.FadeOutProcess(delay, fadeSpeed));
        gameObject.SetActive(false);
    }

    public void OnBackToMenu()
    {
        OnSubmit();

        // Stops a fade-in that may still be running, so it cannot switch navigation back on after
        // the fade-out has begun.
        StopAllCoroutines();
        StartCoroutine(FadeOutProcess(0.0f, fadeSpeed));
        gameEventManager.onShowMainMenu.Raise();
    }

    public override void OnSelect()
    {
        // Selection events are ignored while the panel is hidden or mid-fade.
        if (isVisible && navigationIsShown)
        {
            base.OnSelect();
        }
    }
}
