/*
 * Plays sprite animations for a character whose controller is a CyberBrunoController, picking a
 * clip from the controller's current state on each update. It first pauses or unpauses the base,
 * front and element animators together. It then returns early, without playing anything, while
 * paused, when the controller is missing or of another type, or while an attack is in action. Clip
 * names are strings set in the Inspector.
 */
using UnityEngine;

public class CyberBrunoAnimation : PlayerAnimation {

	[Header("Animations")]
	public string str_idle;
	public string str_walk;
	public string str_hit;
	public string str_stun;
	public string str_dead;
	public string str_teleportingStart;
	public string str_teleportinEnd;
	public string str_charge;

	public override void UpdateAnimation(){
		base.UpdateAnimation ();

		// Pause applies when the animation is paused, when the game is paused offline, or while a
		// special is in action. Because && binds tighter than ||, online play never pauses for the
		// game-paused check.
		bool b_SpecialInAction = PausedAnimation || StageController.IsGamePaused && !GameState.isOnline || StageController.SpecialInAction;

		if (animator_sprAnimatorBase != null) {
			animator_sprAnimatorBase.Paused = b_SpecialInAction;
		}
		if(animator_sprAnimatorFront != null){
			animator_sprAnimatorFront.Paused = b_SpecialInAction;
		}
		if (animator_sprAnimatorElement != null) {
			// The element animator keeps running during a pause when IgnoreSpecialPauseForEffect
			// is set.
			if(b_SpecialInAction && IgnoreSpecialPauseForEffect){
				animator_sprAnimatorElement.Paused = false;
			} else {
				animator_sprAnimatorElement.Paused = b_SpecialInAction;
			}
		}

		if(b_SpecialInAction){
			return;
		}

		if(GetPlayerController() == null){
			return;
		}
		if(!(GetPlayerController() is CyberBrunoController)){
			return;
		}
		CyberBrunoController cbc_controller = (CyberBrunoController)GetPlayerController();
		if (spr_base != null)
		{
			// Multiplies transform scale by sprite scale on each axis; for example, localScale x 2
			// with sprite scale x 0.5 gives 1.
			ScaleFactor = new Vector3(spr_base.transform.localScale.x * spr_base.scale.x,spr_base.transform.localScale.y * spr_base.scale.y,spr_base.transform.localScale.z * spr_base.scale.z);
		}
		if (spr_base != null&&animator_sprAnimatorBase!=null)
		{
			ChangePlayerOrientation();
			if(shadow_Shadow != null){
				shadow_Shadow.UpdateShadow();
			}

			// Orientation and shadow are updated even during an attack; only the state clip is
			// skipped.
			if(GetPlayerController().AttackInAction){
				return;
			}

			// The bool passed is true for dead, charge and both teleport states and false for the
			// rest. States without a case play nothing here.
			switch(cbc_controller.GetPlayerState()){
			case CyberBrunoController.PLAYER_STATE.IDLE:
				PlayAnimation(str_idle,false);
				break;
			case CyberBrunoController.PLAYER_STATE.WALK:
				PlayAnimation(str_walk,false);
				break;
			case CyberBrunoController.PLAYER_STATE.RECEIVE_DAMAGE:
				PlayAnimation(str_hit,false);
				break;
			case CyberBrunoController.PLAYER_STATE.DEAD_TIME:
				PlayAnimation(str_dead,true);
				break;
			case CyberBrunoController.PLAYER_STATE.CHARGE:
				PlayAnimation(str_charge,true);
				break;
			case CyberBrunoController.PLAYER_STATE.STUN:
				PlayAnimation(str_stun,false);
				break;

			case CyberBrunoController.PLAYER_STATE.TELEPORTING_END:
				PlayAnimation(str_teleportinEnd,true);
				break;
			case CyberBrunoController.PLAYER_STATE.TELEPORTING_START:
				PlayAnimation(str_teleportingStart,true);
				break;
			}
		}
	}
}
