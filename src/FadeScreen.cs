using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FadeScreen : Entity
{
	#region PRIVATE METHODS
	/// <summary>
	/// Called when the continue button is pressed
	/// </summary>
	private void OnContinuePress()
	{
		// Continue clears the overlay only while the round is still running; after game over it
		// stays dark.
		if(!Level.IS_GAME_OVER)
		{
			StartCoroutine(FadeOutProcess(1f));
		}
	}

	/// <summary>
	/// Called when the player explored all gems
	/// </summary>
	private void OnFullExploration()
	{
		// Waits five seconds before darkening; time-up and being eaten wait three, and cancelling
		// does not wait.
		StartCoroutine(FadeInProcess(5f));
	}

	/// <summary>
	/// Called when the player runs out of time
	/// </summary>
	private void OnTimeIsUp()
	{
		StartCoroutine(FadeInProcess(3f));
	}

	/// <summary>
	/// Called when the player gets eaten by an enemy
	/// </summary>
	private void OnEatenByEnemy()
	{
		StartCoroutine(FadeInProcess(3f));
	}

	private void OnCancelLevelPress()
	{
		StartCoroutine(FadeInProcess(0f));
	}

	/// <summary>
	/// Coroutine for the fading out process
	/// </summary>
	/// <param name="delay">How long to wait before fading out</param>
	private IEnumerator FadeOutProcess(float delay)
	{
		float timer = 0f;
		Image image = GetComponent<Image>(); 

		yield return new WaitForSeconds(delay);
		// Alpha falls from 1 towards 0 over about one second of frame time, whatever the delay; at
		// timer 0.4 alpha is 0.6.
		while(timer < 1f)
		{
			var tempColor = image.color;
			tempColor.a = 1f - timer;
			image.color = tempColor;

			timer += Time.deltaTime;
			yield return null;
		}
		// The loop ends with alpha just above 0, so it is set to exactly 0 here.
		var finalColor = image.color;
		finalColor.a = 0;
		image.color = finalColor;
	}

	/// <summary>
	/// Coroutine for the fading in process
	/// </summary>
	/// <param name="delay">How long to wait before fading in</param>
	private IEnumerator FadeInProcess(float delay)
	{
		float timer = 0f;
		Image image = GetComponent<Image>(); 

		yield return new WaitForSeconds(delay);
		while(timer < 1f)
		{
			var tempColor = image.color;
			tempColor.a = timer;
			image.color = tempColor;

			timer += Time.deltaTime;
			yield return null;
		}
		// The loop ends with alpha just below 1, so it is set to exactly 1 here.
		var finalColor = image.color;
		finalColor.a = 1;
		image.color = finalColor;
	}
	#endregion
}
