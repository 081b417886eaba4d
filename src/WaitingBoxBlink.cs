/*
 * Adds one dot to the label about every half second of real time, clears it after three dots, and
 * pauses while the game is paused or a special is in action.
 */
using UnityEngine;

public class WaitingBoxBlink : MonoBehaviour
{
    public tk2dTextMesh waitingDotsLbl;
    private float blinkTime;

    private void Update()
    {
        if (StageController.IsGamePaused || StageController.SpecialInAction)
            return;

        if (Time.timeSinceLevelLoad >= blinkTime)
        {
            // timeSinceLevelLoad is scaled, so scaling the interval by timeScale keeps the real
            // spacing near 0.5 seconds. At timeScale 2 it waits one second of level time.
            blinkTime = Time.timeSinceLevelLoad + (0.5f * Time.timeScale);            
            if (waitingDotsLbl.text.Length >= 3) 
                waitingDotsLbl.text = string.Empty;
            else
                waitingDotsLbl.text += ".";
            waitingDotsLbl.Commit();
        }
    }
}
