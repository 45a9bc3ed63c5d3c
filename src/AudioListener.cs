/*
 * Plays sound effects and level music, all gated by a sound setting kept in PlayerPrefs. The
 * private On… handlers are reached through Entity, which binds non-public instance methods to game
 * events of the same name. Update repeats the footstep sound while the static IS_MOVING flag is
 * set. Two coroutines fade the track chosen by levelTrackId in and out.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class AudioListener : Entity
{
    [SerializeField] private AudioSource runSound;
    [SerializeField] private AudioSource levelStartSound;
    [SerializeField] private AudioSource completeBlock;
    [SerializeField] private AudioSource attack;
    [SerializeField] private AudioSource enemyDestroy;
    [SerializeField] private List<AudioSource> levelBackgroundMusic;
    [SerializeField] private AudioSource levelStartScreenBackground;
    [SerializeField] private AudioSource buttonSelect;
    [SerializeField] private AudioSource buttonSubmit;
    private float levelBackgroundMusicMaxVolume = 0.7f;
    private float fadeSpeed = 0.2f;

    private int levelTrackId = 0;

    public static bool IS_MOVING;

    /// <summary>
    /// Seconds counted toward the next footstep. Once the count reaches 0.3, the sound plays on the
    /// following frame and counting restarts at zero.
    /// </summary>
    private float currentRunTimeOut = 0f;
    private float runTimeOut = 0.3f;
        
    void Update()
    {
        if (IS_MOVING && isEnabled()) {
            if (currentRunTimeOut < runTimeOut) {
                currentRunTimeOut += Time.deltaTime;
            }
            else {
                runSound.Play();
                currentRunTimeOut = 0;
            }
        }
    }

    public static bool playCompleteBlockSnd;

    public void PlayCompleteBlock()
    {
        if (isEnabled()) {
            completeBlock.Play();
        }
    }

    public void SetLevelTrackId(int id)
    {
        levelTrackId = id;
    }

    private void OnStartLevelBackgroundMusic()
    {
        if (isEnabled()) {
            StartCoroutine(StartLevelBackgroundMusicProcess());
        }
    }

    private void OnStartLevelStartScreenBackgroundMusic()
    {
        if (isEnabled()) {
            levelStartScreenBackground.Play();
        }
    }

    /// <summary>
    /// Waits 1 s, starts the track silent and looping, then adds fadeSpeed per second up to the 0.7
    /// cap, so reaching full volume takes about 0.7 / 0.2 = 3.5 s.
    /// </summary>
    private IEnumerator StartLevelBackgroundMusicProcess()
    {
        yield return new WaitForSeconds(1f);

        levelBackgroundMusic[levelTrackId].volume = 0;
        levelBackgroundMusic[levelTrackId].loop = true;
        levelBackgroundMusic[levelTrackId].Play();

        while (levelBackgroundMusic[levelTrackId].volume < levelBackgroundMusicMaxVolume) {
            levelBackgroundMusic[levelTrackId].volume = Mathf.Clamp(levelBackgroundMusic[levelTrackId].volume + Time.deltaTime * fadeSpeed, 0, levelBackgroundMusicMaxVolume);
            yield return null;
        }

        levelBackgroundMusic[levelTrackId].volume = levelBackgroundMusicMaxVolume;
    }

    private void OnStopLevelBackgroundMusic()
    {
        if (isEnabled()) {
            StartCoroutine(StopLevelBackgroundMusicProcess());    
        }
    }

    public IEnumerator StopLevelBackgroundMusicProcess()
    {
        // Holds the music for 4 s, fades it at the same rate (about 3.5 s from full volume), and
        // stops the source once it is silent. It indexes with levelTrackId as it stands then, so
        // if the id changed after the start, a different track is faded.
        yield return new WaitForSeconds(4f);

        while (levelBackgroundMusic[levelTrackId].volume > 0) {
            levelBackgroundMusic[levelTrackId].volume = Mathf.Clamp(levelBackgroundMusic[levelTrackId].volume - Time.deltaTime * fadeSpeed, 0, levelBackgroundMusicMaxVolume);
            yield return null;
        }

        levelBackgroundMusic[levelTrackId].Stop();
    }

    private void OnButtonSelect()
    {
        if (isEnabled()) {
            buttonSelect.Play();
        }
    }

    private void OnButtonSubmit() 
    {
        if (isEnabled()) {
            buttonSubmit.Play();
        }
    }

    private void OnPlayerAttack()
    {
        if (isEnabled()) {
            attack.Play();    
        }
    }

    private void OnEnemyDestroy()
    {
        // This sound source is shared with OnPlayerDestroy. The isPlaying check lets a sound in
        // progress finish rather than restart when destructions overlap.
        if (!enemyDestroy.isPlaying) {
            if (isEnabled()) {
                enemyDestroy.Play();    
            }
        }
    }

    private void OnPlayerDestroy()
    {
        if (!enemyDestroy.isPlaying) {
            if (isEnabled()) {
                enemyDestroy.Play();    
            }
        }
    }

    /// <summary>
    /// Sound is on when the soundEnabled key was never saved, and otherwise only when it holds 1.
    /// </summary>
    private bool isEnabled() {
        if (!PlayerPrefs.HasKey("soundEnabled")) {
            return true;
        }
        else {
            if (PlayerPrefs.GetInt("soundEnabled") == 1) {
                return true;
            }
            else {
                return false;
            }
        }
    }
}
