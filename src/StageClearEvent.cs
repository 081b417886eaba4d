/*
 * Shows the stage-clear text, fades a sprite out, waits for the current music to stop, plays the
 * stage-clear tune, fades back in, then saves progress and loads the next scene. Awake hides the
 * text so it appears only once Run starts. The scene depends on the continue data's current stage
 * and on GameState.EnteredBonusStage: stages with an int value below 5 advance and go to the shop
 * or into a bonus level, bonus stages go back to the shop with a restored stage, and anything else
 * goes to Splashes.
 */
using UnityEngine;
using System.Collections;

public class StageClearEvent : MonoBehaviour
{
    public GameObject StageClearText;
    //Game Object Variables
   

    public string NextLevel;

    [Space()]
    public AudioPlayer audioPlayer;

    public AudioClip stageClearBGM;

    [Header("Fade")]
    public tk2dSprite FadeObj;

    public float DelayTime = 3;
    public float Duration = 0.8f;

    void Awake()
    {
        StageClearText.SetActive(false);

        
    }

    IEnumerator Run()
    {
        StageClearText.SetActive(true);

        // The music is paused with a 1 second argument; Run later polls IsPlayingBGM until it
        // reports false.
        audioPlayer.PauseBGM(true, 1f);

        // Alpha falls by 1 / Duration per scaled second; with Duration 0.8 the fade takes 0.8 s,
        // about 48 frames at 60 fps.
        float fadeFactor = 1 / Duration;
        float alpha = 1.0f;

        FadeObj.color = new Color(FadeObj.color.r, FadeObj.color.g, FadeObj.color.b, alpha);

        while (alpha > 0.0f)
        {
            FadeObj.color = new Color(FadeObj.color.r, FadeObj.color.g, FadeObj.color.b, alpha);
            alpha -= fadeFactor * Time.deltaTime;
            yield return null;
        }

        // Snapped to exactly 0 because the loop can stop with alpha below zero.
        FadeObj.color = new Color(FadeObj.color.r, FadeObj.color.g, FadeObj.color.b, 0f);

        FadeObj.gameObject.SetActive(false);

        while (audioPlayer.IsPlayingBGM)
        {
            yield return null;
        }

        //Wait until the end of the song effect stop playing sound.
        yield return new WaitForSeconds(0.2f);

        

        audioPlayer.StopBGM(0.0f);


        audioPlayer.Loop = false;
        audioPlayer.PlayBGM(stageClearBGM);

      
        // DelayTime counts from the start of the stage-clear tune, not from its end.
        yield return new WaitForSeconds(DelayTime);

        FadeObj.gameObject.SetActive(true);

         fadeFactor = 1 / Duration;
         alpha = 0.0f;

        FadeObj.color = new Color(FadeObj.color.r, FadeObj.color.g, FadeObj.color.b, alpha);

        while (alpha < 1.0f)
        {
            FadeObj.color = new Color(FadeObj.color.r, FadeObj.color.g, FadeObj.color.b, alpha);
            alpha += fadeFactor * Time.deltaTime;
            yield return null;
        }

        FadeObj.color = new Color(FadeObj.color.r, FadeObj.color.g, FadeObj.color.b, 1.0f);

        // Removes each in-game player's OnPlayerDead handler from its DEAD event, so deaths after
        // this point no longer reach the session.
        GameSession session = FindObjectOfType<GameSession>();

        if (session != null)
        {
            for (int i = 0; i < 4; i++)
            {
                if (session.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
                {
                    session.GetPlayer(i).PlayerController.DEAD -= session.GetPlayer(i).OnPlayerDead;
                }
            }
        }

        // Example: for a stage with int value 2, progress and the current stage become 3, then the
        // shop loads, unless a bonus stage was entered, in which case the current stage becomes
        // that bonus level and the async loader is pointed at its scene.
        if ((int)PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage < 5)
        {
            PlatformEnvironment.GetAppOwnerSaveData().SetStageProgressForDifficulty(GameState.currentDifficulty, PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage + 1);
            PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().SetCurStage(PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage + 1);

            if (GameState.EnteredBonusStage == GameState.Level.LevelEX1)
            {
                PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().SetCurStage(GameState.Level.LevelEX1);
                TempLoadAsync.LevelName = "Level07";
                PhotonNetwork.LoadLevel("LoadingAsync");
            }
            else if (GameState.EnteredBonusStage == GameState.Level.LevelEX2)
            {
                PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().SetCurStage(GameState.Level.LevelEX2);
                TempLoadAsync.LevelName = "Level08";
                PhotonNetwork.LoadLevel("LoadingAsync");
            }
            else
            {
                PhotonNetwork.LoadLevel("ComboShopScene");
            }
        }
        else if (PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage == GameState.Level.LevelEX1 ||
            PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().InStage == GameState.Level.LevelEX2)
        {
            // After a bonus stage, the current stage is set according to which bonus was entered,
            // EnteredBonusStage is cleared and the shop loads; with no bonus entry recorded, the
            // level select screen loads.
            if (GameState.EnteredBonusStage != GameState.Level.None)
            {
                if (GameState.EnteredBonusStage == GameState.Level.LevelEX2)
                {
                    PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().SetCurStage(GameState.Level.Level3);
                }
                else if (GameState.EnteredBonusStage == GameState.Level.LevelEX1)
                {
                    PlatformEnvironment.GetAppOwnerSaveData().GetContinueData().SetCurStage(GameState.Level.Level5);
                }

                GameState.EnteredBonusStage = GameState.Level.None;
                PhotonNetwork.LoadLevel("ComboShopScene");
            }
            else
            {
                PhotonNetwork.LoadLevel("LevelSelectScreen");
            }
        }
        else
        {
            // Any other stage, one with an int value of 5 or more that is not a bonus level, ends
            // at Splashes.
            PhotonNetwork.LoadLevel("Splashes");
        }
    }
}
