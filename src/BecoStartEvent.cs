/*
 * Runs a scripted entry cutscene when Interact is called, as one coroutine spread over many
 * frames. It logs an analytics event and takes control of every in-game player by wrapping its
 * input in an AnimateUserInput. It places the players in a fixed formation left of the camera,
 * switches the music, waits, then fades fadeObj out. Simulated RIGHT presses walk each player to a
 * target x, with a 7 second limit. Finally it gives back the original inputs and screen bounds,
 * clears the event and input-block flags, hides the level-up warning and toggles the stage timer
 * pause.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BecoStartEvent : MonoBehaviour
{
    public tk2dSprite fadeObj;
    public tk2dTextMesh levelUpWarn;

    public AudioPlayer audioPlayer;
    public AudioClip parqueClip;

    void Interact ()
    {
        // Returns at once; the sequence itself runs as a coroutine over the following frames.
        StartCoroutine(BecoStart());
    }

    IEnumerator BecoStart ()
    {
        Debug.Log("start event 3");
        
        // Sends the stage's remaining time as the event label, built by string concatenation, with
        // a value of 0.
        GoogleAnalyticsHelper.LogEvent("SegmentoBeco" ,
            "" + FindObjectOfType<StageController>().GetTimeLeft() , 0);

        GameSession gameSession = FindObjectOfType<GameSession>();
        // players and animatedInputs are filled together in the same branch, so index i in one
        // always matches index i in the other; the loops below rely on this.
        List<NormalPlayerController> players = new List<NormalPlayerController>(4);

        List<AnimateUserInput> animatedInputs = new List<AnimateUserInput>(4);

        CameraController camController = Camera.main.GetComponent<CameraController>();

        for(int i=0; i<4; i++) {
            var p = gameSession.GetPlayer(i);


            // Only slots that are in game and have a controller take part; every other slot is
            // left untouched for the whole event.
            if(p.SlotState == PlayerSlot.PlayableState.InGame && p.PlayerController != null) {
                players.Add(p.PlayerController);
                 p.PlayerController.LimitPlayerInScreenBounds(false);

                // Screen bounds were just turned off so players can stand here. For example, with
                // the camera at x 500 the slots go to (414,61), (436,36), (382,36) and (360,61).
                if(p.SlotIdx == 0) 
                    p.PlayerController.transform.position = new Vector3(camController.transform.position.x - 64 - 22, 61, 0);
                else if(p.SlotIdx == 1) 
                    p.PlayerController.transform.position = new Vector3(camController.transform.position.x - 64, 36, 0);
                else if(p.SlotIdx == 2)
                    p.PlayerController.transform.position = new Vector3(camController.transform.position.x - 64 - 54, 36, 0);
                else if(p.SlotIdx == 3)
                    p.PlayerController.transform.position = new Vector3(camController.transform.position.x - 64 - 22 - 54, 61, 0);
                
                // The wrapper takes over the slot's assigned input so the script can inject
                // presses; the original is fetched back through GetOriginalInput at the end.
                AnimateUserInput animInput = new AnimateUserInput(p.AssignedInput, this);
                p.PlayerController.input_playerInput.SetUserInput(animInput);
                
                p.PlayerController.GetPlayerInput().EnableOnlineInputs(false);
                p.PlayerController.SetInEvent(true);
                
                animatedInputs.Add(animInput);
            }

        }

        audioPlayer.ChangeBGM(parqueClip, 1f);

        // Waits an extra second while the level-up warning is showing, on top of the 1.5 seconds
        // below.
        if(levelUpWarn.gameObject.activeSelf == true) {
            yield return new WaitForSeconds(1f);
        }

        yield return new WaitForSeconds(1.5f);

        //fade out
        float fadeFactor = 0.5f;
        // Alpha falls by 0.5 per second, so a fully opaque fade takes about 2 seconds; the object
        // is hidden once alpha reaches 0 or less.
        while(fadeObj.color.a > 0)
        {
            fadeObj.color = new Color(1, 1, 1, fadeObj.color.a - fadeFactor * Time.deltaTime);
            yield return null;
        }

        fadeObj.gameObject.SetActive(false);

        for(int i=0; i<animatedInputs.Count; i++) {
            // The press stays held until a matching GenerateRelease below.
            animatedInputs[i].GeneratePress(PlayerInput.INPUT_TYPE.RIGHT);
        }

        float baseTargetPos = camController.transform.position.x + 110;
        // Targets are indexed by list position, not by SlotIdx. With the camera at x 500 when this
        // runs, the base is 610 and the targets are 664, 689, 635 and 610.
        float[] targetPos = new float[4] { 
            baseTargetPos + 54, 
            baseTargetPos + 54 + 25, 
            baseTargetPos + 25, 
            baseTargetPos
        };

        bool allPlaced = false;

        float timeOut = 7;

        // Each frame, a player still short of its target clears allPlaced and keeps RIGHT held
        // (continue skips its release). A player that has arrived gets a release every frame. The
        // loop ends when all have arrived or about 7 seconds have passed.
        while(allPlaced == false) {
            allPlaced = true;
            for(int i=0; i<players.Count; i++) {
                if(players[i] != null) {
                    if(players[i].transform.position.x < targetPos[i]) {
                        allPlaced = false;
                        continue;
                    }
                }

                if(players[i] != null) {
                    animatedInputs[i].GenerateRelease(PlayerInput.INPUT_TYPE.RIGHT);
                }

            }

            timeOut -= Time.deltaTime;

            if(timeOut <= 0) {
                break;
            }

            yield return null;
        }

        for(int i=0; i<animatedInputs.Count; i++) {
            // Releases everyone again, which also covers players still walking when the timeout
            // hit.
            animatedInputs[i].GenerateRelease(PlayerInput.INPUT_TYPE.RIGHT);
        }

        yield return new WaitForSeconds(.5f);
        
        for(int i=0; i<animatedInputs.Count; i++) {
            if(players[i] != null) {
                players[i].input_playerInput.SetUserInput(animatedInputs[i].GetOriginalInput(true));

                players[i].LimitPlayerInScreenBounds(true);
                players[i].SetInEvent(false);

                // Online inputs were disabled for every player at the start, but are turned back
                // on only for players whose GetPlayerIsOwner is false.
                if(!players[i].GetPlayerIsOwner()){
                    players[i].GetPlayerInput().EnableOnlineInputs(true);
                }
            }
        }

        // Clears the global input block flag once control is handed back.
        GUIState.IsAllInputBlocked = false;

        levelUpWarn.gameObject.SetActive(false);

        // This toggles the timer pause rather than setting it, so the outcome depends on the
        // timer's state when the event began.
        FindObjectOfType<StageController>().ToggleTimerPause();

    }

}
