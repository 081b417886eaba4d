/*
 * A fish projectile that a player throws or drops: it flies with sideways drag and gravity, lands
 * on a ground reference, waits out a lifetime while blinking near the end, then calls
 * DestroyPower. ThrownFish or DropFish sets the owner, facing, starting powers, ground reference
 * and position. Each LateUpdate that is not paused then adjusts the colliders, moves the fish,
 * updates shadow and facing, and picks a clip from InAir and the dropped flag. Landing is detected
 * during movement and starts the lifetime countdown that LateUpdate runs down.
 */
using UnityEngine;

public class Fish : EnergyBall
{
    [Header("Setup")]
    public bool b_invertSideOnHit;
    /// <summary>
    /// Seconds the fish stays on the ground after landing; the countdown only starts at landing.
    /// </summary>
    public float f_lifeTime;
    /// <summary>
    /// Remaining lifetime at or below which the sprite starts blinking.
    /// </summary>
    public float f_startBlinkTime;
    public BlinkSprites blink_blink;

    public float f_gravity;
    /// <summary>
    /// Amount per second subtracted from the sideways power.
    /// </summary>
    public float f_xSpeedDrag;
    public float f_xSpeedMin;

    [Header("Animations")]
    public string str_drop;
    public string str_inAir;
    public string str_inGround;

    #region LOCAL INFORMATION

        /// <summary>
        /// Size of the sideways speed; facing supplies its sign.
        /// </summary>
        private float f_currentXPower;
        /// <summary>
        /// Upward power left; while it is above zero the fish rises.
        /// </summary>
        private float f_currentYPower;
        private float f_currentLifeTime;
        private bool b_droped;

    #endregion

    #region MONO BEHAVIOUR
    void Start()
    {
        // Each collider gets the owning controller, so the hits it makes are credited to the
        // thrower.
        foreach (var list_collider in list_colliders)
        {
            list_collider.SetPlayerController(playerController_controller);
        }

		
		sprAnim_animator.AnimationCompleted += AnimationCompleted;
		sprAnim_animator.AnimationEventTriggered += AnimationEventTriggered;
        if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_inAir, false))
		{
			sprAnim_animator.Play(sprAnim_animator.GetClipByName(str_inAir));
		}
    }

    void LateUpdate()
    {
        // The same flag that freezes the animator makes the method return early, so paused time
        // neither moves the fish nor uses up its lifetime.
        var i_result = StageController.IsGamePaused || StageController.SpecialInAction;
        if (sprAnim_animator != null)
        {
            sprAnim_animator.Paused = i_result;
        }
        if (i_result)
        {
            return;
        }

        AdjustCollider();
        MovimentationProcessor();
        
        if (shadow_shadow != null)
        {
            shadow_shadow.UpdateShadow();
        }

        ChangeOrientation();
        
        if (!InAir)
        {
            if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_inGround, false))
			{
				sprAnim_animator.Play(sprAnim_animator.GetClipByName(str_inGround));
			}

            // This is only positive after landing has set it, so with an f_lifeTime of zero or
            // less this countdown never runs.
            if (f_currentLifeTime > 0)
            {
                f_currentLifeTime -= GetFrameTime();
                if (f_currentLifeTime <= 0)
                {
                    DestroyPower();
                }

                // Once the threshold is crossed, StartBlink is called again on every later frame.
                if (f_currentLifeTime <= f_startBlinkTime && blink_blink != null)
                {
                    blink_blink.StartBlink();
                }
            }
        }
        else
        {
            if (b_droped)
            {
                if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_drop, false))
				{
					sprAnim_animator.Play(sprAnim_animator.GetClipByName(str_drop));
				}
            }
            else
            {
                if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_inAir, false))
				{
					sprAnim_animator.Play(sprAnim_animator.GetClipByName(str_inAir));
				}
            }
        }
    }
    #endregion

    #region MOVIMENTATION
    protected override void MovimentationProcessor()
    {
        float f_nextXSpeed = 0;

        // Example: power 6, drag 4, frame time 0.5 gives 4; with a minimum of 5 it is then held at
        // 5.
        f_currentXPower -= f_xSpeedDrag * GetFrameTime();
        // Below the minimum, the power is held at the minimum itself; a dropped fish keeps no
        // sideways power, so it falls straight.
        if (f_currentXPower < f_xSpeedMin)
        {
            f_currentXPower = b_droped ? 0 : f_xSpeedMin;
        }
        f_nextXSpeed = f_currentXPower;
        if (!OrientationIsRight)
        {
            f_nextXSpeed = -f_nextXSpeed;
        }

        // On the ground the fish keeps its sideways power but does not move sideways.
        if (!InAir)
        {
            f_nextXSpeed = 0;
        }

        SetCurrentXSpeed(f_nextXSpeed);

        float f_nextYSpeed = 0;
        // Rising phase. Example: power 10, gravity 20, deltaTime 0.1 gives power 8 and speed
        // (10+8)/2 = 9, which is the average over the step. If the power passes below zero, its
        // absolute value is used, so 1 to -1 still gives 1 upward.
        if (f_currentYPower > 0)
        {
            float f_lastYPower = f_currentYPower;

            f_currentYPower -= Mathf.Abs(f_gravity) * Time.deltaTime;

            f_nextYSpeed = (f_lastYPower + Mathf.Abs(f_currentYPower))/2;
        }
        else
        {
            // Falling phase: the speed left from the last frame grows downward by the gravity
            // times deltaTime each frame.
            if (InAir)
            {
                f_currentYPower = 0;
                f_nextYSpeed = GetCurrentSpeed().y + -Mathf.Abs(f_gravity) * Time.deltaTime;
            }
        }

        SetCurrentYSpeed(f_nextYSpeed);

        // Translate uses the object's local axes by default.
        transform.Translate(GetCurrentSpeed()*Time.deltaTime);
        // In the air only x follows the fish, so the ground height it lands on stays the one set
        // when it was thrown.
        if (InAir)
        {
            SetXGroundReference(transform.position.x);
        }
        else
        {
            SetGroundReference(transform.position);
        }
        if (InAir)
        {
            // Landing snaps the fish onto the ground height and starts the lifetime.
            if (transform.position.y <= GetGroundReference().y)
            {
                InAir = false;
                transform.position = new Vector3(transform.position.x, GetGroundReference().y, transform.position.z);
                f_currentLifeTime = f_lifeTime;
            }
        }
    }
    #endregion

    #region POWER_CONTROL
    public void ThrownFish(PlayerController player, Vector3 startPosition, Vector2 force)
    {
        // With no player the fish is left unconfigured.
        if (player == null)
        {
            return;
        }

        playerController_controller = player;
        OrientationIsRight = player.OrientationIsRight;
        f_currentXPower = force.x;
        f_currentYPower = force.y;
        InAir = true;
        SetGroundReference(player.GetGroundReference());
        transform.position = startPosition;

        if (playerController_controller.GetPlayerAnimation() != null
            && playerController_controller.GetPlayerAnimation().spr_base != null)
        {
            // Draws three sorting steps above the thrower's base sprite.
            spr_base.SortingOrder = playerController_controller.GetPlayerAnimation().spr_base.SortingOrder + 3;
        }
    }

    public void DropFish(PlayerController player, Vector3 startPosition)
    {
        // With zero force the sideways power drops below the minimum and, once b_droped is set,
        // becomes 0, so the fish falls straight down from startPosition.
        ThrownFish(player, startPosition, Vector2.zero);
        b_droped = true;
    }

    private void ChangeOrientation()
    {
        if (spr_base != null)
        {
            float f_yRotation = 0;
            if (!OrientationIsRight)
            {
                // A 180 degree turn about Y mirrors the sprite for left facing; the x and z angles
                // are kept.
                f_yRotation = 180;
            }

            spr_base.transform.localRotation = Quaternion.Euler(
                spr_base.transform.localRotation.eulerAngles.x,
                f_yRotation,
                spr_base.transform.localRotation.eulerAngles.z);
        }
    }
    #endregion

    #region COLLISIONS
    public override void ConfirmHit(bool callAction)
    {
        base.ConfirmHit(callAction);

        if (!b_invertSideOnHit)
        {
            return;
        }

        // Reversing the facing after a confirmed hit sends the fish back the way it came.
        OrientationIsRight = !OrientationIsRight;
    }

    protected override void AdjustCollider()
    {
        // A dropped fish has every collider switched off on each frame, so it cannot hit anything.
        if (b_droped)
        {
            foreach (var list_collider in list_colliders)
            {
                list_collider.gameObject.SetActive(false);
            }
        }
        else
        {
            base.AdjustCollider();
        }
    }
    #endregion
}
