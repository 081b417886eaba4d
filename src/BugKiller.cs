using UnityEngine;

/// <summary>
/// Watches the stage boss and, when its death starts, makes every normal player invincible so
/// nothing can hurt them during the ending.
/// </summary>
public class BugKiller : MonoBehaviour
{
    public StageController stageCont_stageController; // Referencia do stageController
	public PlayerController playerCont_stageBoss; // referencia do boss

	// Use this for initialization
	void Start ()
	{
        // Seta variaveis, caso nao esteja setada
		StageController.IsGamePaused = false; // Necessário pra burlar outros sistemas  e fazer as animacoes rodarem
        StageController.SpecialInAction = false;

        // Tenta achar o componente StageController
		if(stageCont_stageController == null)
		{
            stageCont_stageController = Object.FindObjectOfType<StageController>();
		}

        // Registra a morte do chefe
		if(playerCont_stageBoss != null)
		{
            // Subscribed only when a boss is assigned; without one BossDead is never called from
            // here.
            playerCont_stageBoss.DEAD_START += BossDead;
		}
	}

    /// <summary>
    /// The controller is searched again because Start may have run before a StageController existed
    /// in the scene.
    /// </summary>
    public void BossDead(PlayerController boss, Vector2 posi)
    {
        // tenta achar referencia
        if (this.stageCont_stageController == null)
            this.stageCont_stageController = Object.FindObjectOfType<StageController>();

        // confere referencia do controller
        if (stageCont_stageController == null)
            return;

        // Confere se existem os jogadores
        if (stageCont_stageController.GetPlayers() == null)
            return;

        // Deixa os jogadores invenciveis
        foreach(PlayerController player in stageCont_stageController.GetPlayers())
        {
            // Confere referencia
            if (player == null)
                continue;

            // Only NormalPlayerController offers MakeInvincible; other player kinds are left as
            // they are.
            if (player is NormalPlayerController)
            {
                NormalPlayerController normalPlayer = (NormalPlayerController)player;

                if (normalPlayer != null)
                {
                    normalPlayer.MakeInvincible(true);
                }
            }
        }
    }

}
