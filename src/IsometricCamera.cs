/*
 * Shakes the camera briefly whenever an enemy or the player is destroyed, through handlers that
 * Entity binds to those events. Each shake jitters the local position inside a 0.05-unit sphere
 * for 0.2 s. It then restores the position captured in OnEnable, and overlapping shakes each
 * restore it when they end.
 */
using System.Collections;
using UnityEngine;

public class IsometricCamera : Entity
{
    private float shakeDuration = 0.2f;
    private float shakeAmount = 0.05f;
    private float decreaseFactor = 1.0f;
    private Vector3 originalPos;

    private void OnEnable()
    {
        originalPos = transform.localPosition;
    }

    private IEnumerator Shake()
    {
        float currentShakeDuration = shakeDuration;

        while (currentShakeDuration > 0.0f)
        {
            transform.localPosition = originalPos + Random.insideUnitSphere * shakeAmount;
            currentShakeDuration -= Time.deltaTime * decreaseFactor;
            yield return null;
        }

        currentShakeDuration = 0.0f;
        transform.localPosition = originalPos;

        yield return null;
    }

    private void OnEnemyDestroy()
    {
        StartCoroutine(Shake());
    }
    private void OnPlayerDestroy()
    {
        StartCoroutine(Shake());
    }
}
