/*
 * Picks the HardIzzy boss's sprite animation each update from its controller's PLAYER_STATE, after
 * pausing or resuming every animator together, and layers its sprites around one sorting order.
 * UpdateAnimation only continues past the pause step when its controller is a HardIzzyController.
 * State animations are not started while an attack is in action. The stars and death effect
 * objects are switched on and off from outside through the two Enable methods.
 */
using UnityEngine;

/*------------------------------------------------------------------------------
	É a classe que gerencia as animacoes do Player, esta classe herda de
	PlayerAnimation que tem as animacoes basicas que o player tera (morrer, receber hit)
------------------------------------------------------------------------------*/
public class HardIzzyAnimation : PlayerAnimation {
    [Header("Animations")]
    public string str_idle;
    public string str_walk;
    public string str_bathPreparation;
    public string str_bathInAction;
    public string str_bathFull;
    public string str_stunInitial;
    public string str_stun;
    public string str_recovery;
    public string str_death;

    [Header("Custom Particles")]
	public tk2dSprite spr_stars;
	public tk2dSpriteAnimator animator_stars;

   public tk2dSprite spr_death;
	public tk2dSpriteAnimator animator_death;

    /*------------------------------------------------------------------------------
		Metodo responsavel por gerenciar os estados do player e associar a sprite 
		correspondente aos estados (idle, moving, injured, dead)
	------------------------------------------------------------------------------*/
    public override void UpdateAnimation() {
        base.UpdateAnimation();

		// Game pause stops these animators only offline; online they keep running through it,
		// while specials and PausedAnimation stop them in both modes.
		bool paused = PausedAnimation || (StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction;

		if(animator_sprAnimatorBase != null) {
			animator_sprAnimatorBase.Paused = paused;
		}

		if(animator_sprAnimatorFront != null) {
			animator_sprAnimatorFront.Paused = paused;
		}

		if(animator_sprAnimatorElement != null) {
            // The element layer is exempt from the pause when IgnoreSpecialPauseForEffect is set,
            // so its effect plays on.
            if(paused && IgnoreSpecialPauseForEffect) {
                animator_sprAnimatorElement.Paused = false;
            }
            else {
			    animator_sprAnimatorElement.Paused = paused;
            }
		}
        
		if(animator_stars != null) {
			animator_stars.Paused = paused;
		}

		if(animator_death != null) {
			animator_death.Paused = paused;
		}

		if(paused) {
			return;
		}

        if(GetPlayerController() == null) {
            return;
        }

        if(!(GetPlayerController() is HardIzzyController)) {
            return;
        }

        HardIzzyController controller = (HardIzzyController)GetPlayerController();

        if(spr_base != null) {
		    // Multiplies transform and sprite scale per axis; localScale x 2 with sprite scale x
		    // 1.5 gives 3.
		    ScaleFactor = new Vector3(spr_base.transform.localScale.x * spr_base.scale.x, spr_base.transform.localScale.y * spr_base.scale.y, spr_base.transform.localScale.z * spr_base.scale.z);    
        }

        if(spr_base != null && animator_sprAnimatorBase != null) {
            ChangePlayerOrientation();

            if(shadow_Shadow != null) {
                shadow_Shadow.UpdateShadow();
            }

            // Orientation and shadow still update during an attack, but the state animation is
            // left alone so the attack clip is not replaced.
            if(GetPlayerController().AttackInAction) {
                return ;
            }

            switch(controller.GetPlayerState()) {
                case HardIzzyController.PLAYER_STATE.IDLE:
                    PlayAnimation(str_idle);
                break;
                case HardIzzyController.PLAYER_STATE.WALK:
                    PlayAnimation(str_walk);
                break;
                case HardIzzyController.PLAYER_STATE.BATHING_PREPARING:
                    PlayAnimation(str_bathPreparation, true);
                break;
                case HardIzzyController.PLAYER_STATE.BATHING_RAINBOW:
                    PlayAnimation(str_bathInAction, true);
                break;
                case HardIzzyController.PLAYER_STATE.BATHING_FULL:
                    PlayAnimation(str_bathFull, true);
                break;
                case HardIzzyController.PLAYER_STATE.STUN_INITIAL:
                    PlayAnimation(str_stunInitial, true);
                break;
                case HardIzzyController.PLAYER_STATE.STUN:
                    PlayAnimation(str_stun);
                break;
                case HardIzzyController.PLAYER_STATE.RECOVERY:
                    PlayAnimation(str_recovery, true);
                break;
                case HardIzzyController.PLAYER_STATE.DEAD_TIME:
                    PlayAnimation(str_death, true);
                break;
            }
        }
    }

    /*------------------------------------------------------------------------------
	    Metodo responsavel por configurar o layerSorting do player de 
	    acordo com a sua posicao no jogo
    ------------------------------------------------------------------------------*/
    public override void MakeLayerSorting() {
        if(GetPlayerController() == null) {
            return;
        }

        int sort = GetPlayerSortingOrder();
        if(spr_base != null) {
            spr_base.SortingOrder = sort;
        }

        // Fixed stacking above the base: stars and death at +1, front at +3, element at +4.
        if(spr_element != null) {
            spr_element.SortingOrder = sort + 4;
        }

        if(spr_front != null) {
            spr_front.SortingOrder = sort + 3;
        }

		if(spr_stars) {
			spr_stars.SortingOrder = sort + 1;
		}

		if(spr_death) {
            spr_death.SortingOrder = sort + 1;
		}
    }

    public void EnableDeathParticle(bool enable) {
        if(animator_death == null) {
            return ;
        }

        animator_death.gameObject.SetActive(enable);
    }

    public void EnableStarsParticle(bool enable) {
        if(animator_stars == null) {
            return ;
        }

        animator_stars.gameObject.SetActive(enable);
    }
}
