/*
 * When UnlockFirstAchievement runs, waits two seconds, finds the GameSession and unlocks the First
 * achievement for the input of each of the four slots that is in game; without a session nothing
 * happens.
 */
using UnityEngine;
using System.Collections;

public class FirstAchievement : MonoBehaviour
{
    void UnlockFirstAchievement()
    {
        StartCoroutine(RunUnlock());
    }

    IEnumerator RunUnlock()
    {
        yield return new WaitForSeconds(2.0f);

        GameSession gameSession = FindObjectOfType<GameSession>();
        if (gameSession != null)
        {
            for (int i = 0; i < 4; i += 1)
            {
                if (gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
                {
                    PlatformEnvironment.UnlockAchievement(GameAchievement.First, gameSession.GetPlayer(i).AssignedInput);
                }
            }
        }
    }
}
