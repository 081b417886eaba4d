/*
 * Start subscribes OnDead to Boss.DEAD, and subscribes OnDeadStart to DEAD_START only when
 * StartDeadEventReceiver is set. Boss must therefore be assigned before Start runs. Each handler
 * unsubscribes itself, so each fires at most once. OnDeadStart sends "Interact" to
 * StartDeadEventReceiver. OnDead sends "Interact" to eventReceiver, finishes the current wave and
 * kills every enemy the stage controller lists. It then unlocks a boss-specific achievement for
 * each in-game slot's assigned input. The type checks run in order and only the first match
 * counts, so a type that derives from a later-tested type has to appear before it.
 */
using UnityEngine;

public class OnBossDeadEvent : MonoBehaviour
{
	public PlayerController Boss;

	public GameObject eventReceiver;

	public GameObject StartDeadEventReceiver;

	private void Start()
	{
		Boss.DEAD += OnDead;
		if (StartDeadEventReceiver != null)
		{
			Boss.DEAD_START += OnDeadStart;
		}
	}

	private void OnDeadStart(PlayerController arg1, Vector2 arg2)
	{
		if (StartDeadEventReceiver != null)
		{
			StartDeadEventReceiver.SendMessage("Interact");
		}
		Boss.DEAD_START -= OnDeadStart;
	}

	private void OnDead(PlayerController arg1, Vector2 arg2)
	{
		// Unsubscribing first means a second DEAD raise on the same boss can't repeat the receiver
		// message, the kills or the unlocks.
		Boss.DEAD -= OnDead;
		eventReceiver.SendMessage("Interact");
		StageController stageController = Object.FindObjectOfType<StageController>();
		if (stageController != null)
		{
			// FinishWave is called only when there is a current wave.
			if ((bool)stageController.GetCurrentWave())
			{
				stageController.GetCurrentWave().FinishWave();
			}
			foreach (PlayerController item in stageController.GetEnemyList())
			{
				item.KillPlayer();
			}
		}
		GameSession session = Object.FindObjectOfType<GameSession>();
		if (arg1 is SrRobertoController)
		{
			for (int k = 0; k < 4; k++)
			{
				if (session.GetPlayer(k).SlotState == PlayerSlot.PlayableState.InGame)
				{
					PlatformEnvironment.UnlockAchievement(GameAchievement.BeatSrRoberto, session.GetPlayer(k).AssignedInput);
				}
			}
		}
		else if (arg1 is HardIzzyController)
		{
			for (int l = 0; l < 4; l++)
			{
				if (session.GetPlayer(l).SlotState == PlayerSlot.PlayableState.InGame)
				{
					PlatformEnvironment.UnlockAchievement(GameAchievement.BeatHarddy, session.GetPlayer(l).AssignedInput);
				}
			}
			// When HardIzzy dies at y 15 or lower, its sprite and shadow renderers move to the
			// "Cenario_Foreground" sorting layer.
			if (arg1.transform.position.y <= 15f)
			{
				arg1.animation_playerAnimation.spr_base.GetComponent<Renderer>().sortingLayerName = "Cenario_Foreground";
				arg1.gameObject.GetComponentInChildren<Shadow>().spr_shadow.GetComponent<Renderer>().sortingLayerName = "Cenario_Foreground";
			}
		}
		else if (arg1 is EspirroController)
		{
			for (int j = 0; j < 4; j++)
			{
				if (session.GetPlayer(j).SlotState == PlayerSlot.PlayableState.InGame)
				{
					PlatformEnvironment.UnlockAchievement(GameAchievement.BeatEspirro, session.GetPlayer(j).AssignedInput);
				}
			}
		}
		else if (arg1 is JujurandirController)
		{
			for (int i = 0; i < 4; i++)
			{
				if (session.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame)
				{
					PlatformEnvironment.UnlockAchievement(GameAchievement.BeatJujurandir, session.GetPlayer(i).AssignedInput);
				}
			}
		}
		else if (arg1 is CyberBrunoController)
		{
			for (int m = 0; m < 4; m++)
			{
				if (session.GetPlayer(m).SlotState == PlayerSlot.PlayableState.InGame)
				{
					PlatformEnvironment.UnlockAchievement(GameAchievement.BeatCyberBruno, session.GetPlayer(m).AssignedInput);
				}
			}
		}
		else if (arg1 is BossController)
		{
			for (int n = 0; n < 4; n++)
			{
				if (session.GetPlayer(n).SlotState == PlayerSlot.PlayableState.InGame)
				{
					PlatformEnvironment.UnlockAchievement(GameAchievement.BeatFinalBoss, session.GetPlayer(n).AssignedInput);
				}
			}
		}
		else if (arg1 is BigBossController)
		{
			for (int num = 0; num < 4; num++)
			{
				if (session.GetPlayer(num).SlotState == PlayerSlot.PlayableState.InGame)
				{
					PlatformEnvironment.UnlockAchievement(GameAchievement.BeatBigFinalBoss, session.GetPlayer(num).AssignedInput);
				}
			}
		}
	}
}
