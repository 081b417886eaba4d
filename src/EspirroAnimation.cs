/*
 * Picks and plays the Espirro character's sprite clips from the public clip-name fields, based on
 * the controller's state. PlayIdle and UpdateAnimation both start by copying one pause flag onto
 * up to three sprite animators. They then stop while paused, when no controller is attached, or
 * when it is not an EspirroController. Otherwise they recompute ScaleFactor, reorient the player
 * and refresh the shadow, and choose a clip only when no attack is running. ForceBackGround
 * separately moves the sprite onto a background layer and sorting order.
 */
using UnityEngine;

public class EspirroAnimation : PlayerAnimation {
    #region VARIABLES
	
	[Header("Animations")]
	public string str_idle;
	public string str_idleAlone;
	public string str_walk;
	public string str_walkBack;
	public string str_runAlone;
	public string str_blitz;
	public string str_hit;
	public string str_stun;
	public string str_stunFinish;
	public string str_drop;
	public string str_recovery;
	public string str_deathWalk;
	public string str_deathFalling;
	public string str_clone;

	[Header("Special Setup")]
	public string str_backgroundLayer;
	public int i_backgroundOrder;

	#endregion

	#region FUNCTIONS

	/// <summary>
	/// Uses str_backgroundLayer for both the GameObject layer and the renderer's sorting layer, so
	/// the name must exist as both kinds of layer. The sorting order is then set to
	/// i_backgroundOrder.
	/// </summary>
	public void ForceBackGround()
	{
		if(GetSprite() == null)
		{
			return;
		}

		GetSprite().gameObject.layer = LayerMask.NameToLayer(str_backgroundLayer);
		Renderer playerSpriteRenderer = GetSprite().GetComponent<Renderer>();

		if(playerSpriteRenderer != null)
		{
			playerSpriteRenderer.sortingLayerName = str_backgroundLayer;
		}

		GetSprite().SortingOrder = i_backgroundOrder;
	}

	public void PlayIdle()
	{
		// Unlike UpdateAnimation, a game pause stops this only when not online, so the idle clip
		// keeps running during an online pause.
		bool stop = PausedAnimation || (StageController.IsGamePaused && GameState.isOnline == false) || StageController.SpecialInAction;
		
		if(animator_sprAnimatorBase != null)
		{
			animator_sprAnimatorBase.Paused = stop;
		}
		
		if(animator_sprAnimatorFront != null)
		{
			animator_sprAnimatorFront.Paused = stop;
		}
		
		if(animator_sprAnimatorElement != null)
		{
			animator_sprAnimatorElement.Paused = stop;
		}
		
		// The pause flags are written before this return so frozen animators stay frozen while
		// nothing else updates.
		if(stop)
		{
			return;
		}
		
		if(GetPlayerController() == null)
		{
			return;
		}
		
		if(GetPlayerController() is EspirroController == false)
		{
			return;
		}
		
		EspirroController espirro = (EspirroController)GetPlayerController();

		if(spr_base != null)
		{
			// Multiplies the transform's local scale by the sprite's own scale, component by
			// component; e.g. local (2,1,1) times sprite scale (0.5,1,1) gives (1,1,1).
			ScaleFactor = new Vector3(spr_base.transform.localScale.x * spr_base.scale.x, spr_base.transform.localScale.y * spr_base.scale.y, spr_base.transform.localScale.z * spr_base.scale.z);
		}

		if(spr_base != null && animator_sprAnimatorBase != null)
		{
			ChangePlayerOrientation();
			
			if(shadow_Shadow != null)
			{
				shadow_Shadow.UpdateShadow();
			}

			// Returning here leaves whatever clip the attack started playing untouched.
			if(GetPlayerController().AttackInAction)
			{
				return;
			}

			// The idle clip depends on whether Espirro currently carries Evandrinho: str_idle with
			// him, str_idleAlone without.
			if(espirro.GetEspirroWithEvandrinho())
			{
				PlayAnimation(str_idle, false);
			}
			else
			{
				PlayAnimation(str_idleAlone, false);
			}
		}
	}

	public override void UpdateAnimation()
	{
		// The base update runs before the pause check, so it still runs even when this method
		// returns early.
		base.UpdateAnimation();

		// Any game pause stops animation here, online or not.
		bool stop = PausedAnimation || StageController.IsGamePaused || StageController.SpecialInAction;
		
		if(animator_sprAnimatorBase != null)
		{
			animator_sprAnimatorBase.Paused = stop;
		}

		if(animator_sprAnimatorFront != null)
		{
			animator_sprAnimatorFront.Paused = stop;
		}

		if(animator_sprAnimatorElement != null)
		{
			// When IgnoreSpecialPauseForEffect is set, the element animator keeps running through
			// a pause while the base and front animators freeze, so an effect can finish during a
			// special.
			if(stop && IgnoreSpecialPauseForEffect)
			{
				animator_sprAnimatorElement.Paused = false;
			}
			else
			{
				animator_sprAnimatorElement.Paused = stop;
			}
		}

		if(stop)
		{
			return;
		}
		
		if(GetPlayerController() == null)
		{
			return;
		}
		
		if(GetPlayerController() is EspirroController == false)
		{
			return;
		}
		
		EspirroController espirro = (EspirroController)GetPlayerController();

		if(spr_base != null)
		{
			ScaleFactor = new Vector3(spr_base.transform.localScale.x * spr_base.scale.x, spr_base.transform.localScale.y * spr_base.scale.y, spr_base.transform.localScale.z * spr_base.scale.z);
		}

		if(spr_base != null && animator_sprAnimatorBase != null)
		{
			ChangePlayerOrientation();

			if(shadow_Shadow != null)
			{
				shadow_Shadow.UpdateShadow();
			}

			if(GetPlayerController().AttackInAction)
			{
				return;
			}

			// States without a case leave the current clip playing. The second argument is true
			// only for DROP_EVANDRINHO, RECOVERY, STUN_FINISH and DEATH_FALLING.
			switch(espirro.GetPlayerState())
			{
				case EspirroController.PLAYER_STATE.IDLE:
					if(espirro.GetEspirroWithEvandrinho())
					{
						PlayAnimation(str_idle, false);
					}
					else
					{
						PlayAnimation(str_idleAlone, false);
					}
					break;
				case EspirroController.PLAYER_STATE.WALK:
					PlayAnimation(str_walk, false);
					break;
				case EspirroController.PLAYER_STATE.SEARCH:
					// While searching, the RUN action uses the run clip; every other action uses
					// the blitz clip.
					if(espirro.GetCurrentAction() == EspirroController.ACTION_TYPE.RUN)
					{
						PlayAnimation(str_runAlone, false);
					}
					else
					{
						PlayAnimation(str_blitz, false);
					}
					break;
				case EspirroController.PLAYER_STATE.RECEIVE_DAMAGE:
					PlayAnimation(str_hit, false);
					break;
				case EspirroController.PLAYER_STATE.DROP_EVANDRINHO:
					PlayAnimation(str_drop, true);
					break;
				case EspirroController.PLAYER_STATE.RECOVERY:
					PlayAnimation(str_recovery, true);
					break;
				case EspirroController.PLAYER_STATE.STUN:
					PlayAnimation(str_stun, false);
					break;
				case EspirroController.PLAYER_STATE.STUN_FINISH:
					PlayAnimation(str_stunFinish, true);
					break;
				case EspirroController.PLAYER_STATE.CLONE:
					PlayAnimation(str_clone, false);
					break;
				case EspirroController.PLAYER_STATE.DEATH_WALK:
					PlayAnimation(str_deathWalk, false);
					break;
				case EspirroController.PLAYER_STATE.DEATH_FALLING:
					PlayAnimation(str_deathFalling, true);
					break;
			}
		}
	}

	#endregion
}
