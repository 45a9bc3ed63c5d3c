/*
 * Runs the level selection menu. Init parents it under the scene's Canvas and resets its state.
 * The show event fades it in with only unlocked levels available. Update then keeps one button
 * selected and its label enlarged. Each level button stores its index in Level.LEVEL_NR, fades the
 * menu out and raises the level selection event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelSelectionMenu : UIElement
{
	#region INSPECTOR INTERFACE
	[SerializeField] private Button firstSelectedButton;
	[SerializeField] private List<Button> buttons;
	#endregion

	#region INSTANCE VARIABLES
	private	bool isVisible;
	private bool navigationIsShown;
	private Button currentSelectedButton;
	private float fadeSpeed;
	#endregion

	#region PUBLIC METHODS
	/// <summary>
	/// Initialisation of the level selection menu
	/// </summary>
	public void Init()
	{
		// Needs a GameObject named "Canvas" in the scene, because GameObject.Find returns null
		// when none exists.
		transform.SetParent(GameObject.Find("Canvas").transform); // set parent of the level selection menu to the canvas
		RectTransform rectTransform = GetComponent<RectTransform>();
		rectTransform.anchoredPosition = Vector2.zero;            // set anchored position
		rectTransform.sizeDelta = new Vector2(500, 300);
		
		isVisible = false;
		navigationIsShown = false;
		currentSelectedButton = firstSelectedButton;

		fadeSpeed = 0.25f;
	}
	#endregion

	#region PRIVATE METHODS
	/// <summary>
	/// Called when the level selection menu should be shown
	/// </summary>
	private void OnShowLevelSelectionMenu()
	{
		StartCoroutine(FadeInProcess(1f, fadeSpeed));
		isVisible = true;
	}

	/// <summary>
	/// Overridden fade in to show only unlocked levels
	/// </summary>
	public override IEnumerator FadeInProcess(float delay, float fadeSpeed)
	{
		int unlockedLevelNumber = 0;
		if(PlayerPrefs.HasKey("unlockedLevelNr"))
		{
			unlockedLevelNumber = PlayerPrefs.GetInt("unlockedLevelNr");
		}

		int levelNr = 0;
		foreach (var button in buttons)
		{
			// Index i stays visible only while i <= the stored unlocked number. With
			// unlockedLevelNr = 2, buttons 0 to 2 are shown and the rest hidden. With no stored
			// key, only button 0 is shown.
			if(levelNr > unlockedLevelNumber)
			{
				button.gameObject.SetActive(false);
			}
			else
			{
				button.gameObject.SetActive(true);
			}
			levelNr++;
		}
		// activate backButton
		buttons[buttons.Count - 1].gameObject.SetActive(true);

		// Waits for the base fade to finish before selecting the first button and enabling
		// navigation. Until then, Update keeps the selection cleared.
		yield return StartCoroutine(base.FadeInProcess(delay, fadeSpeed));
		SetSelectedButton(firstSelectedButton);
		navigationIsShown = true;
	}

	private void Update()
    {
		if(isVisible && navigationIsShown)
		{
			// If the selection was lost, restores the last remembered button before reading the
			// selection back.
			if (EventSystem.current.currentSelectedGameObject == null)
			{
				SetSelectedButton(currentSelectedButton);
			}
			currentSelectedButton = EventSystem.current.currentSelectedGameObject.GetComponent<Button>();
			// Resets every label to 42, then enlarges only the selected button's label to 52.
			SetSizeOfAllTexts(42, 0);
			currentSelectedButton.GetComponentInChildren<Text>().fontSize = 52;

		}
		else if (isVisible && !navigationIsShown)
		{
			SetSelectedButton(null);
		}
    }

	/// <summary>
	/// Overridden to perform non-visual actions first and then leave the fading to the base method
	/// </summary>
	public override IEnumerator FadeOutProcess(float delay, float fadeSpeed)
	{
		// Turning navigation off first makes Update clear the selection and OnSelect ignore input
		// during the fade. The object is deactivated only after the fade ends.
		navigationIsShown = false;
		yield return StartCoroutine(base.FadeOutProcess(delay, fadeSpeed));
		gameObject.SetActive(false);
	}

	/* Methods assigned to buttons in the scene */
	public void OnSelectLevel0()
	{
		OnSubmit();
		Level.LEVEL_NR = 0;
		// Stops a fade-in that may still be running, so it cannot re-enable navigation after the
		// fade-out has begun.
		StopAllCoroutines();
		StartCoroutine(FadeOutProcess(0f, fadeSpeed));
		gameEventManager.onSelectLevel.Raise();
	}
	public void OnSelectLevel1()
	{
		OnSubmit();
		Level.LEVEL_NR = 1;
		StopAllCoroutines();
		StartCoroutine(FadeOutProcess(0f, fadeSpeed));
		gameEventManager.onSelectLevel.Raise();
	}
	public void OnSelectLevel2()
	{
		OnSubmit();
		Level.LEVEL_NR = 2;
		StopAllCoroutines();
		StartCoroutine(FadeOutProcess(0f, fadeSpeed));
		gameEventManager.onSelectLevel.Raise();
	}
	public void OnSelectLevel3()
	{
		OnSubmit();
		Level.LEVEL_NR = 3;
		StopAllCoroutines();
		StartCoroutine(FadeOutProcess(0f, fadeSpeed));
		gameEventManager.onSelectLevel.Raise();
	}
	public void OnSelectLevel4()
	{
		OnSubmit();
		Level.LEVEL_NR = 4;
		StopAllCoroutines();
		StartCoroutine(FadeOutProcess(0f, fadeSpeed));
		gameEventManager.onSelectLevel.Raise();
	}
	public void OnSelectLevel5()
	{
		OnSubmit();
		Level.LEVEL_NR = 5;
		StopAllCoroutines();
		StartCoroutine(FadeOutProcess(0f, fadeSpeed));
		gameEventManager.onSelectLevel.Raise();
	}
    public void OnBackToMenu()
    {
        OnSubmit();
        StopAllCoroutines();
		StartCoroutine(FadeOutProcess(0f, fadeSpeed));
		gameEventManager.onShowMainMenu.Raise();
    }

	/// <summary>
	/// Forwards selection only after the menu is visible and its fade-in has finished.
	/// </summary>
	public override void OnSelect()
    {
        if(isVisible && navigationIsShown)
		{
			base.OnSelect();
		}
    }
	#endregion
}
