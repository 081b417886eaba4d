/*
 * Runs a scripted wave in which enemies spawned at SpawnPosition walk to EnemiesEndPosition under
 * synthetic input. InstantiateEnemies must run before Run, which reads the Enemies array it
 * creates. Run starts the wave, bounds and unlocks the players, re-enables GUI input and the
 * timer, and moves each spawned enemy. When WaveEnded clears _isOnWave, Run lifts the bounds,
 * locks player input again, blocks GUI input and pauses the timer.
 */
using UnityEngine;
using System.Collections;

public class WaveTrainEvent : MonoBehaviour 
{
	public Wave Wave;
	[Header("Players")]
	public PlayerControllerContainer[] Players = new PlayerControllerContainer[4];

	private StageController stageController;

	[Header("Enemies")]
	private NormalPlayerController[] Enemies;
	
	[Header("Easy")]
	public PlayableCharacter[] list_enemies_easy;
	
	[Header("Normal")]
	public PlayableCharacter[] list_enemies_normal;
	
	[Header("Hard")]
	public PlayableCharacter[] list_enemies_hard;
	
	[Header("Elite")]
	public PlayableCharacter[] list_enemies_elite;
	
	[Space]
	public Transform[] SpawnPosition;
	public Transform[] EnemiesEndPosition;

	[SerializeField] private float m_allowedOffset = 10;

	private bool _isOnWave;
	private GameSession gameSession;

	private void Awake()
	{
	}

	/// <summary>
	/// Swaps the character's input for an AnimateUserInput built on the original, then presses
	/// toward the target each frame until within m_allowedOffset, or stops after more than a second
	/// without movement. Afterwards it releases every direction and restores the original input,
	/// one frame apart, and then limits the character to the gameplay lane.
	/// </summary>
	IEnumerator MoveCharacter(NormalPlayerController m_character, Transform m_targetPos, bool m_ignoreY)
	{
		if(m_character == null)
		{
			yield break;
		}

		NormalPlayerController playerController = m_character;
		UserInput originalInput = playerController.GetPlayerInput().GetCurrentUserInput();
		AnimateUserInput animInput = new AnimateUserInput(originalInput, m_character);
		playerController.input_playerInput.SetUserInput(animInput);
		Transform curPos = playerController.transform;
		playerController.input_playerInput.InputLocked(false);

		Vector3 targetPos = m_targetPos.position;
		// With m_ignoreY only x is steered; the target keeps the character's starting y.
		if(m_ignoreY)
		{
			targetPos.y = curPos.position.y;
		}

		Vector3 startPos = curPos.position;
		Vector3 lastPos = startPos;
		float timeOut = 0;
		// Compared squared to skip a square root; with an offset of 10 the walk stops within 10
		// units, and each axis has a dead zone of 5 units on either side of the target.
		float allowedOffsetSquared = m_allowedOffset*m_allowedOffset;
		float halfOffset = m_allowedOffset/2;

		while(((targetPos - curPos.position).sqrMagnitude) > allowedOffsetSquared)
		{
			if (((targetPos - curPos.position).sqrMagnitude) < allowedOffsetSquared && timeOut>0)
			{
				break;
			}

			// timeOut grows only while the position is unchanged since the last frame, so a
			// blocked character aborts at the check below.
			if (curPos.position-lastPos == Vector3.zero)
			{
				timeOut += Time.deltaTime;
			}
			else
			{
				lastPos = curPos.position;
				timeOut = 0;
			}

			if(curPos.position.x < targetPos.x-halfOffset)
			{
				animInput.GeneratePress(PlayerInput.INPUT_TYPE.RIGHT);
				animInput.GenerateRelease(PlayerInput.INPUT_TYPE.LEFT);
			}
			else if(curPos.position.x > targetPos.x + halfOffset)
			{
				animInput.GeneratePress(PlayerInput.INPUT_TYPE.LEFT);
				animInput.GenerateRelease(PlayerInput.INPUT_TYPE.RIGHT);
			}
			else
			{
				animInput.GenerateRelease(PlayerInput.INPUT_TYPE.RIGHT);
				animInput.GenerateRelease(PlayerInput.INPUT_TYPE.LEFT);
			}
			
			if(!m_ignoreY)
			{
				if(curPos.position.y > targetPos.y + halfOffset)
				{
					animInput.GeneratePress(PlayerInput.INPUT_TYPE.DOWN);
					animInput.GenerateRelease(PlayerInput.INPUT_TYPE.UP);
				}
				else if(curPos.position.y < targetPos.y - halfOffset)
				{
					animInput.GeneratePress(PlayerInput.INPUT_TYPE.UP);
					animInput.GenerateRelease(PlayerInput.INPUT_TYPE.DOWN);
				}
				else
				{
					animInput.GenerateRelease(PlayerInput.INPUT_TYPE.UP);
					animInput.GenerateRelease(PlayerInput.INPUT_TYPE.DOWN);
				}
			}
			if (timeOut>1)
			{
				Debug.Log ("ActionMoveCharacter for "+playerController.name+" aborted due to timeout!");
				break;
			}
			
			yield return null;
		}
		yield return null;

		animInput.GenerateRelease(PlayerInput.INPUT_TYPE.UP);
		animInput.GenerateRelease(PlayerInput.INPUT_TYPE.DOWN);
		animInput.GenerateRelease(PlayerInput.INPUT_TYPE.LEFT);
		animInput.GenerateRelease(PlayerInput.INPUT_TYPE.RIGHT);
		yield return null;

		playerController.GetPlayerInput().SetUserInput(originalInput);
		yield return null;

		playerController.LimitPlayerInGamePlayLane(true);
		playerController.input_playerInput.InputLocked(false);
	}

	public void InstantiateEnemies()
	{
		stageController = Wave.stageController_stageController;
		// Entries stay null until the spawn callback fills them, and Run skips null entries.
		Enemies = new NormalPlayerController[EnemiesEndPosition.Length];
		for(int n = 0; n < EnemiesEndPosition.Length; n++){
			// Copied so each callback captures its own index rather than the shared loop variable.
			int i = n;
			
			// Easy is the default, so IZZY and any difficulty not listed below use
			// list_enemies_easy.
			PlayableCharacter _playableCharacter = list_enemies_easy[i];
			switch(GameState.currentDifficulty)
			{
			case GameState.Game_Difficulty.NORMAL:
				_playableCharacter = list_enemies_normal[i];
				break;	
			case GameState.Game_Difficulty.HARD:
				_playableCharacter = list_enemies_hard[i];
				break;
			case GameState.Game_Difficulty.ELITE:
				_playableCharacter = list_enemies_elite[i];
				break;
			}
			
			
			PlayableCharacter enemy = _playableCharacter;
			stageController.InstantiateEnemy(enemy, SpawnPosition[i].position, (enemyCreated) =>
			                                   {
				if(enemyCreated != null)
				{
					Enemies[i] = enemyCreated.gameObject.GetComponent<NormalPlayerController>();
					// Lane limits are lifted while the enemy stands at its spawn point;
					// MoveCharacter restores them at the end of the walk.
					Enemies [i].LimitPlayerInGamePlayLane (false);
					Enemies [i].GetPlayerInput ().InputLocked (true);
					enemyCreated.transform.parent = SpawnPosition[i];
					enemyCreated.transform.localPosition = Vector3.zero;
					// Locks again at the end of the frame, so the lock holds even if input was
					// unlocked later in that frame.
					StartCoroutine (LockEnemyInput (Enemies [i]));
					Debug.Log ("[WaveTrainEvent] Enemy Instantiated");
				}
            });
		}
	}

	IEnumerator LockEnemyInput(NormalPlayerController p_enemyController)
	{
		yield return new WaitForEndOfFrame ();
		p_enemyController.GetPlayerInput ().InputLocked (true);
	}

	private IEnumerator Run()
	{
		Debug.Log ("[WaveTrainEvent] Starting Event");
		gameSession = FindObjectOfType<GameSession>();
		stageController = Wave.stageController_stageController;
		yield return null;
		Wave.WaveEnded += WaveEnded;
		Wave.StartWave ();
		_isOnWave = true;

		// Fixed four session slots, separate from the Players array.
		for (int i = 0; i < 4; i++) 
		{
			if(gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame && gameSession.GetPlayer(i).PlayerController != null)
			{
				gameSession.GetPlayer(i).PlayerController.LimitPlayerInScreenBounds(true);
				gameSession.GetPlayer(i).PlayerController.LimitPlayerInGamePlayLane(true);
			}
		}

		for (int i = 0; i < Players.Length; i++) 
		{
			// Every container's controller is acquired, but it is only unlocked when CanAquire and
			// IsAvailable are both true.
			NormalPlayerController playerController = Players[i].AquirePlayerController();
			if(Players[i].CanAquire && Players[i].IsAvailable)
			{	
				playerController.GetPlayerInput().InputLocked(false);
			}
		}

		GUIState.IsAllInputBlocked = false;
		stageController.ToggleTimerPause(false);

		for (int i = 0; i < Enemies.Length; i++) 
		{
			NormalPlayerController playerController = Enemies[i];
			if(playerController != null)
			{
				playerController.GetPlayerInput().InputLocked(true);
				StartCoroutine(MoveCharacter(Enemies[i], EnemiesEndPosition[i], false));
			}
		}

		// Polls once per frame until WaveEnded, subscribed above before StartWave, clears the
		// flag.
		while(_isOnWave)
		{
			yield return null;
		}

		for (int i = 0; i < 4; i++) 
		{
			if(gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame && gameSession.GetPlayer(i).PlayerController != null)
			{
				gameSession.GetPlayer(i).PlayerController.LimitPlayerInScreenBounds(false);
				gameSession.GetPlayer(i).PlayerController.LimitPlayerInGamePlayLane(false);
			}
		}
		
		for (int i = 0; i < Players.Length; i++) 
		{
			NormalPlayerController playerController = Players[i].AquirePlayerController();
			if(Players[i].CanAquire && Players[i].IsAvailable)
			{	
				playerController.GetPlayerInput().InputLocked(true);
			}
		}
		
		GUIState.IsAllInputBlocked = true;
		stageController.ToggleTimerPause(true);
	}

	private void WaveEnded (Wave obj)
	{
		_isOnWave = false;
	}
}
