/*
 * Builds a pool of TigradaObject copies from one template over several frames, then fires bursts
 * when waves start. Each wave in Waves schedules two bursts, at 80% and 40% of its difficulty's
 * wave time. LastWaves schedules one final burst that leaves the objects where they exit. The
 * timers count real time with pauses and specials excluded, and each burst restarts every pooled
 * object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TigradasBurst : MonoBehaviour 
{
	public TigradaObject Tigrada;
	public Transform SpawnPoint;
	public int QntOnEvent = 4;
	public int MaxVertical = 2;

	public MovingObstacleWarning BlinkWarning;

	[Space]
	public Transform Root;
	
	[HideInInspector]
	public Transform Left;
	public Rect Size;
	
	List<TigradaObject> m_tigradas;

	public Wave[] Waves;

	public Wave LastWaves;

	System.Random m_random;
	private int m_tigradaFramesCount;

	void Start () 
	{
		Setup();
	}
	
	private void Setup()
	{
		Left = Camera.main.GetComponent<StageReferences>().anchor_lowerLeft.transform;


		for(int i = 0; i < Waves.Length; i++){
			Waves[i].WaveStarted += WaitForBurst;
		}
		LastWaves.WaveStarted += WaitForBurstEnd;
		
		m_random = new System.Random();
		GenerateTigradas();
	}

	private IEnumerator GenerateTigradasCoroutine()
	{
		m_tigradas = new List<TigradaObject>();
		
		m_tigradas.Add(Tigrada);
		
		Tigrada.transform.position = SpawnPoint.position;
		Tigrada.Left = Left;
		Tigrada.SetSize(Size);
		// The template keeps lane 0 and column 0, so it runs along the lowest lane from the spawn
		// x.
		Tigrada.SetLane(0);
		Tigrada.gameObject.SetActive(false);
		// Exclusive upper bound for the random start frame in StartRushCoroutine; the true
		// argument includes inactive children.
		m_tigradaFramesCount = Tigrada.GetComponentInChildren<tk2dSpriteAnimator>(true).DefaultClip.frames.Length;
		// With QntOnEvent 4 and MaxVertical 2 there are 2 columns. Column 0 gets 2 rows at lanes
		// 0.5 and 1, and column 1 gets 4 rows at 0.25, 0.5, 0.75 and 1, so six copies join the
		// template.
		for (int j = 0; j < QntOnEvent/MaxVertical; j++)
		{

			for (int i = 0; i < MaxVertical + (j % 3) * 2; i++) 
			{
			
				TigradaObject tigre = Instantiate(Tigrada) as TigradaObject;
				tigre.transform.position = SpawnPoint.position;
				tigre.transform.parent = Root;
				tigre.Left = Left;
				tigre.SetSize(Size);
				tigre.SetLane(((float)(i+1)/(MaxVertical + (j % 3) * 2)));
				tigre.SetColumn((j + (i) % 6) / (float)(QntOnEvent/ MaxVertical));
				tigre.gameObject.SetActive(false);
				m_tigradas.Add(tigre);
			
			}
			if (j % 2 == 0)
			{
				yield return null;
			}
		}
		
		BlinkWarning.Initialize(Vector3.right, new Transform[]{Tigrada.transform});
    }

	private void GenerateTigradas()
	{
		StartCoroutine(GenerateTigradasCoroutine());
	}
	
	private void WaitForBurst (Wave obj)
	{
		// With f_waveTime 30 the bursts come after 24 and 12 seconds; difficulties not listed
		// schedule nothing, while WaitForBurstEnd falls back to one second.
		float div = 0.8f;
		switch(GameState.currentDifficulty)
		{
		case GameState.Game_Difficulty.IZZY: 
			StartCoroutine(InvokeBurstAfterSeconds(obj.waveConfig_easy.f_waveTime * div, false));
			StartCoroutine(InvokeBurstAfterSeconds(obj.waveConfig_easy.f_waveTime/2 * div, false));
			break;	
			
		case GameState.Game_Difficulty.NORMAL:
			StartCoroutine(InvokeBurstAfterSeconds(obj.waveConfig_normal.f_waveTime * div, false));
			StartCoroutine(InvokeBurstAfterSeconds(obj.waveConfig_normal.f_waveTime/2* div, false));
			break;
		
		case GameState.Game_Difficulty.HARD:
			StartCoroutine(InvokeBurstAfterSeconds(obj.waveConfig_hard.f_waveTime* div, false));
			StartCoroutine(InvokeBurstAfterSeconds(obj.waveConfig_hard.f_waveTime/2* div, false));
			break;
		
		case GameState.Game_Difficulty.ELITE:
			StartCoroutine(InvokeBurstAfterSeconds(obj.waveConfig_elite.f_waveTime* div, false));
			StartCoroutine(InvokeBurstAfterSeconds(obj.waveConfig_elite.f_waveTime/2* div, false));
			break;
		}
	}
	
	private void WaitForBurstEnd (Wave obj)
	{
		Debug.Log ("Ending");
		float div = 0.8f;
		switch(GameState.currentDifficulty)
		{
		case GameState.Game_Difficulty.IZZY: 
			StartCoroutine(InvokeBurstAfterSeconds(obj.waveConfig_easy.f_waveTime * div, true));
			break;	
			
		case GameState.Game_Difficulty.NORMAL:
			StartCoroutine(InvokeBurstAfterSeconds(obj.waveConfig_normal.f_waveTime* div, true));
			break;
		
		case GameState.Game_Difficulty.HARD:
			StartCoroutine(InvokeBurstAfterSeconds(obj.waveConfig_hard.f_waveTime* div, true));
			break;
		
		case GameState.Game_Difficulty.ELITE:
			StartCoroutine(InvokeBurstAfterSeconds(obj.waveConfig_elite.f_waveTime* div, true));
			break;
		default:
			StartCoroutine(InvokeBurstAfterSeconds(1, true));
			break;
		}
	}
	
	private IEnumerator InvokeBurstAfterSeconds(float p_seconds, bool p_isEnd = false)
	{
		float time = 0;
		float lastRealtime = Time.realtimeSinceStartup;
		while (time < p_seconds)
		{
			// lastRealtime is resampled after any pause, so only the frame after it is counted;
			// Time.timeScale does not affect this timer.
			while (StageController.IsGamePaused || StageController.SpecialInAction)
			{
				yield return null;
			}
			lastRealtime = Time.realtimeSinceStartup;
			yield return null;
			
			time += Time.realtimeSinceStartup-lastRealtime;
		}
		
		if (!p_isEnd)
		{
			TriggerBurst();
		}
		else
		{
			TriggerBurstEnd();
		}
	}

	public void TriggerBurst()
	{
		StartCoroutine(StartRushCoroutine(false));
	}

	private IEnumerator StartRushCoroutine(bool p_ended = false)
	{
		for (int i = 0; i < m_tigradas.Count; i++)
		{
			// hasEnded is set before StartRush so the off-screen handling matches the burst type;
			// yielding after indices 0, 3, 6 and so on spreads the starts over frames.
			m_tigradas[i].hasEnded = p_ended;
			m_tigradas[i].StartRush(SpawnPoint.transform.position.x, m_random.Next(0, m_tigradaFramesCount));
			if (i % 3 == 0)
			{
				yield return null;
			}
		}
	}
	
	private void Interact ()
	{
		TriggerBurst();
	}
	
	private void TriggerBurst (Wave wave)
	{
		TriggerBurst();
	}
	
	private void TriggerBurstEnd()
	{
		StartCoroutine(StartRushCoroutine(true));
	}
	private void TriggerBurstEnd (Wave obj)
	{
		TriggerBurstEnd();
	}
}
