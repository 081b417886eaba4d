/*
 * Moves a projectile sideways at a speed that decays each frame. It is destroyed once its ground
 * position passes the boundary object on the side it travels toward. Start links the colliders to
 * the owner, hooks the animation callbacks and plays the intro clip; every finished clip then
 * leads to the loop clip. Each LateUpdate that is not paused adjusts the collider, moves, checks
 * the bounds and updates the shadow. Frame events can raise the attack level or fix the speed to a
 * value read from the frame.
 */
using UnityEngine;

public class WaveShot : EnergyBall 
{
	#region VARIABLES
	
	[Header("Animations")]
	public string str_initialAnimation;
	public string str_loopAnimation;

	/// <summary>
	/// Starts at f_attackDisplacementInX and is reduced by drag every moving frame, never below the
	/// configured minimum.
	/// </summary>
	private float f_horizontalSpeed;

	private bool b_forcedMovimentation;
	private float f_forcedSpeed;

	private GameObject go_leftReference;
	private GameObject go_rightReference;
	
	#endregion

	private void Start () 
	{
		foreach(EnergyBallColliderInfo col in list_colliders)
		{
			col.SetPlayerController(playerController_controller);
		}

		sprAnim_animator.AnimationCompleted += AnimationCompleted;
		sprAnim_animator.AnimationEventTriggered += AnimationEventTriggered; 

		if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_initialAnimation, false))
		{
			sprAnim_animator.Play(str_initialAnimation);
		}

		if(attackInfo_myAttackInfo.GetAttackConfigurations() != null)
		{
			f_horizontalSpeed = attackInfo_myAttackInfo.GetAttackConfigurations().f_attackDisplacementInX;
		}

        if(playerController_controller == null)
        {
            // With no owning controller, the projectile uses its own spawn position as its ground
            // reference.
            SetGroundReference(transform.position);
        }
	}
	
	private void LateUpdate () 
	{
		bool b_stop = (StageController.IsGamePaused || StageController.SpecialInAction);

		if(sprAnim_animator != null)
		{
			sprAnim_animator.Paused = b_stop;
		}

		if(b_stop)
		{
			return;
		}

		AdjustCollider();

		MovimentationProcessor();

        // Bounds are checked only when both references were given through SetDestroyReferences;
        // only the boundary ahead in the travel direction is tested.
        if(go_leftReference != null && go_rightReference != null)
        {
            if(OrientationIsRight)
            {
                if(GetGroundReference().x > go_rightReference.transform.position.x)
                {
                    DestroyPower();
                }
            }
            else if(OrientationIsRight == false)
            {
                if(GetGroundReference().x < go_leftReference.transform.position.x)
                {
                    DestroyPower();
                }
            }
        }

        if(shadow_shadow != null)
        {
            shadow_shadow.UpdateShadow();
        }
	}

	protected override void MovimentationProcessor()
	{
		float f_movimentationSpeed = 0;

		AttackConfigurations attackConfig = attackInfo_myAttackInfo.GetAttackConfigurations();

		if(attackConfig == null)
		{
			return;
		}

		// Decay is scaled by frame time. E.g. speed 10, drag 5 and a 0.1 s frame give 9.5, then
		// the speed is clamped to f_attackMinDisplacementInX. Decay continues even while a forced
		// speed overrides it.
		f_horizontalSpeed -= attackConfig.f_attackDisplacementDrag * GetFrameTime();

		if(f_horizontalSpeed < attackConfig.f_attackMinDisplacementInX)
		{
			f_horizontalSpeed = attackConfig.f_attackMinDisplacementInX;
		}

		f_movimentationSpeed = f_horizontalSpeed;

		if(b_forcedMovimentation)
		{
			f_movimentationSpeed = f_forcedSpeed;
		}

		if(OrientationIsRight == false)
		{
			// The speed is kept positive and its sign is flipped here for leftward travel.
			f_movimentationSpeed = -f_movimentationSpeed;
		}

		Vector3 displacement = new Vector3(f_movimentationSpeed, 0, 0);
		
		transform.Translate(displacement * GetFrameTime());

        // Only x follows the movement; the ground y set at setup is kept.
        SetGroundReference(transform.position.x, GetGroundReference().y);
	}

	public override void ConfirmHit(bool callAction)
	{
		base.ConfirmHit(callAction);

		if(attackInfo_myAttackInfo.GetAttackConfigurations() != null)
		{
			PlayAudio(attackInfo_myAttackInfo.GetAttackConfigurations().audioS_hit);
		}
	}

	#region EVENTS

	public override void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		// Runs for any finished clip, including the loop clip itself.
		if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_loopAnimation, false))
		{
			sprAnim_animator.Play(str_loopAnimation);
		}
	}

	public override void AnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber)
	{
		tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNumber);

		string[] eventSeparator = new string[] { "||" };
		// Spaces are removed and the text is split on "||". E.g. "AttackLevelUp ||
		// ForceMovimentationXSpeed" gives two events. Unknown names are ignored.
		string[] events = frame.eventInfo.Replace(" ", string.Empty).Split(eventSeparator, System.StringSplitOptions.None);
		
		foreach(string currentEvent in events)
		{
			if(currentEvent == "AttackLevelUp")
			{
				attackInfo_myAttackInfo.LevelUp();
			}
			else if(currentEvent == "ForceMovimentationXSpeed")
			{
				// Nothing in this class clears the flag, so once set, eventFloat replaces the
				// decaying speed for the rest of the projectile's life.
				b_forcedMovimentation = true;
				f_forcedSpeed = frame.eventFloat;
			}
		}
	}

	#endregion

	#region SETUP
	
	public override void Setup(PlayerController player, tk2dSprite sprPlayer, bool sendToBack)
	{
		// A null player leaves the projectile's owner, orientation and ground reference unchanged.
		if(player == null)
		{
			return;
		}

		playerController_controller = player;

		OrientationIsRight = player.OrientationIsRight;

		SetGroundReference(player.GetGroundReference());

		if(spr_base != null)
		{
			float y = 0f;
			if(OrientationIsRight == false)
			{
				y = 180f;
			}
			
			// A 180-degree turn about Y mirrors the sprite for leftward travel, keeping the X and
			// Z angles.
			spr_base.transform.localRotation = Quaternion.Euler(spr_base.transform.localRotation.eulerAngles.x, y,  spr_base.transform.localRotation.eulerAngles.z);

			spr_base.SortingOrder = -900;
		}
	}

	public void SetDestroyReferences(GameObject left, GameObject right)
	{
		go_leftReference = left;
		go_rightReference = right;
	}

	#endregion
}
