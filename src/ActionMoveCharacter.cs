/*
 * Walks a character to a target point by feeding it synthetic directional input rather than
 * setting its transform. Run starts MoveCharacter on the container on its first call and reports
 * completion once m_routineCompleted is set. The coroutine acquires the controller from the
 * container and switches it to animation input. Each frame it presses left, right, up or down
 * until the character is within m_allowedOffset of the target, animation input ends, or the
 * character stalls too long. At the end it restores the earlier input lock.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ActionMoveCharacter : CustomEvent
{
	[SerializeField]
	private PlayerControllerContainer m_character;
	[SerializeField]
	private Transform m_targetPos;
	[SerializeField]
	private bool m_ignoreY;
	/// <summary>
	/// Distance from the target that counts as arrived; half of it is the per-axis dead zone in
	/// which no direction is pressed.
	/// </summary>
	[SerializeField]
	private float m_allowedOffset = 10;
	/// <summary>
	/// Seconds of real time the character may stand still before the move is abandoned.
	/// </summary>
	[SerializeField]
	private float m_timeoutValue = 7;
	[SerializeField]
	private bool m_run = false;

	private bool m_routineCompleted = false;

	/// <summary>
	/// Input lock state saved before the move and restored afterwards.
	/// </summary>
	private bool _actualInputLocked;

	protected ActionMoveCharacter()
	{
		this.isDisplayed = true;
		title = "Action: MoveCharacter";
	}
	
	override public float Run()
	{
        if (!isRunning)
        {
            isRunning = true;

            m_routineCompleted = false;

            m_character.StartCoroutine(MoveCharacter());
        }
		if (m_routineCompleted)
		{
			isRunning = false;
		}

		return 0;
	}

	private IEnumerator MoveCharacter()
	{
		// If the container cannot be acquired, the action completes at once without moving
		// anything; otherwise it waits frame by frame until the container is available.
		if(!m_character.CanAquire)
		{
			m_routineCompleted = true;
			yield break;
		}

		while(!m_character.IsAvailable)
		{
			yield return null;
		}

		NormalPlayerController playerController = m_character.AquirePlayerController();
		playerController.GetPlayerInput().EnableAnimationInput(true);
		DummyPlayerInput playerInput = playerController.GetPlayerInput().GetAnimateUserInput();
		Transform curPos = playerController.transform;

		// Unlocks input so the synthetic presses take effect, remembering the earlier state for
		// the end.
		_actualInputLocked = playerController.input_playerInput.b_inputLocked;
		playerController.input_playerInput.InputLocked(false);

		Vector3 targetPos = m_targetPos.position;

		if(m_ignoreY)
		{
			targetPos.y = curPos.position.y;
		}

		Vector3 startPos = curPos.position;
		float timeOut = 0.0f;
		float lastRealtime = Time.realtimeSinceStartup;

		// Squared distances avoid a square root each frame. Example: an offset of 10 gives 100 as
		// the threshold and a dead zone of 5, so with target x 200 the right key is pressed while
		// x is below 195.
		float allowedOffsetSquared = m_allowedOffset * m_allowedOffset;
		float halfOffset = m_allowedOffset / 2f;
        Vector3 lastPos = startPos;

		while ((targetPos - curPos.position).sqrMagnitude > allowedOffsetSquared
			   && playerController.input_playerInput.AnimationInput())
		{
			lastRealtime = Time.realtimeSinceStartup;

			yield return null;

			// Keys are cleared every frame and only the needed ones are pressed again, so a
			// direction is released as soon as its axis is inside the dead zone.
			playerInput.ResetAll();

			if(m_run)
			{
                playerController.ForceRun();
            }

			// Leaves early when the character is already inside the offset and the stall timer is
			// running, meaning it did not move last frame.
			if(((targetPos - curPos.position).sqrMagnitude < allowedOffsetSquared) && timeOut > 0f)
			{
				break;
			}

            // Stall time only accumulates while the game is neither paused nor in a special, and
            // any movement resets both the timer and the reference position. Example: with the
            // default of 7, about 350 still frames of 0.02 s each abort the move.
            if (curPos.position - lastPos == Vector3.zero && !StageController.IsGamePaused &&
                !StageController.SpecialInAction)
            {
                timeOut += Time.realtimeSinceStartup - lastRealtime;
            }
            else
            {
                lastPos = curPos.position;
                timeOut = 0;
            }

			if (curPos.position.x < targetPos.x - halfOffset)
			{
				playerInput.RightDown = true;
			}
			else if (curPos.position.x > targetPos.x + halfOffset)
			{
				playerInput.LeftDown = true;
			}

			if (!m_ignoreY)
			{
                if (curPos.position.y > targetPos.y + halfOffset)
                {
                    playerInput.DownDown = true;
                }
                else if (curPos.position.y < targetPos.y - halfOffset)
                {
                    playerInput.UpDown = true;
                }
            }

            if (timeOut > m_timeoutValue)
			{
				Debug.Log ("ActionMoveCharacter for " + playerController.name + " aborted due to timeout!");
				break;
			}
		}

        // The synthetic keys are cleared at the end only when this client owns the player.
        if (playerController.GetPlayerIsOwner())
        {
            playerInput.ResetAll();
        }

		playerController.GetPlayerInput().EnableAnimationInput(false);

		playerController.input_playerInput.InputLocked(_actualInputLocked);

		m_routineCompleted = true;
	}
}
