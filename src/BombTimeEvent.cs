/*
 * Runs a countdown whose length depends on difficulty; when it reaches zero, it flashes the
 * screen, kills players, resets the boss, moves players to start points and shows a blank screen.
 * Run calls SetupTimer to pick the limit, swap the game timer for the bomb timer and pause the
 * stage timer, then enables counting. Update adds frame time only while the game is not paused and
 * no special is in action, and CheckTime starts TimeEnded when nothing remains. Start subscribes
 * to the GUI flash-finish event, which leads to a dialog two seconds later, and DialogFinished
 * restarts Run and the boss battle.
 */
using UnityEngine;
using System.Collections;

public class BombTimeEvent : MonoBehaviour
{
	[Header("Easy")]
	public int TimeLimitEasy = 0;
	
	[Header("Normal")]
	public int TimeLimitNormal = 0;
	
	[Header("Hard")]
	public int TimeLimitHard = 0;
	
	[Header("Elite")]
	public int TimeLimitElite = 0;
	
	[Space()]
	[Header("Configuracoes")]
	
	public StageController stageController;
	
	public EspirroController Boss;

	[Space()]
	public InGameGUI InGameGui;
	
	public float ExplosionDuration = 2;
	
	public GameObject BlankScreen;
	
	[Space()]
	public GameObject GameGuiTimer;
	
	public GameObject BombTimer;
	
	[Space()]
	public AC.Cutscene DialogEvent;
	
	[Space()]
	public PlayerControllerContainer[] Players;
	
	public Transform[] StarPositions;

	public Transform BossPosition;
	
	/// <summary>
	/// Seconds chosen by SetupTimer; keeps its previous value if the difficulty matches none of the
	/// four cases.
	/// </summary>
	private int _timeLimit = 0;
	
	private float _timePassed = 0;
	
	/// <summary>
	/// Update counts only while this is set; Run sets it, and TimeEnded and StopTimer clear it.
	/// </summary>
	bool timeRunning;
	
	int lastTime;
	
	protected bool _isPaused;
	
	/// <summary>
	/// Stores the pause state in _isPaused and returns it, so Update skips the frame.
	/// </summary>
	private bool CheckPause()
	{
		if (StageController.IsGamePaused || StageController.SpecialInAction)
        {
            _isPaused = true;
            return true;
        }
        else
        {
            _isPaused = false;
            return false;
        }
	}
	
	public IEnumerator Run() {
		SetupTimer();
		
		_timePassed = 0;
		
		// Counting is enabled only after this one-frame wait.
		yield return null;
		
		timeRunning = true;
	}
	
	IEnumerator TimeEnded() {
		// Cleared before anything else, so later frames cannot start TimeEnded again.
		timeRunning = false;
		
		PlayExplosionAnimation();
		
		LockPlayersInput(true);
		
		yield return new WaitForSeconds(ExplosionDuration);
		
		KillPlayers();
		
		ResetBoss();
		
		// Players are repositioned one frame after the kill and boss reset.
		yield return null;
		
		SetPlayersPositions();
		
		EnableBlank(true);
	}
	
	/// <summary>
	/// Runs when the GUI flash finishes, through the handler added in Start.
	/// </summary>
	void OnExplosionEnd() {
		LockPlayersInput(true);
		StartCoroutine(ShowDialog());
	}
	
	IEnumerator ShowDialog() {
		yield return new WaitForSeconds(2f);
		CallDialog();
	}
	
	void DialogFinished() {
		LockPlayersInput(false);
		
		StartCoroutine(Run());
		Boss.StartBattle();
	}
	
	void DebugTime() {
		// Keeps lastTime at the next whole second above the elapsed time; for example, 3.4 elapsed
		// gives 4.
		if (_timePassed > lastTime) {
			lastTime = (int) _timePassed + 1;
		}
	}
	
	public int GetRemainingTime() {
		// Truncates toward zero; for example, a limit of 90 with 12.7 passed returns 77.
		return (int) (_timeLimit - _timePassed);
	}
	
	public float GetTimePercentage()
	{
		// Works out to (passed - 1) / limit; for example, a limit of 100 with 51 passed gives 0.5.
		return ((_timePassed* -1) + 1) / _timeLimit * (-1);
	}
	
	void PlayExplosionAnimation() {
		InGameGui.MakeFlash();
	}
	
	void KillPlayers() {
		for (int i = 0; i < Players.Length; i++) {
			NormalPlayerController pc = Players[i].AquirePlayerController();
			
			// Only containers that can be acquired and are available have their player killed.
			if (Players[i].CanAquire && Players[i].IsAvailable) {
				pc.KillPlayer();
			}
		}
		
		LockPlayersInput(true);
	}
	
	void ResetBoss() {
		Boss.Reset();
	}
	
	void SetPlayersPositions() {
		// StarPositions index i is used for session player slot i; slots not in game, without a
		// controller or without a position are skipped.
		GameSession session = FindObjectOfType<GameSession>();
		
		for (int i = 0; i < StarPositions.Length; i++) {
			if (session.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame 
			&& session.GetPlayer(i).PlayerController != null && StarPositions[i] != null) {
				session.GetPlayer(i).PlayerController.transform.position = StarPositions[i].position;
				session.GetPlayer(i).PlayerController.ForceOrientation(true);
			}
		}
	}
	
	void EnableBlank(bool state) {
		BlankScreen.SetActive(state);
	}
	
	public void SetupTimer()
	{	
		stageController.ResetTime();
		
		EnableGameTimer(false);
		
		switch(GameState.currentDifficulty)
		{
			case GameState.Game_Difficulty.IZZY:
				_timeLimit = TimeLimitEasy;
				break;
			case GameState.Game_Difficulty.NORMAL:
				_timeLimit = TimeLimitNormal;
				break;			
			case GameState.Game_Difficulty.HARD:
				_timeLimit = TimeLimitHard;
				break;			
			case GameState.Game_Difficulty.ELITE:
				_timeLimit = TimeLimitElite;
				break;
		}
		
		// The stage timer stays paused while the bomb countdown runs; CheckTime repeats this every
		// counted frame.
		if (!stageController.isTimerPaused) {
			stageController.ToggleTimerPause(true);
		}
	}
	
	void EnableGameTimer(bool state) {
		// The game timer and the bomb timer are always set to opposite states.
		GameGuiTimer.SetActive(state);
		BombTimer.SetActive(!state);
	}
	
	void LockPlayersInput(bool state)
	{
		// Sets the global input block as well as each available player's own lock.
		GUIState.IsAllInputBlocked = state;
		for (int i = 0; i < Players.Length; i++) {
			NormalPlayerController pc = Players[i].AquirePlayerController();
			
			if (Players[i].CanAquire && Players[i].IsAvailable) {
				pc.GetPlayerInput().InputLocked(state);
			}
		}
		
	}
	
	void CheckTime()
	{
		if (!stageController.isTimerPaused) {
			stageController.ToggleTimerPause(true);
		}
		
		// Holds the remaining seconds; zero or less ends the countdown.
		float timePassed = _timeLimit - _timePassed;
		
		if (timePassed <= 0) {
			StartCoroutine(TimeEnded());
		} else {
			DebugTime();
		}
	}
	
	void CallDialog()
	{
		// No dialog is shown once the game is over.
		if(FindObjectOfType<InGameGUI>().IsGameOver)
		{
			return;
		}
	
		PlayerSlot player = FindObjectOfType<GameSession>().GetPlayer(0);

		DialogEvent.Interact();
	}
	
	void Start() {
		InGameGui.FLASH_FINISH += OnExplosionEnd;
	}
	
	/// <summary>
	/// Stops counting without clearing the elapsed time; Run resets it.
	/// </summary>
	public void StopTimer() {
		timeRunning = false;
	}
	
	void Update()
	{
		if (CheckPause())
			return;
		
		if (timeRunning) {
			_timePassed += Time.deltaTime;
			
			CheckTime();
		}
	}
}
