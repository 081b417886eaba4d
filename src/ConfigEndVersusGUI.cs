using System.Collections;
using UnityEngine;

/// <summary>
/// Configura o resultado do fim do versus, habilitando o elemento do canvas.
/// </summary>
public class ConfigEndVersusGUI : MonoBehaviour
{
    public GameObject drawElement;
    public GameObject winsElement;
    public GameObject[] pElement;

	/// <summary>
	/// Shows either the draw panel or the win panel with the winner's marker. The achievement goes
	/// to the winner's input.
	/// </summary>
	IEnumerator Run () 
    {
        PlayerSlot winner = FindWinner();

        if (winner == null)
        {
            winsElement.SetActive(false);
            drawElement.SetActive(true);
        }
        else
        {
            winsElement.SetActive(true);
            drawElement.SetActive(false);
            for (int i = 0; i < pElement.Length; i++)
            {
                // The index i of pElement is matched against SlotIdx, so the array must be in slot
                // order.
                pElement[i].SetActive(winner.SlotIdx == i);
            }

            PlatformEnvironment.UnlockAchievement(GameAchievement.WonVSMatch, winner.AssignedInput);
        }


        yield break;
	}

    /// <summary>
    /// Realiza o calculo para achar o vencedor do versus, baseado no HP restante
    /// </summary>
    /// <returns>Retorna o vencedor, ou null em caso de empate.</returns>
    PlayerSlot FindWinner()
    {
        GameVersusSession gameSession = FindObjectOfType<GameVersusSession>();

        PlayerSlot winner = null;

        bool isTie = false;

        for (int i = 0; i < 4; i++)
        {
            PlayerSlot playerSlot = gameSession.GetPlayer(i);

            if (playerSlot.SlotState != PlayerSlot.PlayableState.InGame)
                continue;

            if (winner == null)
            {
                winner = playerSlot;
            }
            else
            {
                // The highest remaining life wins. A tie is cleared only when a later player beats
                // the current leader, so a tie for the top at the end gives null, which means a
                // draw. A tie for a lower place does not count, because it never matches the
                // leader.
                if (winner.PlayerController.CurrentLife < playerSlot.PlayerController.CurrentLife)
                {
                    winner = playerSlot;
                    isTie = false;
                }
                else if(winner.PlayerController.CurrentLife == playerSlot.PlayerController.CurrentLife)
                {
                    isTie = true;
                }
            }
        }

        return isTie ? null : winner;
    }
}
