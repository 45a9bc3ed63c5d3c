using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Covers the screen while a level is built, and shows the progress.
/// </summary>
public class LoadingScreen : UIElement
{
    [SerializeField]
    private Text progress;

    public void Init()
    {
        AttachToCanvas(Vector2.zero, new Vector2(1920.0f, 1080.0f));
    }

    public void SetProgress(float value)
    {
        progress.text = "Loading " + Mathf.RoundToInt(value * 100.0f) + "%";
    }
}
