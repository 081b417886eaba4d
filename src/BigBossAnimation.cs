/*
 * Drives the boss's multi-part tk2d sprite rig: base body, head, two hands, plus gem, charge,
 * element and smoke animators. Start wires the base, element, hand and head animators to the
 * completion and event handlers and caches the starting colours. UpdateAnimation first writes one
 * pause flag to every animator, then, unless paused or mid-attack, picks a clip name from the
 * BigBossController's state and current action and passes it to PlayAnimation. PlayAnimation plays
 * that one name on base, head and both hands, while MakeLayerSorting orders the hands by their
 * ground references and stacks gem and charge above the head.
 */
using UnityEngine;

/// <summary>
/// You must add this script to the Big Boss Base Animation Game Object
/// </summary>
public class BigBossAnimation : PlayerAnimation {

	/// <summary>
	/// Clip names chosen per state in UpdateAnimation; PlayAnimation sends the same name to base,
	/// head and both hands, and an empty name makes it return without playing anything.
	/// </summary>
	[Header("Animations")]
	public string str_idle;
	public string str_walk;
	public string str_grabSearch;
	public string str_grabStart;
	public string str_grabRecovery;
	public string str_deadStart;
	public string str_deadLoop;
	public string str_hide;
	public string str_intro;
	public string str_jokenpo;
	public string str_jokenpoPaper;
	public string str_jokenpoRock;
	public string str_jokenpoScissors;
	public string str_punchSimpleLoop;
	public string str_punchSimpleRecovery;
	public string str_punchDoubleLoop;
	public string str_punchDoubleRecovery;
	public string str_specialStart;
	public string str_specialLoop;

	/// <summary>
	/// Animator, sprite and renderer for each part; MakeLayerSorting returns early unless every
	/// head, hand, gem and charge sprite and renderer here is assigned.
	/// </summary>
	[Header("Setup")]
	public tk2dSpriteAnimator animator_sprAnimatorLeftHand;
	public tk2dSprite spr_leftHand;
	public MeshRenderer meshR_leftHand;
	public tk2dSpriteAnimator animator_sprAnimatorRightHand;
	public tk2dSprite spr_rightHand;
	public MeshRenderer meshR_rightHand;
	public tk2dSpriteAnimator animator_sprAnimatorHead;
	public tk2dSprite spr_head;
	public MeshRenderer meshR_head;
	public tk2dSprite spr_gem;
	public tk2dSpriteAnimator animator_gem;
	public MeshRenderer meshR_gem;
	public tk2dSprite spr_charge;
	public tk2dSpriteAnimator animator_charge;
	public MeshRenderer meshR_charge;

	/// <summary>
	/// Fixed SortingOrder values, used for a hand only while its ground reference is inactive and
	/// always for the head; the background or player value is chosen by whether the part's renderer
	/// is on the controller's background sorting layer.
	/// </summary>
	[Header("Forced Layers")]
	public int i_leftHandBackgroundLayer;
	public int i_leftHandPlayerLayer;
	public int i_rightHandBackgroundLayer;
	public int i_rightHandPlayerLayer;
	public int i_headBackgroundLayer;
	public int i_headPlayerLayer;

	/// <summary>
	/// The four smoke animators are paused and resumed together with the rest of the rig in
	/// UpdateAnimation and PauseAnimation.
	/// </summary>
	[Header("Smoke")]
	public string str_smokeFront;
	public string str_smokeBack;
	public tk2dSpriteAnimator animator_leftSmokeFront;
	public tk2dSpriteAnimator animator_leftSmokeBack;
	public tk2dSpriteAnimator animator_rightSmokeFront;
	public tk2dSpriteAnimator animator_rightSmokeBack;

	/// <summary>
	/// The element animator reports completion to ElementAnimationCompleted instead of
	/// AnimationCompleted and starts hidden, since PlayAnimation also hides it on every clip
	/// change. Hands and head forward only animation events, so clip ends are reported from the
	/// base and element animators alone.
	/// </summary>
	public override void Start() {
		if (animator_sprAnimatorBase != null) {
			animator_sprAnimatorBase.AnimationCompleted += AnimationCompleted;
			animator_sprAnimatorBase.AnimationEventTriggered += AnimationEventTriggered;
		}

		if (animator_sprAnimatorElement != null) {
			animator_sprAnimatorElement.AnimationCompleted += ElementAnimationCompleted;
			animator_sprAnimatorElement.AnimationEventTriggered += AnimationEventTriggered;
			animator_sprAnimatorElement.gameObject.SetActive(false);
		}

		if (spr_base != null) {
			color_sprBase = spr_base.color;
		}
		if (spr_front != null) {
			color_sprFront = spr_front.color;
		}
		if (spr_element != null) {
			color_sprElement = spr_element.color;
		}

		// The shadow colour is cached only when both the shadow and its sprite exist.
		if (shadow_Shadow != null && shadow_Shadow.spr_shadow != null)
			color_shadow = shadow_Shadow.spr_shadow.color;

		if (spr_element != null) {
			mesh_spriteElement = spr_element.GetComponent<MeshRenderer>();
		}

		if (animator_sprAnimatorLeftHand != null) {
			animator_sprAnimatorLeftHand.AnimationEventTriggered += AnimationEventTriggered;
		}

		if (animator_sprAnimatorRightHand != null) {
			animator_sprAnimatorRightHand.AnimationEventTriggered += AnimationEventTriggered;
		}

		if (animator_sprAnimatorHead != null) {
			animator_sprAnimatorHead.AnimationEventTriggered += AnimationEventTriggered;
		}
	}

    public override void UpdateAnimation()
    {
		base.UpdateAnimation ();

        // Paused when PausedAnimation is set, when the stage is paused in an offline game (an
        // online game keeps animating through a stage pause), or while a special is in action.
        bool b_isPaused = PausedAnimation || (StageController.IsGamePaused && !GameState.isOnline) || StageController.SpecialInAction;

		if (animator_sprAnimatorBase != null) {
			animator_sprAnimatorBase.Paused = b_isPaused;
		}
		if (animator_sprAnimatorFront) {
			animator_sprAnimatorFront.Paused = b_isPaused;
		}
		if(animator_sprAnimatorElement) {
			// With IgnoreSpecialPauseForEffect set, the element effect keeps running through any
			// of the pause causes above.
			if(b_isPaused && IgnoreSpecialPauseForEffect)
				animator_sprAnimatorElement.Paused = false;
			else
				animator_sprAnimatorElement.Paused = b_isPaused;
		}
		if (animator_sprAnimatorLeftHand != null) {
			animator_sprAnimatorLeftHand.Paused = b_isPaused;
		}
		if (animator_sprAnimatorRightHand != null) {
			animator_sprAnimatorRightHand.Paused = b_isPaused;
		}
		if (animator_sprAnimatorHead != null) {
			animator_sprAnimatorHead.Paused = b_isPaused;
		}
		if (animator_charge) {
			animator_charge.Paused = b_isPaused;
		}
		if (animator_gem) {
			animator_gem.Paused = b_isPaused;
		}
		if (animator_leftSmokeFront) {
			animator_leftSmokeFront.Paused = b_isPaused;
		}
		if (animator_leftSmokeBack) {
			animator_leftSmokeBack.Paused = b_isPaused;
		}
		if (animator_rightSmokeFront) {
			animator_rightSmokeFront.Paused = b_isPaused;
		}
		if (animator_rightSmokeBack) {
			animator_rightSmokeBack.Paused = b_isPaused;
		}

        // Pause flags are written before this return, so a paused frame still freezes every part.
        if (b_isPaused)
            return;

		if (GetPlayerController () == null) {
			return;
		}

		// The type check keeps the cast below from failing when another controller type drives
		// this animation.
		if (!(GetPlayerController () is BigBossController)) {
			return;
		}

		BigBossController playerController = (BigBossController) GetPlayerController ();

		if (spr_base != null) {
			// Per-axis product of the transform's local scale and the sprite's own scale; for
			// example localScale.x 2 and scale.x -1 give ScaleFactor.x -2.
			ScaleFactor = new Vector3 (spr_base.transform.localScale.x * spr_base.scale.x, spr_base.transform.localScale.y * spr_base.scale.y, spr_base.transform.localScale.z * spr_base.scale.z);
		}

		if (spr_base != null && animator_sprAnimatorBase != null) {

			ChangePlayerOrientation ();

			if (shadow_Shadow != null) {
				shadow_Shadow.UpdateShadow();
			}

			// Orientation and shadow are updated first, so during an attack the facing still
			// follows the controller while the running attack clip is left alone.
			if(playerController.AttackInAction){
				return;
			}

			// The locked flag is true for one-shot clips (start, recovery, intro, jokenpo,
			// punches, hide) and false for looping ones (idle, walk, dead loop, grab search,
			// special loop); AuthorizeAnimation decides what locking means. States without a case
			// here keep the current clip.
			switch(playerController.GetPlayerState()){
				case BigBossController.PLAYER_STATE.DEAD_START:
					PlayAnimation(str_deadStart, true, false);
					break;
				case BigBossController.PLAYER_STATE.DEAD_LOOP:
					PlayAnimation(str_deadLoop, false, false);
					break;
				case BigBossController.PLAYER_STATE.GRAB:
					// Grab, jokenpo and special states play a clip only for the listed actions;
					// any other action leaves the current clip playing.
					switch(playerController.GetCurrentAction()){
						case BigBossController.ACTION_TYPE.GRAB_SEARCH:
							PlayAnimation(str_grabSearch, false, false);
							break;
						case BigBossController.ACTION_TYPE.GRAB_START:
							PlayAnimation(str_grabStart, true, false);
							break;
					}
					break;
				case BigBossController.PLAYER_STATE.GRAB_RECOVERY:
					PlayAnimation(str_grabRecovery, true, false);
					break;
				case BigBossController.PLAYER_STATE.HIDE:
					PlayAnimation(str_hide, true, false);
					break;
				case BigBossController.PLAYER_STATE.IDLE:
					PlayAnimation(str_idle, false, false);
					break;
				case BigBossController.PLAYER_STATE.WALK:
					PlayAnimation(str_walk, false, false);
					break;
				case BigBossController.PLAYER_STATE.INTRO:
					PlayAnimation(str_intro, true, false);
					break;
				case BigBossController.PLAYER_STATE.JOKENPO:
					switch(playerController.GetCurrentAction()){
						case BigBossController.ACTION_TYPE.JOKENPO_IN_ACTION:
							PlayAnimation(str_jokenpo, true, false);
							break;
						case BigBossController.ACTION_TYPE.JOKENPO_PAPER:
							PlayAnimation(str_jokenpoPaper, true, false);
							break;
						case BigBossController.ACTION_TYPE.JOKENPO_ROCK:
							PlayAnimation(str_jokenpoRock, true, false);
							break;
						case BigBossController.ACTION_TYPE.JOKENPO_SCISSORS:
							PlayAnimation(str_jokenpoScissors, true, false);
							break;
					}
					break;
				case BigBossController.PLAYER_STATE.PUNCH_SIMPLE_LOOP:
					PlayAnimation(str_punchSimpleLoop, true, false);
					break;
				case BigBossController.PLAYER_STATE.PUNCH_SIMPLE_RECOVERY:
					PlayAnimation(str_punchSimpleRecovery, true, false);
					break;
				case BigBossController.PLAYER_STATE.PUNCH_DOUBLE_LOOP:
					PlayAnimation(str_punchDoubleLoop, true, false);
					break;
				case BigBossController.PLAYER_STATE.PUNCH_DOUBLE_RECOVERY:
					PlayAnimation(str_punchDoubleRecovery, true, false);
					break;
				case BigBossController.PLAYER_STATE.SPECIAL:
					switch(playerController.GetCurrentAction()){
						case BigBossController.ACTION_TYPE.SPECIAL_START:
							PlayAnimation(str_specialStart, true, false);
							break;
						case BigBossController.ACTION_TYPE.SPECIAL_LOOP:
							PlayAnimation(str_specialLoop, false, false);
							break;
					}
					break;
			}
		}
	}

    /// <summary>
    /// Each of base, head, left hand and right hand is gated separately by AuthorizeAnimation, so
    /// one part can switch clips while another keeps its own. Every part that does start the clip
    /// also resets the element animator to its Void clip and hides it, clearing any effect left
    /// from the previous clip.
    /// </summary>
    public override void PlayAnimation(string animationName, bool lockedAnimation = false, bool removePause = false)
    {
        if (string.IsNullOrEmpty(animationName))
        {
            return;
        }

        // Clears PausedAnimation and unpauses every part before playing, so the new clip is not
        // started frozen.
        if (removePause)
        {
            PauseAnimation(false);
        }

        if (animator_sprAnimatorBase != null && AuthorizeAnimation.AuthorizePlayAnimation(animator_sprAnimatorBase, animationName, lockedAnimation))
        {
			animator_sprAnimatorBase.gameObject.SetActive(true);
			// Playing from frame 0 restarts the clip even if it is already the current one, once
			// AuthorizeAnimation allows it.
			animator_sprAnimatorBase.PlayFromFrame(animator_sprAnimatorBase.GetClipByName(animationName), 0);
			if(animator_sprAnimatorElement != null){
				animator_sprAnimatorElement.PlayFromFrame("Void", 0);
				animator_sprAnimatorElement.gameObject.SetActive(false);
			}
        }

		if (animator_sprAnimatorHead != null && AuthorizeAnimation.AuthorizePlayAnimation(animator_sprAnimatorHead, animationName, lockedAnimation))
		{
			animator_sprAnimatorHead.gameObject.SetActive(true);
			animator_sprAnimatorHead.PlayFromFrame(animator_sprAnimatorHead.GetClipByName(animationName), 0);
			if(animator_sprAnimatorElement != null){
				animator_sprAnimatorElement.PlayFromFrame("Void", 0);
				animator_sprAnimatorElement.gameObject.SetActive(false);
			}
		}

		if (animator_sprAnimatorLeftHand != null && AuthorizeAnimation.AuthorizePlayAnimation(animator_sprAnimatorLeftHand, animationName, lockedAnimation))
		{
			animator_sprAnimatorLeftHand.gameObject.SetActive(true);
			animator_sprAnimatorLeftHand.PlayFromFrame(animator_sprAnimatorLeftHand.GetClipByName(animationName), 0);
			if(animator_sprAnimatorElement != null){
				animator_sprAnimatorElement.PlayFromFrame("Void", 0);
				animator_sprAnimatorElement.gameObject.SetActive(false);
			}
		}

		if (animator_sprAnimatorRightHand != null && AuthorizeAnimation.AuthorizePlayAnimation(animator_sprAnimatorRightHand, animationName, lockedAnimation))
		{
			animator_sprAnimatorRightHand.gameObject.SetActive(true);
			animator_sprAnimatorRightHand.PlayFromFrame(animator_sprAnimatorRightHand.GetClipByName(animationName), 0);
			if(animator_sprAnimatorElement != null){
				animator_sprAnimatorElement.PlayFromFrame("Void", 0);
				animator_sprAnimatorElement.gameObject.SetActive(false);
			}
		}
    }

	public override void MakeLayerSorting(){

		if (GetPlayerController () == null) {
			return;
		}

		BigBossController playerController = (BigBossController)GetPlayerController ();
		if (playerController == null) {
			return;
		}

		// If any listed reference is missing, sorting is skipped entirely and all parts keep their
		// previous orders.
		if (playerController.go_leftHandGroundRef == null || playerController.go_rightHandGroundRef == null || spr_head == null || meshR_head == null || spr_leftHand == null || meshR_leftHand == null || spr_rightHand == null || meshR_rightHand == null || spr_gem == null || meshR_gem == null || spr_charge == null || meshR_charge == null) {
			return;
		}

		// While a hand's ground reference is active, its order comes from that reference's world y
		// through CalculateOrderInLayer with the same start position and step values as the base,
		// so the hand sorts by where it touches the floor rather than with the body.
		if (playerController.go_rightHandGroundRef.activeSelf) {
			spr_rightHand.SortingOrder = ParticlesLayerOrder.CalculateOrderInLayer (null, playerController.go_rightHandGroundRef.transform.position.y, f_sortingLayerStartPositionBase, f_sortingLayerSteps, 1, 0, true);
		} else {
			if (meshR_rightHand.sortingLayerName == playerController.str_backgroundLayer) {
				spr_rightHand.SortingOrder = i_rightHandBackgroundLayer;
			} else {
				spr_rightHand.SortingOrder = i_rightHandPlayerLayer;
			}
		}
		if (playerController.go_leftHandGroundRef.activeSelf) {
			spr_leftHand.SortingOrder = ParticlesLayerOrder.CalculateOrderInLayer (null, playerController.go_leftHandGroundRef.transform.position.y, f_sortingLayerStartPositionBase, f_sortingLayerSteps, 1, 0, true);
		} else {
			if (meshR_leftHand.sortingLayerName == playerController.str_backgroundLayer) {
				spr_leftHand.SortingOrder = i_leftHandBackgroundLayer;
			} else {
				spr_leftHand.SortingOrder = i_leftHandPlayerLayer;
			}
		}

		// The head never uses a ground reference; it only switches between its two fixed orders as
		// its renderer moves between sorting layers.
		if (meshR_head.sortingLayerName == playerController.str_backgroundLayer) {
			spr_head.SortingOrder = i_headBackgroundLayer;
		} else {
			spr_head.SortingOrder = i_headPlayerLayer;
		}

		// Gem sits one above the head and charge one above the gem, for example head 10, gem 11,
		// charge 12; both copy the head's sorting layer so they stay in front of it when the head
		// changes layers.
		spr_gem.SortingOrder = spr_head.SortingOrder + 1;
		meshR_gem.sortingLayerName = meshR_head.sortingLayerName;

		spr_charge.SortingOrder = spr_gem.SortingOrder + 1;
		meshR_charge.sortingLayerName = meshR_head.sortingLayerName;
	}

    /// <summary>
    /// Flips base, front and element around y: 0 degrees when the controller's facing matches the
    /// first orientation, 180 when it differs. x and z rotation are kept, and hands and head are
    /// not rotated here.
    /// </summary>
    protected override void ChangePlayerOrientation()
    {
        if (animator_sprAnimatorBase == null || GetPlayerController() == null)
        {
            return;
        }

        float f_rotValue = 0;

        // The two branches cover all four combinations, so f_rotValue is always set; for example
        // facing right with a first orientation of left gives 180.
        if ((GetPlayerController().OrientationIsRight && GetFirstOrientationIsRight()) || (!GetPlayerController().OrientationIsRight && !GetFirstOrientationIsRight()))
        {
            f_rotValue = 0f;
        }
        else if ((GetPlayerController().OrientationIsRight && !GetFirstOrientationIsRight()) || (!GetPlayerController().OrientationIsRight && GetFirstOrientationIsRight()))
        {
            f_rotValue = 180f;
        }

        animator_sprAnimatorBase.transform.localRotation = Quaternion.Euler(animator_sprAnimatorBase.transform.localRotation.eulerAngles.x, f_rotValue, animator_sprAnimatorBase.transform.localRotation.eulerAngles.z);
		// Local x is reset to 0 so each flipped part stays centred on its parent.
		animator_sprAnimatorBase.transform.localPosition = new Vector3 (0, animator_sprAnimatorBase.transform.localPosition.y, animator_sprAnimatorBase.transform.localPosition.z);

		if (animator_sprAnimatorFront != null) {
			animator_sprAnimatorFront.transform.localRotation = Quaternion.Euler(animator_sprAnimatorFront.transform.localRotation.eulerAngles.x, f_rotValue, animator_sprAnimatorFront.transform.localRotation.eulerAngles.z);
			animator_sprAnimatorFront.transform.localPosition = new Vector3(0, animator_sprAnimatorFront.transform.localPosition.y, animator_sprAnimatorFront.transform.localPosition.z);
		}

		if (animator_sprAnimatorElement != null) {
			animator_sprAnimatorElement.transform.localRotation = Quaternion.Euler (animator_sprAnimatorElement.transform.localRotation.eulerAngles.x, f_rotValue, animator_sprAnimatorElement.transform.localRotation.eulerAngles.z);
			animator_sprAnimatorElement.transform.localPosition = new Vector3(0, animator_sprAnimatorElement.transform.localPosition.y, animator_sprAnimatorElement.transform.localPosition.z);
		}
    }

    /// <summary>
    /// Stores the flag that UpdateAnimation also reads and applies it to every part at once; unlike
    /// UpdateAnimation, it pauses the element animator regardless of IgnoreSpecialPauseForEffect.
    /// </summary>
    public override void PauseAnimation(bool pause)
    {
		PausedAnimation = pause;

		if (animator_sprAnimatorBase != null) {
			animator_sprAnimatorBase.Paused = PausedAnimation;
		}
		if (animator_sprAnimatorFront) {
			animator_sprAnimatorFront.Paused = PausedAnimation;
		}
		if (animator_sprAnimatorElement) {
			animator_sprAnimatorElement.Paused = PausedAnimation;
		}
		if (animator_sprAnimatorLeftHand != null) {
			animator_sprAnimatorLeftHand.Paused = PausedAnimation;
		}
		if (animator_sprAnimatorRightHand != null) {
			animator_sprAnimatorRightHand.Paused = PausedAnimation;
		}
		if (animator_sprAnimatorHead != null) {
			animator_sprAnimatorHead.Paused = PausedAnimation;
		}
		if (animator_charge) {
			animator_charge.Paused = PausedAnimation;
		}
		if (animator_gem) {
			animator_gem.Paused = PausedAnimation;
		}
		if (animator_leftSmokeFront) {
			animator_leftSmokeFront.Paused = PausedAnimation;
		}
		if (animator_leftSmokeBack) {
			animator_leftSmokeBack.Paused = PausedAnimation;
		}
		if (animator_rightSmokeFront) {
			animator_rightSmokeFront.Paused = PausedAnimation;
		}
		if (animator_rightSmokeBack) {
			animator_rightSmokeBack.Paused = PausedAnimation;
		}
    }
}
