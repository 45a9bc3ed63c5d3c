using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Base of the screens: fades their texts and images, selects their buttons and raises the
/// button sounds. Fading doesn't change activity; the subclasses do that.
/// </summary>
public class UIElement : Entity
{
    /// <summary>
    /// Waits delay seconds, then fades the texts and images in at fadeSpeed alpha a second.
    /// </summary>
    public virtual IEnumerator FadeInProcess(float delay, float fadeSpeed)
    {
        return FadeProcess(delay, fadeSpeed, 0.0f, 1.0f);
    }

    public virtual IEnumerator FadeOutProcess(float delay, float fadeSpeed)
    {
        return FadeProcess(delay, fadeSpeed, 1.0f, 0.0f);
    }

    private IEnumerator FadeProcess(float delay, float fadeSpeed, float startAlpha, float targetAlpha)
    {
        SetAlpha(startAlpha);

        yield return new WaitForSeconds(delay);

        for (float t = 0.0f; t < 1.0f; t += Time.deltaTime * fadeSpeed) {
            SetAlpha(Mathf.Lerp(startAlpha, targetAlpha, t));
            yield return null;
        }

        SetAlpha(targetAlpha);
    }

    private void SetAlpha(float alpha)
    {
        foreach (var graphic in GetComponentsInChildren<Graphic>(true)) {
            Color color = graphic.color;
            color.a = alpha;
            graphic.color = color;
        }
    }

    /// <summary>
    /// Puts the element on the scene's Canvas, at the given place and size.
    /// </summary>
    protected void AttachToCanvas(Vector2 anchoredPosition, Vector2 sizeDelta)
    {
        transform.SetParent(GameObject.Find("Canvas").transform);

        RectTransform rectTransform = GetComponent<RectTransform>();
        rectTransform.anchoredPosition = anchoredPosition;
        rectTransform.sizeDelta = sizeDelta;
    }

    /// <summary>
    /// Selects the button in the event system; null clears the selection.
    /// </summary>
    public void SetSelectedButton(Button button)
    {
        EventSystem.current.SetSelectedGameObject(button ? button.gameObject : null);
    }

    /// <summary>
    /// Sets the font size of the element's texts, from the text at startIndex on.
    /// </summary>
    public void SetSizeOfAllTexts(int fontSize, int startIndex)
    {
        Text[] texts = GetComponentsInChildren<Text>();

        for (int i = startIndex; i < texts.Length; i++) {
            texts[i].fontSize = fontSize;
        }
    }

    public void OnSubmit()
    {
        gameEventManager.onButtonSubmit.Raise();
    }

    /// <summary>
    /// Reached when one of the element's buttons becomes selected.
    /// </summary>
    public virtual void OnSelect()
    {
        gameEventManager.onButtonSelect.Raise();
    }
}
