/*
 * Turns the platform's directional and GUI action/back inputs into one tracked key at a time, with
 * one-frame "pressed" flags and timed "repeat" flags for menu navigation. Update polls the master
 * input, or only the input given to SetExclusiveInput while one is set. While a key is held,
 * presses of other keys are ignored until it is released. The Pressed properties are true only in
 * the frame a press is detected. The Repeat properties turn true for one frame each time the hold
 * timer drops below zero.
 */
using UnityEngine;

public class GUIInputHelper : MonoBehaviour
{
    /// <summary>
    /// Time (in seconds) to wait until the first repeat event is fired.
    /// </summary>
    public float firstRepeatTime = 1.0f;

    /// <summary>
    /// Time (in seconds) to wait until the next repeat event is fired.
    /// </summary>
    public float nextRepeatTime  = 0.2f;

    /// <summary>
    /// SPECIAL is written while input is blocked or transitioning, which makes every Pressed and
    /// Repeat property read false.
    /// </summary>
    private PlayerInput.INPUT_TYPE  m_pressingKey;
	private bool                    m_isNewPress;
    private bool                    m_isPressing;
    /// <summary>
    /// Set to firstRepeatTime on a new press, counts down while the key is held, and is refilled
    /// with nextRepeatTime at the start of the frame after it went below zero.
    /// </summary>
    private float                   m_timeToRepeat;
    private Platform.MasterInput    m_masterInput;
    /// <summary>
    /// When non-null, this is the only input polled; null means the master input is queried.
    /// </summary>
    private Platform.IPlatformInput m_inputToListen;

    void Awake()
    {
        this.m_timeToRepeat = this.firstRepeatTime;
        this.m_isPressing   = false;
        this.m_isNewPress   = false;

        this.m_masterInput   = PlatformEnvironment.GetMasterInput();
        this.m_inputToListen = null;
    }
    
    void Update()
	{
        // m_isPressing is left as it was, so on the next unblocked frame the SPECIAL key falls to
        // the default case and ends the hold; a key held through a block must be pressed again.
        if (GUIState.IsAllInputBlocked)
        {
            this.m_pressingKey = PlayerInput.INPUT_TYPE.SPECIAL;
            return;
        }

        if (GUIState.IsTransitioning)
        {
            this.m_pressingKey = PlayerInput.INPUT_TYPE.SPECIAL;
            return;
        }

        // Only passed by ref to the master input queries; its value is never read here.
        Platform.IPlatformInput placeholder = null;
        this.m_masterInput.UpdatePressingInputs();

        // A negative timer means the last frame reported a repeat, so the next interval starts
        // now. With the defaults, after a press the first repeat comes once just over 1.0s has
        // passed, then one about every 0.2s.
        if (this.m_timeToRepeat < 0.0f)
            this.m_timeToRepeat = this.nextRepeatTime;

        // Cleared on every unblocked frame, so each Pressed property holds for one frame only.
        this.m_isNewPress = false;

        if (!this.m_isPressing)
        {
            // Checked in the order down, up, left, right, action, back; if several start in the
            // same frame, only the first in that order is tracked.
            if (this.m_inputToListen != null ? this.m_inputToListen.DownPressed : this.m_masterInput.DownPressed(ref placeholder))
            {
                this.m_timeToRepeat = this.firstRepeatTime;
                this.m_pressingKey  = PlayerInput.INPUT_TYPE.DOWN;
                this.m_isNewPress   = true;
                this.m_isPressing   = true;
            }
            else if (this.m_inputToListen != null ? this.m_inputToListen.UpPressed : this.m_masterInput.UpPressed(ref placeholder))
            {
                this.m_timeToRepeat = this.firstRepeatTime;
                this.m_pressingKey  = PlayerInput.INPUT_TYPE.UP;
                this.m_isNewPress   = true;
                this.m_isPressing   = true;
            }
            else if (this.m_inputToListen != null ? this.m_inputToListen.LeftPressed : this.m_masterInput.LeftPressed(ref placeholder))
            {
                this.m_timeToRepeat = this.firstRepeatTime;
                this.m_pressingKey  = PlayerInput.INPUT_TYPE.LEFT;
                this.m_isNewPress   = true;
                this.m_isPressing   = true;
            }
            else if (this.m_inputToListen != null ? this.m_inputToListen.RightPressed : this.m_masterInput.RightPressed(ref placeholder))
            {
                this.m_timeToRepeat = this.firstRepeatTime;
                this.m_pressingKey  = PlayerInput.INPUT_TYPE.RIGHT;
                this.m_isNewPress   = true;
                this.m_isPressing   = true;
            }
            else if (this.m_inputToListen != null ? this.m_inputToListen.GUIActionPress : this.m_masterInput.GUIActionPress(ref placeholder))
            {
                this.m_timeToRepeat = this.firstRepeatTime;
                this.m_pressingKey  = PlayerInput.INPUT_TYPE.GUIACTION;
                this.m_isNewPress   = true;
                this.m_isPressing   = true;
            }
            else if (this.m_inputToListen != null ? this.m_inputToListen.GUIBackPress : this.m_masterInput.GUIBackPress(ref placeholder))
            {
                this.m_timeToRepeat = this.firstRepeatTime;
                this.m_pressingKey  = PlayerInput.INPUT_TYPE.GUIBACK;
                this.m_isNewPress   = true;
                this.m_isPressing   = true;
            }
        }
        else
        {
		    // The timer may pass zero in the frame the key is released, but m_isPressing then
		    // turns false, so the Repeat properties still read false.
		    this.m_timeToRepeat -= Time.deltaTime;
			
            // The frame that ends a hold does not look for a new press, so the next key is picked
            // up one frame later at the earliest.
            switch (this.m_pressingKey)
            {
                case PlayerInput.INPUT_TYPE.DOWN:
                    if (this.m_inputToListen != null ? !this.m_inputToListen.DownDown : !this.m_masterInput.DownDown(ref placeholder))
                        this.m_isPressing = false;

                    break;

                case PlayerInput.INPUT_TYPE.UP:
                    if (this.m_inputToListen != null ? !this.m_inputToListen.UpDown : !this.m_masterInput.UpDown(ref placeholder))
                        this.m_isPressing = false;

                    break;

                case PlayerInput.INPUT_TYPE.LEFT:
                    if (this.m_inputToListen != null ? !this.m_inputToListen.LeftDown : !this.m_masterInput.LeftDown(ref placeholder))
                        this.m_isPressing = false;

                    break;

                case PlayerInput.INPUT_TYPE.RIGHT:
                    if (this.m_inputToListen != null ? !this.m_inputToListen.RightDown : !this.m_masterInput.RightDown(ref placeholder))
                        this.m_isPressing = false;

                    break;

                case PlayerInput.INPUT_TYPE.GUIACTION:
                    if (this.m_inputToListen != null ? !this.m_inputToListen.GUIActionHeld : !this.m_masterInput.GUIActionHeld(ref placeholder))
                        this.m_isPressing = false;

                    break;

                case PlayerInput.INPUT_TYPE.GUIBACK:
                    if (this.m_inputToListen != null ? !this.m_inputToListen.GUIBackHeld : !this.m_masterInput.GUIBackHeld(ref placeholder))
                        this.m_isPressing = false;

                    break;

                default:
                    this.m_isPressing = false;
                    break;
            }
        }
	}

    /// <summary>
    /// True only in the frame Update detected a new down press; holding the key does not keep it
    /// true.
    /// </summary>
    public bool DownPressed
    {
        get
        {
            if (this.m_isNewPress && (this.m_pressingKey == PlayerInput.INPUT_TYPE.DOWN))
                return true;

            return false;
        }
    }

    public bool UpPressed
    {
        get
        {
            if (this.m_isNewPress && (this.m_pressingKey == PlayerInput.INPUT_TYPE.UP))
                return true;

            return false;
        }
    }
	
    public bool LeftPressed
    {
        get
        {
            if (this.m_isNewPress && (this.m_pressingKey == PlayerInput.INPUT_TYPE.LEFT))
                return true;

            return false;
        }
    }

    public bool RightPressed
    {
        get
        {
            if (this.m_isNewPress && (this.m_pressingKey == PlayerInput.INPUT_TYPE.RIGHT))
                return true;

            return false;
        }
    }

	public bool GUIActionPressed
	{
		get
		{
			if(this.m_isNewPress && (this.m_pressingKey == PlayerInput.INPUT_TYPE.GUIACTION))
				return true;
			
			return false;
		}
	}

	public bool GUIBackPressed
	{
		get
		{
			if(this.m_isNewPress && (this.m_pressingKey == PlayerInput.INPUT_TYPE.GUIBACK))
				return true;
			
			return false;
		}
	}
    
    /// <summary>
    /// True for one frame per interval while down is held, because the next Update refills the
    /// timer once it is below zero.
    /// </summary>
    public bool DownRepeat
	{
		get
		{
			if(this.m_isPressing && (this.m_pressingKey == PlayerInput.INPUT_TYPE.DOWN) && (this.m_timeToRepeat < 0.0f))
				return true;
			
			return false;
		}
	}
	
    public bool UpRepeat
	{
		get
		{
        if (this.m_isPressing && (this.m_pressingKey == PlayerInput.INPUT_TYPE.UP) && (this.m_timeToRepeat < 0.0f))
				return true;
			
			return false;
		}
	}
	
    public bool LeftRepeat
	{
		get
		{
        if (this.m_isPressing && (this.m_pressingKey == PlayerInput.INPUT_TYPE.LEFT) && (this.m_timeToRepeat < 0.0f))
				return true;
			
			return false;
		}
	}
	
    public bool RightRepeat
	{
		get
		{
			if(this.m_isPressing && (this.m_pressingKey == PlayerInput.INPUT_TYPE.RIGHT) && (this.m_timeToRepeat < 0.0f))
				return true;
			
			return false;
		}
	}

	public bool GUIActionRepeat
	{
		get
		{
			if(this.m_isPressing && (this.m_pressingKey == PlayerInput.INPUT_TYPE.GUIACTION) && (this.m_timeToRepeat < 0.0f))
				return true;
			
			return false;
		}
	}

	public bool GUIBackRepeat
	{
		get
		{
			if(this.m_isPressing && (this.m_pressingKey == PlayerInput.INPUT_TYPE.GUIBACK) && (this.m_timeToRepeat < 0.0f))
				return true;
			
			return false;
		}
	}
    
    /// <summary>
    /// Passing null returns to the master input. Any current hold is kept, so its release is
    /// checked against the new source.
    /// </summary>
    public void SetExclusiveInput(Platform.IPlatformInput aInput)
    {
        this.m_inputToListen = aInput;
    }
}
