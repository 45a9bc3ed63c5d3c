using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Main menu: start leads to the level selection, credits to the credits screen, and the sound
/// button turns sound on and off. Keyboard navigation starts once it has faded in.
/// </summary>
public class MainMenu : UIElement
{
    bool isVisible;
    bool navigationIsShown;

    [SerializeField]
    private Button firstSelectedButton;
    [SerializeField]
    private Text soundText;
    private Button currentSelectedButton;

    private float fadeSpeed;

    public void Init()
    {
        AttachToCanvas(Vector2.zero, new Vector2(500.0f, 300.0f));

        isVisible = false;
        navigationIsShown = false;
        currentSelectedButton = firstSelectedButton;

        fadeSpeed = 0.25f;
    }

    private void OnShowMainMenu()
    {
        gameObject.SetActive(true);
        UpdateSoundText();
        StartCoroutine(FadeInProcess(1.0f, fadeSpeed));

        isVisible = true;
    }

    public override IEnumerator FadeInProcess(float delay, float fadeSpeed)
    {
        yield return StartCoroutine(base.FadeInProcess(delay, fadeSpeed));

        SetSelectedButton(firstSelectedButton);

        navigationIsShown = true;
    }

    private void Update()
    {
        if (isVisible && navigationIsShown)
        {
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                SetSelectedButton(currentSelectedButton);
            }

            // The selected button gets the larger text
            currentSelectedButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
            SetSizeOfAllTexts(42, 0);
            currentSelectedButton.GetComponentInChildren<Text>().fontSize = 52;
        }
        else if (isVisible && !navigationIsShown)
        {
            SetSelectedButton(null);
        }
    }

    public override IEnumerator FadeOutProcess(float delay, float fadeSpeed)
    {
        navigationIsShown = false;
        yield return StartCoroutine(base.FadeOutProcess(delay, fadeSpeed));
        gameObject.SetActive(false);
    }

    /* Methods assigned to buttons in the scene */
    public void OnStart()
    {
        OnSubmit();
        StopAllCoroutines();
        StartCoroutine(FadeOutProcess(0.0f, fadeSpeed));
        gameEventManager.onStartPress.Raise();
    }

    public void OnCredits()
    {
        OnSubmit();
        StopAllCoroutines();
        StartCoroutine(FadeOutProcess(0.0f, fadeSpeed));
        gameEventManager.onShowCreditsMenu.Raise();
    }

    /// <summary>
    /// Sound is on unless "soundEnabled" is set to something other than 1, as AudioListener reads it.
    /// </summary>
    public void OnSoundToggle()
    {
        OnSubmit();
        PlayerPrefs.SetInt("soundEnabled", PlayerPrefs.GetInt("soundEnabled", 1) == 1 ? 0 : 1);
        UpdateSoundText();
    }

    private void UpdateSoundText()
    {
        soundText.text = PlayerPrefs.GetInt("soundEnabled", 1) == 1 ? "Sound: on" : "Sound: off";
    }

    public override void OnSelect()
    {
        if (isVisible && navigationIsShown)
        {
            base.OnSelect();
        }
    }
}
