/*
 * While a level is running, pressing Escape raises the cancel-level event and then the stop-music
 * event.
 */
using UnityEngine;
using UnityEngine.Events;

public class InputListener : Entity   
{    
    private bool isWaitingForUserInput;
    private bool isMainMenuVisible;

    public override void Start() {
        base.Start();
    }

    void Update()
    {
        if (Level.IS_RUNNING) {
            if (Input.GetKeyDown(KeyCode.Escape)) {
                gameEventManager.onCancelLevelPress.Raise();

                gameEventManager.onStopLevelBackgroundMusic.Raise();
            } 
        } 
    }
}
