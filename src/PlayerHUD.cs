/*
 * Shows one player's HUD: name, face portrait, health bar, a two-level special bar and, outside
 * versus mode, lives and score. SetTarget binds the HUD to a PlayerSlot and its controller, picks
 * the face sprite folder from the character ID, and hooks AddScore to the controller's POINTS so
 * earned points go to the slot's total. Update then redraws the bars by clipping sprite widths
 * each frame. It also swaps the face by life level, except for 0.2 seconds after OnPlayerHit, when
 * ShowHit holds the hit face.
 */
using System.Collections;
using UnityEngine;

public class PlayerHUD : MonoBehaviour
{
	public NormalPlayerController playerController;

	[Header("Labels")]
	public tk2dTextMesh characterName;
	public tk2dTextMesh playerScore;
	public tk2dTextMesh lifeCount;

	[Header("Bars")]
	public tk2dClippedSprite  hpBar;
	public tk2dClippedSprite[] specialBar;

	[Header("Super Levels")]
	public float[] minValue;
	public float[] maxValue;

	[Header("Player Marker")]
	public tk2dSprite playerMarker;
	public tk2dSprite playerFace;
	/// <summary>
	/// Marker sprite IDs indexed by PlayerSlot.SlotIdx.
	/// </summary>
	public int[] playerMarkerSpriteID;

	private float m_maxLife;
	private float m_maxSpecial;
	/// <summary>
	/// Set while ShowHit runs, so Update leaves the hit face in place.
	/// </summary>
	private bool m_inAnimHit = false;
	private string faceBaseName;

	private PlayerSlot m_playerSlot;

	// Use this for initialization
	void Start ()
	{
		if(playerController == null)
			return;

		m_maxLife = playerController.GetMaxLife ();
		m_maxSpecial = playerController.GetMaxSpecial ();
	}

	public void SetTarget(PlayerSlot aPlayerSlot)
	{
		// Unhooks AddScore from any earlier controller, so its points stop being added once the
		// HUD follows a new slot.
		if(playerController != null)
			playerController.POINTS -= AddScore;
		
		playerController = aPlayerSlot.PlayerController;
		m_maxLife = playerController.GetMaxLife ();
		m_maxSpecial = playerController.GetMaxSpecial ();
		characterName.text = aPlayerSlot.ChosenCharacter.characterName;
		characterName.Commit();
		m_playerSlot = aPlayerSlot;

		playerMarker.spriteId = playerMarkerSpriteID [m_playerSlot.SlotIdx];

		faceBaseName = string.Empty;
		// Face sprites are named by folder plus a suffix: 0 normal, 1 hit, 2 low life, 3 no life.
		// IDs outside 1 to 11 use the first folder.
		switch (m_playerSlot.ChosenCharacter.characterID)
		{
		case 1:
			faceBaseName = "Hud_Jurandir/";
			break;
		case 2:
			faceBaseName = "Hud_Izzy/";
			break;
		case 3:
			faceBaseName = "Hud_Bruno/";
			break;
		case 4:
			faceBaseName = "Hud_Evandro/";
			break;
		case 5:
			faceBaseName = "Hud_Sadiv66/";
			break;
		case 6:
			faceBaseName = "Hud_Jurandira/";
			break;
		case 7:
			faceBaseName = "Hud_Bebba/";
			break;
		case 8:
			faceBaseName = "Hud_Bruna/";
			break;
		case 9:
			faceBaseName = "Hud_Evandra/";
			break;
		case 10:
			faceBaseName = "Hud_Daniel/";
			break;
		case 11:
			faceBaseName = "Hud_Miguel/";
			break;
		default:
			faceBaseName = "Hud_Jurandir/";
			break;
		}

		playerFace.SetSprite (faceBaseName + "0");

		// Bars start full; Update clips them to the real values on the next frame.
		hpBar.ClipRect = new Rect (0f, 0f, 1f, 1f);
		for(int i = 0; i < specialBar.Length; i++)
		{
			specialBar [i].ClipRect = new Rect (0f, 0f, 1f, 1f);
		}

		playerController.POINTS += AddScore;

		// Versus mode hides score and lives, and Update also skips writing them.
		if(GameState.currentPlayMode == GameState.Game_Mode.VERSUS)
		{
			playerScore.gameObject.SetActive (false);
			lifeCount.transform.parent.gameObject.SetActive (false);
		}
	}

	private void Update()
	{
		if(playerController == null)
			return;

		// Width is the clamped life fraction: 30 of 120 gives 0.25.
		hpBar.ClipRect = new Rect (0f, 0f, 1f * Mathf.Clamp (playerController.CurrentLife, 0f, m_maxLife) / m_maxLife, 1f);
		float curSpecial = playerController.CurrentSpecial;
		// First level is full above maxValue[0]; otherwise its width is the clamped special
		// divided by maxValue[0].
		if(curSpecial > maxValue[0])
		{
			specialBar [0].ClipRect = new Rect (0f, 0f, 1f, 1f);
		}
		else
		{
			specialBar [0].ClipRect = new Rect (0f, 0f, 1f * Mathf.Clamp (curSpecial, minValue[0], maxValue[0]) / maxValue[0], 1f);
		}
		// Second level counts as full 0.1 below its maximum, and between levels its fill is
		// measured from maxValue[0]. With maxValue 100 and 200 and 150 special, width is (150 -
		// 100) / 100 = 0.5.
		if(curSpecial > maxValue[1] - 0.1f)
		{
			specialBar [1].ClipRect = new Rect (0f, 0f, 1f, 1f);
		}
		else if(curSpecial > minValue[1])
		{
			specialBar [1].ClipRect = new Rect (0f, 0f, (1f * Mathf.Clamp (curSpecial, minValue[1], maxValue[1]) - maxValue[0]) / (maxValue[1] - maxValue[0]), 1f);
		}
		else
		{
			specialBar [1].ClipRect = new Rect (0f, 0f, 0f, 1f);
		}

		if(GameState.currentPlayMode != GameState.Game_Mode.VERSUS)
		{
			lifeCount.text = m_playerSlot.RemainingLives.ToString();
			lifeCount.Commit ();

			// D9 pads to nine digits, so 1234 shows as 000001234.
			playerScore.text = m_playerSlot.TotalScore.ToString ("D9");
			playerScore.Commit ();
		}

		if(!m_inAnimHit)
		{
			if(playerController.CurrentLife > 0)
			{
				// HIGH and MID share the normal face.
				switch (playerController.GetCurrentLifeLevel ())
				{
				case PlayerController.LIFE_LEVEL.HIGH:
				case PlayerController.LIFE_LEVEL.MID:
					playerFace.SetSprite (faceBaseName + "0");
					break;
				case PlayerController.LIFE_LEVEL.LOW:
					playerFace.SetSprite (faceBaseName + "2");
					break;
				}
			}
			else
			{
				playerFace.SetSprite (faceBaseName + "3");
			}
		}
	}

	private void AddScore(int aPoints)
	{
		m_playerSlot.IncreaseScore (aPoints);
	}

	public void OnPlayerHit(PlayerController aPlayerController, PlayerController aEnemyController)
	{
		if(StageController.IsGamePaused || StageController.SpecialInAction)
			return;

		// Unity cannot start a coroutine on an inactive GameObject, so hits on a hidden HUD are
		// dropped.
		if(!gameObject.activeInHierarchy)
			return;

		StartCoroutine (ShowHit ());
	}

	private IEnumerator ShowHit()
	{
		// A hit during the animation is ignored and does not extend the 0.2 second hold.
		if(m_inAnimHit)
			yield break;

		m_inAnimHit = true;
		playerFace.SetSprite (faceBaseName + "1");
		yield return new WaitForSeconds(0.2f);
		m_inAnimHit = false;
	}
}
