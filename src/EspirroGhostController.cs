/*
 * Drives a ghost copy of an EspirroController. StartAction detaches and places the copy and starts
 * a timed blink. StartDeath starts a blinking death countdown. KillGhost puts the copy back under
 * its master's parent, hides it and notifies both controllers. Update advances the born, blink and
 * death timers each frame, and all of them freeze while the game is paused or a special is in
 * action.
 */
using UnityEngine;
using System.Collections.Generic;

/*
 * EspirroGhostController, classe custom para controlar o fantasma renderizado do Espirro
*/
public class EspirroGhostController : MonoBehaviour
{
	public  EspirroController espirro_myController;
	public  EspirroController espirro_myMaster;
	public  EspirroController espirro_otherGhost;

	public bool b_ghost1;

	//Sprites
	[Header("Setup")]
	public List<tk2dSprite> list_sprites = new List<tk2dSprite>(); 

	//Efeito de piscar
	[Header("Blink")]
	public float f_blinkInterval;
	public float f_bornBlinkTime;

	private bool b_show;
	private bool b_inAction;

	//Morrendo
	[Header("Death")]
	public float f_forceDeathTimer;

	private bool b_inDeath;

	private float f_currentBornTime;
	private float f_currentBlinkTime;
	private float f_currentDeathTimer;

	private void Update()
	{
		Color alpha = new Color(1f, 1f, 1f, 1f);

		// While paused or during a special, every sprite is forced opaque and no timer advances.
		if(StageController.IsGamePaused || StageController.SpecialInAction)
		{
			b_show = true;
			foreach(tk2dSprite spr in list_sprites)
			{
				if(spr == null)
					continue;

				spr.color = alpha;
			}

			return;
		}

		// When the born period ends, the blink timer is zeroed too, so blinking stops and the else
		// branch below keeps the ghost opaque; for example, a born time of 1 and an interval of
		// 0.1 give about ten visibility flips.
		if(f_currentBornTime > 0f)
		{
			f_currentBornTime -= Time.deltaTime;
			if(f_currentBornTime <= 0f)
			{
				f_currentBornTime = 0f;
				f_currentBlinkTime = 0f;
			}
		}

		if(f_currentBlinkTime > 0f)
		{
			f_currentBlinkTime -= Time.deltaTime;
			if(f_currentBlinkTime <= 0f)
			{
				// Each expiry restarts the interval and flips visibility: sprites get alpha 0 when
				// b_show was false, then b_show is inverted, so successive intervals alternate
				// between transparent and opaque.
				f_currentBlinkTime = f_blinkInterval;

				if(!b_show)
					alpha.a = 0f;

				b_show = !b_show;
				foreach(tk2dSprite spr in list_sprites)
				{
					if(spr == null)
						continue;

					spr.color = alpha;
				}
			}
		}
		else
		{
			// With no blink running, the ghost is made opaque and the method returns, so the death
			// countdown below only advances while the blink timer is running.
			b_show = true;
			foreach(tk2dSprite spr in list_sprites)
			{
				if(spr == null)
					continue;

				spr.color = alpha;
			}

			return;
		}

		if(b_inDeath)
		{
			// Reaching zero calls KillGhost; a zero f_forceDeathTimer kills on the first unpaused
			// frame.
			if(f_currentDeathTimer >= 0f)
			{
				f_currentDeathTimer -= Time.deltaTime;
				if(f_currentDeathTimer <= 0f)
				{
					f_currentDeathTimer = 0f;
					KillGhost();
				}
			}
		}
	}

	public void StartAction(Vector3 position)
	{
		if(espirro_myController == null)
			return;

		if(espirro_myController.go_myContent == null)
			return;

		// Unparenting lets the copy move in world space on its own; KillGhost restores a parent
		// afterwards.
		espirro_myController.transform.parent = null;
		espirro_myController.SetTransformPosition(position);
		espirro_myController.SetGroundReference(position);
		espirro_myController.go_myContent.SetActive(true);
		espirro_myController.StartBattle();

		b_inDeath = false;
		b_inAction = true;

		f_currentBornTime = f_bornBlinkTime;
		f_currentBlinkTime = f_blinkInterval;
	}

	public void StartDeath()
	{
		// Setting the blink timer keeps Update reaching the death countdown, and zeroing the born
		// timer stops it from cancelling the blink.
		f_currentBlinkTime = f_blinkInterval;
		f_currentBornTime = 0f;
		b_inAction = false;

		b_inDeath = true;
		f_currentDeathTimer = f_forceDeathTimer;
	}

	public void KillGhost()
	{
		if(espirro_myController == null || espirro_myMaster == null)
			return;

		if(espirro_myController.go_myContent == null)
			return;

		f_currentDeathTimer = 0f;

		// The copy returns to local origin under the master's parent and is hidden before both
		// controllers are told, and the master receives this ghost instance.
		espirro_myController.transform.parent = espirro_myMaster.transform.parent;
		espirro_myController.transform.localPosition = Vector3.zero;
		espirro_myController.go_myContent.SetActive(false);
		b_inDeath = false;
		b_inAction = false;

		espirro_myController.KillCloneGhost();
		espirro_myMaster.KillCloneMaster(this);
	}

	public bool GetGhostInDeath()
	{
		return b_inDeath;
	}

	public bool GetGhostInAction()
	{
		return b_inAction;
	}

	public EspirroController GetMyController()
	{
		return espirro_myController;
	}

	public EspirroController GetMasterController()
	{
		return espirro_myMaster;
	}

	public EspirroController GetOtherGhostController()
	{
		return espirro_otherGhost;
	}
}
