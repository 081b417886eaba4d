using UnityEngine;
using System;

/// <summary>
/// Component that handles the logic of buttons, its events, animations and sounds.
/// </summary>
[RequireComponent(typeof(tk2dUIItem))]
public class GUIButtonDispatcher : MonoBehaviour 
{
    [Header("Properties")]

    // If true, the script will disable this button if the game detects a platform without touch GUI
    public bool disableOnNonTouchPlatform = true;

    // Time in seconds to wait until the first repeat event is fired
    public float firstRepeatTime = 1.0f;

    // Time in seconds to wait until another repeat event is fired after the first one occurred
	public float nextRepeatTime  = 0.2f;
    
    // If false, the script will hide this->selectorElement in Awake() stage, otherwise you may
    // need to do this manually
    public bool disableHideSelectorOnInit = false;

    public GameObject selectorElement;

    public GameObject upStateElement;

    public GameObject downStateElement;

    [Header("Repeat Properties")]

    // Whether or not this button should send "Repeat" events to this->target while it's being pressed.
    public bool generateRepeatEvents = false;
	
    [Header("Dispatch Methods")]
    // Object which will receive the function calls.
    public GameObject target;

    // Function name that should be called on this->target if OnBtnDown() is called
    public string onDownMethod;

    // Function name that should be called on this->target if OnBtnUp() is called
    public string onUpMethod;

    // Function name that should be called on this->target if OnBtnClick() is called
    public string onClickMethod;

    // Function name that should be called on this->target if OnBtnRelease() is called
    public string onReleaseMethod;

    // Function name that should be called on this->target while we're pressing this button (and
    // this->generateRepeatEvents is enabled)
    public string onRepeatMethod;	
	

      ///<summary>
      /// Disables this button's collider if the game is being run on a platform without touch GUI.
      ///Disables this->selectorElement.
      ///</summary>
    private void Awake()
	{
		this.m_uiItem = this.GetComponent<tk2dUIItem>();
        
        // The collider is turned off, so a button meant only for touch screens cannot be hit on
        // other platforms. Update also turns the whole component off in that case.
        if (this.disableOnNonTouchPlatform)
        {
            if (!PlatformEnvironment.SupportsTouchGUI)
                this.GetComponent<Collider>().enabled = false;
        }
        
        if (this.selectorElement != null)
            if (!this.disableHideSelectorOnInit)
                this.selectorElement.SetActive(false);
        
		// Both state elements must be assigned for the visual swap to happen. With only one
		// assigned, neither is changed here or on down/up.
		if(this.upStateElement != null && this.downStateElement != null)
		{
			this.upStateElement.SetActive(true);
			this.downStateElement.SetActive(false);
		}
	}
	
	private void Update ()
	{
        if (this.disableOnNonTouchPlatform && !PlatformEnvironment.SupportsTouchGUI)
        {
            this.enabled = false;
            return;
        }

        if (GUIState.IsAllInputBlocked)
            return;
        
        if (GUIState.IsTransitioning)
            return;
        
        // Repeats are only counted while tk2dUIItem reports the button as pressed. Example: with
        // firstRepeatTime 1.0 and nextRepeatTime 0.2, holding the button for 1.5 s gives repeats
        // at about 1.0, 1.2 and 1.4 s.
        if ((this.generateRepeatEvents) && (this.target != null) && (!string.IsNullOrEmpty(this.onRepeatMethod)))
            if (this.m_uiItem.IsPressed)
        {
			// m_timeToRepeat is only reset to firstRepeatTime inside OnBtnDown, and only when an
			// onDownMethod is set. Without one, it keeps whatever value the last press left.
			this.m_timeToRepeat -= Time.deltaTime;
			if(this.m_timeToRepeat < 0.0f)
			{
				// SendMessage requires a receiver by default, so a method name with no matching
				// receiver on target raises an error.
				this.target.SendMessage(this.onRepeatMethod);
				this.m_timeToRepeat = this.nextRepeatTime;
			}
        }
	}

    /// <summary>
    /// Sends this->onDownMethod message to this->target, if they're not null/empty.
    /// Changes graphical state if there are element references.
    /// </summary>
    public void OnBtnDown()
    {
        // Every event is dropped while input is locked or a fade is running. This also leaves the
        // up/down visuals unchanged.
        if (GUIState.IsAllInputBlocked)
            return;

        if (GUIState.IsTransitioning)
            return;
        
        if((this.target != null) && !string.IsNullOrEmpty(this.onDownMethod))
		{
			this.target.SendMessage(this.onDownMethod);
			this.m_timeToRepeat = this.firstRepeatTime;
		}
        
		if (this.downStateElement != null && this.upStateElement != null)
		{
			this.downStateElement.SetActive(true);
			this.upStateElement.SetActive(false);
		}
	}
	
    /// <summary>
    /// Sends this->onUpMethod message to this->target, if they're not null/empty.
    /// Changes graphical state if there are element references.
    /// </summary>
	public void OnBtnUp()
	{
        if (GUIState.IsAllInputBlocked)
            return;

        if (GUIState.IsTransitioning)
            return;

		if((this.target != null) && !string.IsNullOrEmpty(this.onUpMethod))
			this.target.SendMessage(this.onUpMethod);

		if (this.downStateElement != null && this.upStateElement != null)
		{
			this.downStateElement.SetActive(false);
			this.upStateElement.SetActive(true);
		}
	}

    /// <summary>
    /// Sends this->onClickMethod message to this->target, if they're not null/empty.
    /// </summary>
    public void OnBtnClick()
    {
        if (GUIState.IsAllInputBlocked)
            return;

        if (GUIState.IsTransitioning)
            return;

        if ((this.target != null) && (!string.IsNullOrEmpty(this.onClickMethod)))
            this.target.SendMessage(this.onClickMethod);
    }

    /// <summary>
    /// Sends this->onReleaseMethod message to this->target, if they're not null/empty.
    /// </summary>
    public void OnBtnRelease()
    {
        if (GUIState.IsAllInputBlocked)
            return;

        if (GUIState.IsTransitioning)
            return;

        if ((this.target != null) && (!string.IsNullOrEmpty(this.onReleaseMethod)))
            this.target.SendMessage(this.onReleaseMethod);
    }

    /// <summary>
    /// Simulates a click event by calling tk2dUIItem::SimulateClick()
    /// </summary>
    public void SimulateClick()
    {
        if (GUIState.IsAllInputBlocked)
            return;

        if (GUIState.IsTransitioning)
            return;
        
        // This goes through tk2dUIItem, so the click should come back through the normal event
        // path rather than calling OnBtnClick directly.
        this.m_uiItem.SimulateClick();
    }
	
	private tk2dUIItem m_uiItem;
	private float      m_timeToRepeat;
	
}
