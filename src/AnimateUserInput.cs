/*
 * Stands in for another UserInput, replacing live button readings with states set from code.
 * GeneratePress and GenerateRelease write a current-state table, and a coroutine started on the
 * given MonoBehaviour copies that table into a previous-state table once per frame. The Pressed,
 * Down and Release properties compare the two tables, so each reports an edge or a hold relative
 * to the last copy. The coroutine keeps looping only while the wrapped input reference is
 * non-null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class AnimateUserInput : UserInput
{
    /// <summary>
    /// Button states as of the last coroutine copy; every edge and hold check compares the current
    /// table against this one.
    /// </summary>
    private Dictionary<PlayerInput.INPUT_TYPE, bool> m_prevPressingState;
    private Dictionary<PlayerInput.INPUT_TYPE, bool> m_pressingState;
    /// <summary>
    /// Returned by GetOriginalInput; while it is non-null, UpdateKeyStates keeps copying states
    /// each frame.
    /// </summary>
    private UserInput m_originalInput;
    
    public AnimateUserInput(UserInput aOriginalInput, MonoBehaviour aUpdateStarter)
    {
        m_originalInput = aOriginalInput;

        // Both tables must hold the same keys, because the state getters index both and a button
        // absent from either throws KeyNotFoundException. Nine buttons are seeded here, all
        // released.
        m_pressingState = new Dictionary<PlayerInput.INPUT_TYPE, bool>(20);
        m_prevPressingState = new Dictionary<PlayerInput.INPUT_TYPE, bool>(20);
        m_pressingState[PlayerInput.INPUT_TYPE.DOWN] = false;
        m_pressingState[PlayerInput.INPUT_TYPE.UP] = false;
        m_pressingState[PlayerInput.INPUT_TYPE.LEFT] = false;
        m_pressingState[PlayerInput.INPUT_TYPE.RIGHT] = false;
        
        m_pressingState[PlayerInput.INPUT_TYPE.PUNCH] = false;
        m_pressingState[PlayerInput.INPUT_TYPE.JUMP] = false;
        m_pressingState[PlayerInput.INPUT_TYPE.KICK] = false;
        m_pressingState[PlayerInput.INPUT_TYPE.SPECIAL] = false;
        m_pressingState[PlayerInput.INPUT_TYPE.SUPER] = false;
        
        m_prevPressingState[PlayerInput.INPUT_TYPE.DOWN] = false;
        m_prevPressingState[PlayerInput.INPUT_TYPE.UP] = false;
        m_prevPressingState[PlayerInput.INPUT_TYPE.LEFT] = false;
        m_prevPressingState[PlayerInput.INPUT_TYPE.RIGHT] = false;
        
        m_prevPressingState[PlayerInput.INPUT_TYPE.PUNCH] = false;
        m_prevPressingState[PlayerInput.INPUT_TYPE.JUMP] = false;
        m_prevPressingState[PlayerInput.INPUT_TYPE.KICK] = false;
        m_prevPressingState[PlayerInput.INPUT_TYPE.SPECIAL] = false;
        m_prevPressingState[PlayerInput.INPUT_TYPE.SUPER] = false;


        // Without a starter object no coroutine runs, so the previous-state table stays all false:
        // a held button keeps reading as Pressed rather than Down, and Release never turns true.
        if (aUpdateStarter)
        {
            aUpdateStarter.StartCoroutine(UpdateKeyStates());
        }
    }

    // Passing true ends the key state update routine; only do so when this input is no longer used.
    public UserInput GetOriginalInput(bool aShouldStopUpdateRoutine)
    {
        var orInput = m_originalInput;
        if (aShouldStopUpdateRoutine)
        {
            m_originalInput = null;
        }
        return orInput;
    }
    
    private bool GetPressState(PlayerInput.INPUT_TYPE aBtn)
    {
        // Example: after GeneratePress(JUMP) the current state is true and the previous false, so
        // JumpPressed is true until the next copy; then both are true and JumpDown takes over.
        // GenerateRelease makes JumpRelease true for one copy, after which all three read false.
        return !m_prevPressingState[aBtn] && m_pressingState[aBtn];
    }

    private bool GetHeldState(PlayerInput.INPUT_TYPE aBtn)
    {
        return m_prevPressingState[aBtn] && m_pressingState[aBtn];
    }

    private bool GetReleaseState(PlayerInput.INPUT_TYPE aBtn)
    {
        return m_prevPressingState[aBtn] && !m_pressingState[aBtn];
    }


    public bool RightPressed { get { return GetPressState(PlayerInput.INPUT_TYPE.RIGHT); } }

    public bool RightDown { get { return GetHeldState(PlayerInput.INPUT_TYPE.RIGHT); } }

    public bool RightRelease { get { return GetReleaseState(PlayerInput.INPUT_TYPE.RIGHT); } }



    public bool LeftPressed { get { return GetPressState(PlayerInput.INPUT_TYPE.LEFT); } }

    public bool LeftDown { get { return GetHeldState(PlayerInput.INPUT_TYPE.LEFT); } }

    public bool LeftRelease { get { return GetReleaseState(PlayerInput.INPUT_TYPE.LEFT); } }



    public bool UpPressed { get { return GetPressState(PlayerInput.INPUT_TYPE.UP); } }

    public bool UpDown { get { return GetHeldState(PlayerInput.INPUT_TYPE.UP); } }

    public bool UpRelease { get { return GetReleaseState(PlayerInput.INPUT_TYPE.UP); } }



    public bool DownPressed { get { return GetPressState(PlayerInput.INPUT_TYPE.DOWN); } }

    public bool DownDown { get { return GetHeldState(PlayerInput.INPUT_TYPE.DOWN); } }

    public bool DownRelease { get { return GetReleaseState(PlayerInput.INPUT_TYPE.DOWN); } }

    //action buttons
    public bool PunchPressed { get { return GetPressState(PlayerInput.INPUT_TYPE.PUNCH); } }

    public bool PunchDown { get { return GetHeldState(PlayerInput.INPUT_TYPE.PUNCH); } }

    public bool PunchRelease { get { return GetReleaseState(PlayerInput.INPUT_TYPE.PUNCH); } }



    public bool KickPressed { get { return GetPressState(PlayerInput.INPUT_TYPE.KICK); } }

    public bool KickDown { get { return GetHeldState(PlayerInput.INPUT_TYPE.KICK); } }

    public bool KickRelease { get { return GetReleaseState(PlayerInput.INPUT_TYPE.KICK); } }



    public bool JumpPressed { get { return GetPressState(PlayerInput.INPUT_TYPE.JUMP); } }

    public bool JumpDown { get { return GetHeldState(PlayerInput.INPUT_TYPE.JUMP); } }

    public bool JumpRelease { get { return GetReleaseState(PlayerInput.INPUT_TYPE.JUMP); } }




    public bool SpecialPressed { get { return GetPressState(PlayerInput.INPUT_TYPE.SPECIAL); } }

    public bool SpecialDown { get { return GetHeldState(PlayerInput.INPUT_TYPE.SPECIAL); } }

    public bool SpecialRelease { get { return GetReleaseState(PlayerInput.INPUT_TYPE.SPECIAL); } }



    public bool SuperSpecialPressed { get { return GetPressState(PlayerInput.INPUT_TYPE.SUPER); } }

    public bool SuperSpecialDown { get { return GetHeldState(PlayerInput.INPUT_TYPE.SUPER); } }

    public bool SuperSpecialRelease { get { return GetReleaseState(PlayerInput.INPUT_TYPE.SUPER); } }
    #region "Animate setters"
    /// <summary>
    /// Changes only the current-state table, so the Pressed or Release edge shows at once and lasts
    /// until the coroutine's next copy.
    /// </summary>
    public void GeneratePress(PlayerInput.INPUT_TYPE aBtn)
    {
        m_pressingState[aBtn] = true;
    }

    public void GenerateRelease(PlayerInput.INPUT_TYPE aBtn)
    {
        m_pressingState[aBtn] = false;
    }
    #endregion

    private IEnumerator UpdateKeyStates()
    {
        // The first yield defers the first copy to the next frame, so a press generated in the
        // starting frame is still seen as Pressed during that frame.
        yield return null;
        while (m_originalInput != null)
        {
            foreach (var pair in m_pressingState)
            {
                // Writes only to the previous-state table, so enumerating the current-state table
                // is not disturbed; a key added by GeneratePress reaches the previous table here.
                m_prevPressingState[pair.Key] = m_pressingState[pair.Key];
            }
            yield return null;
        }
    }

    public void ResetAll()
    {
    }

}
