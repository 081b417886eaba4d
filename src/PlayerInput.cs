/*
 * Wraps a UserInput source behind per-button properties and keeps a short, time-limited cache of
 * recent presses for run and sequence checks. Each Update picks the active source: the animation
 * dummy when animation input is on, otherwise the online dummy when online input is on, otherwise
 * the original user input. Every direction and button property returns false while the source is
 * null or input is locked, and directions swap up/down and left/right when controls are inverted.
 * UpdatePlayerInputs, called from outside, records presses into the cache, sets MakeRun and ages
 * the cache so that one oldest entry drops after each quiet period.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerInput : MonoBehaviour 
{
	#region public variables

	[Header("Input Cache Controll")]
	public int i_directionalCacheLenght = 10;
	/// <summary>
	/// Seconds without a new press before the oldest entry is dropped; each recorded press restarts
	/// the countdown.
	/// </summary>
	public float f_timeToClearAllCache = 0.6f;

	[Header("Player Controller")]
	public NormalPlayerController controller_playerController;

	#endregion

	#region private variables

	private UserInput userInput_input;
	private UserInput userInput_originalUserInput;
	/// <summary>
	/// Dummy sources for online and animation-driven input, created by their getters on first use
	/// and reused after that.
	/// </summary>
	private DummyPlayerInput onlineInputs_input;

	private DummyPlayerInput animInput_animInput;

	/// <summary>
	/// Oldest press sits at index 0, newest at the end.
	/// </summary>
	private List<INPUT_TYPE> list_inputCache;
	private float f_currentTimeToClearAllCache;
	private bool b_onlineInputs;
	private bool b_animInputs;
	private bool b_invertControls;

	/// <summary>
	/// While true, every direction and button property reads false, so UpdateInputs also records
	/// nothing.
	/// </summary>
	public bool b_inputLocked;

	private bool b_makeRunAction;

	private bool b_blockDown;
	private bool b_blockPressed;

	#endregion


	#region public properties

	/// <summary>
	/// With controls inverted, RightPressed, RightDown and RightRelease report the left key, and
	/// the other directions swap the same way; punch, kick, jump and special are never swapped.
	/// </summary>
	public bool RightPressed
	{
		get
		{
			if(userInput_input != null && !b_inputLocked)
			{
				if(!b_invertControls)
					return userInput_input.RightPressed;
				else return userInput_input.LeftPressed;
			}

			return false;
		}
	}

	public bool RightDown
	{
		get
		{
			if(userInput_input != null && !b_inputLocked)
			{
				if(!b_invertControls)
					return userInput_input.RightDown;
				else return userInput_input.LeftDown;
			}

			return false;
		}
	}

	public bool RightRelease
	{
		get
		{
			if(userInput_input != null && !b_inputLocked)
			{
				if(!b_invertControls)
					return userInput_input.RightRelease;
				else return userInput_input.LeftRelease;
			}

			return false;
		}
	}

	public bool LeftPressed
	{
		get
		{
			if(userInput_input != null && !b_inputLocked)
			{
				if(!b_invertControls)
					return userInput_input.LeftPressed;
				else return userInput_input.RightPressed;
			}

			return false;
		}
	}

	public bool LeftDown
	{
		get
		{
			if(userInput_input != null && !b_inputLocked)
			{
				if(!b_invertControls)
					return userInput_input.LeftDown;
				else return userInput_input.RightDown;
			}

			return false;
		}
	}

	public bool LeftRelease
	{
		get
		{
			if(userInput_input != null && !b_inputLocked)
			{
				if(!b_invertControls)
					return userInput_input.LeftRelease;
				else return userInput_input.RightRelease;
			}

			return false;
		}
	}

	public bool UpPressed
	{
		get
		{
			if(userInput_input != null && !b_inputLocked)
			{
				if(!b_invertControls)
					return userInput_input.UpPressed;
				else return userInput_input.DownPressed;
			}

			return false;
		}
	}

	public bool UpDown
	{
		get
		{
			if(userInput_input != null && !b_inputLocked)
			{
				if(!b_invertControls)
					return userInput_input.UpDown;
				else return userInput_input.DownDown;
			}

			return false;
		}
	}

	public bool UpRelease
	{
		get
		{
			if(userInput_input != null && !b_inputLocked)
			{
				if(!b_invertControls)
					return userInput_input.UpRelease;
				else return userInput_input.DownRelease;
			}

			return false;
		}
	}

	public bool DownPressed
	{
		get
		{
			if(userInput_input != null && !b_inputLocked)
			{
				if(!b_invertControls)
					return userInput_input.DownPressed;
				else return userInput_input.UpPressed;
			}

			return false;
		}
	}

	public bool DownDown
	{
		get
		{
			if(userInput_input != null && !b_inputLocked)
			{
				if(!b_invertControls)
					return userInput_input.DownDown;
				else return userInput_input.UpDown;
			}

			return false;
		}
	}

	public bool DownRelease
	{
		get
		{
			if(userInput_input != null && !b_inputLocked)
			{
				if(!b_invertControls)
					return userInput_input.DownRelease;
				else return userInput_input.UpRelease;
			}

			return false;
		}
	}


	public bool PunchPressed
	{
		get 
			{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.PunchPressed;
				}

				return false;
			}
	}

	public bool PunchDown
	{
		get 
			{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.PunchDown;
				}

				return false;
			}
	}

	public bool PunchRelease
	{
		get 
			{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.PunchRelease;
				}

				return false;
			}
	}

	public bool KickPressed
	{
		get 
			{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.KickPressed;
				}

				return false;
			}
	}

	public bool KickDown
	{
		get 
			{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.KickDown;
				}

				return false;
			}
	}

	public bool KickRelease
	{
		get 
			{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.KickRelease;
				}

				return false;
			}
	}

	public bool JumpPressed
	{
		get 
			{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.JumpPressed;
				}

				return false;
			}
	}

	public bool JumpDown
	{
		get 
			{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.JumpDown;
				}

				return false;
			}
	}

	public bool JumpRelease
	{
		get 
			{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.JumpRelease;
				}

				return false;
			}
	}

	/// <summary>
	/// UpdateInputs does not record SuperSpecial into the cache, so no sequence check sees it.
	/// </summary>
	public bool SuperSpecialPressed
	{
		get 
		{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.SuperSpecialPressed;
				}

				return false;
			}
	}

	public bool SuperSpecialDown
	{
		get 
		{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.SuperSpecialDown;
				}

				return false;
			}
	}

	public bool SuperSpecialRelease
	{
		get 
		{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.SuperSpecialRelease;
				}

				return false;
			}
	}

	public bool SpecialPressed
	{
		get 
			{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.SpecialPressed;
				}

				return false;
			}
	}

	public bool SpecialDown
	{
		get 
			{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.SpecialDown;
				}

				return false;
			}
	}

	public bool SpecialRelease
	{
		get 
			{
				if(userInput_input != null && !b_inputLocked)
				{
					return userInput_input.SpecialRelease;
				}

				return false;
			}
	}

	/// <summary>
	/// Recomputed from the cache on each UpdateInputs call.
	/// </summary>
	public bool MakeRun
	{
		get{return b_makeRunAction;}
		protected set{b_makeRunAction = value;}
	}

	/// <summary>
	/// UpdateInputs sets both block flags back to false on every call.
	/// </summary>
	public bool BlockDown
	{
		get{return b_blockDown;}
		protected set{b_blockDown = value;}
	}

	public bool BlockPressed
	{
		get{return b_blockPressed;}
		protected set{b_blockPressed = value;}
	}

	#endregion

	#region monobehaviour

	/// <summary>
	/// Pre-sizes the cache; AddInput and RemoveInput also create it if they run before Start.
	/// </summary>
	void Start () 
	{
		list_inputCache = new List<INPUT_TYPE>(i_directionalCacheLenght);
	}

	#endregion

	#region public methods

	public void SetOriginalUserInput(UserInput aInput)
	{
		userInput_originalUserInput = aInput;
	}

	public void SetUserInput(UserInput aInput)
	{
		userInput_originalUserInput = aInput;
	}

	public UserInput GetCurrentUserInput()
	{
		return userInput_input;
	}

	/// <summary>
	/// Presses are recorded only in local play or while animation input drives the player; with
	/// online input alone the cache changes only through SetInputList, ClearAllInputCash or the
	/// timer.
	/// </summary>
	public void UpdatePlayerInputs()
	{
		if(!b_onlineInputs || b_animInputs)
			UpdateInputs();
	}

	#endregion


	#region private methods

	/// <summary>
	/// Presses are appended in a fixed order, up, down, left, right, punch, kick, jump, special, so
	/// two presses in the same frame land in that order.
	/// </summary>
	private void UpdateInputs()
	{
		if(UpPressed)
		{
			AddInput(INPUT_TYPE.UP);
			f_currentTimeToClearAllCache = f_timeToClearAllCache;
		}

		if(DownPressed)
		{
			AddInput(INPUT_TYPE.DOWN);
			f_currentTimeToClearAllCache = f_timeToClearAllCache;
		}

		if(LeftPressed)
		{
			AddInput(INPUT_TYPE.LEFT);
			f_currentTimeToClearAllCache = f_timeToClearAllCache;
		}

		if(RightPressed)
		{
			AddInput(INPUT_TYPE.RIGHT);
			f_currentTimeToClearAllCache = f_timeToClearAllCache;
		}

		if(PunchPressed)
		{
			AddInput(INPUT_TYPE.PUNCH);
			f_currentTimeToClearAllCache = f_timeToClearAllCache;
		}

		if(KickPressed)
		{
			AddInput(INPUT_TYPE.KICK);
			f_currentTimeToClearAllCache = f_timeToClearAllCache;
		}

		if(JumpPressed)
		{
			AddInput(INPUT_TYPE.JUMP);
			f_currentTimeToClearAllCache = f_timeToClearAllCache;
		}

		if(SpecialPressed)
		{
			AddInput(INPUT_TYPE.SPECIAL);
			f_currentTimeToClearAllCache = f_timeToClearAllCache;
		}

		BlockPressed = false;
		BlockDown = false;

		MakeRun = CheckRunInputs();

		// The clear timer does not count down while the controller reports a combo in action or
		// when no controller is set, so the cache does not age during a combo.
		if(controller_playerController != null && !controller_playerController.GetComboInAction())
			f_currentTimeToClearAllCache -= Time.deltaTime;

		// Expiry drops only the oldest entry and restarts the timer; with 0.6 s and three entries,
		// about 1.8 s without presses empties the cache.
		if(f_currentTimeToClearAllCache <= 0)
		{
			RemoveInput(false);
			f_currentTimeToClearAllCache = f_timeToClearAllCache;
		}
	}

	/// <summary>
	/// Runs every frame, so a change made through EnableOnlineInputs or EnableAnimationInput takes
	/// effect at the next Update.
	/// </summary>
	private void Update()
	{
		if(b_animInputs)
		{
			userInput_input = GetAnimateUserInput();
		}
		else if(b_onlineInputs)
		{
			userInput_input = GetOnlineInputs();
		}
		else
		{
			userInput_input = userInput_originalUserInput;
		}
	}

	/// <summary>
	/// GetInputCacheInInt returns the integer values of these members, so reordering them changes
	/// what those integers mean.
	/// </summary>
	public enum INPUT_TYPE
	{
		UP,
		DOWN,
		LEFT,
		RIGHT,
		PUNCH,
		KICK,
		JUMP,
		SUPER,
		SPECIAL,
		START,
		GUIACTION,
		GUIBACK
	}

	/// <summary>
	/// True when the last two cached entries are the same horizontal direction: [PUNCH, RIGHT,
	/// RIGHT] is a run, while [RIGHT, LEFT] and [LEFT, PUNCH] are not.
	/// </summary>
	public bool CheckRunInputs()
	{
		if(list_inputCache == null)
			return false;

		if(list_inputCache.Count < 2)
			return false;

		bool validLastInput = false;

		switch(list_inputCache[list_inputCache.Count - 1])
		{
			case INPUT_TYPE.LEFT:
			case INPUT_TYPE.RIGHT:
				validLastInput = true;
				break;
		}

		if(!validLastInput)
			return false;

		if(list_inputCache[list_inputCache.Count - 1] == list_inputCache[list_inputCache.Count - 2])
			return true;
		else return false;
	}

	/// <summary>
	/// Compares inputs against the tail of the cache: with a cache of [UP, DOWN, PUNCH], [DOWN,
	/// PUNCH] matches and [UP, PUNCH] does not; an empty sequence, or one longer than the cache,
	/// never matches.
	/// </summary>
	public bool CheckValidSequence(List<INPUT_TYPE> inputs)
	{
		if(inputs == null || list_inputCache == null)
			return false;

		if(inputs.Count == 0 || inputs.Count > list_inputCache.Count)
			return false;

		int i = 0;
		for(int c = list_inputCache.Count - inputs.Count; c < list_inputCache.Count; c++)
		{
			if(list_inputCache[c] != inputs[i])
				return false;

			i++;
		}

		return true;
	}

	public void ClearAllInputCash()
	{
		RemoveInput(true);
	}

	/// <summary>
	/// Add input in the list of inputs
	/// </summary>
	/// <param name="inputType">Input type.</param>
	protected void AddInput(INPUT_TYPE inputType)
	{
		if(list_inputCache == null)
			list_inputCache = new List<INPUT_TYPE>(i_directionalCacheLenght);

		// Evicts from the front until there is room, so at capacity 10 an eleventh press removes
		// the oldest; the Count > 0 guard ends the loop on an empty list.
		while(list_inputCache.Count > 0 && list_inputCache.Count >= i_directionalCacheLenght)
		{
			list_inputCache.RemoveAt(0);
		}

		list_inputCache.Add(inputType);
	}

	/// <summary>
	/// Removes the oldest input, or all inputs, from the list of inputs
	/// </summary>
	protected void RemoveInput(bool removeAll)
	{
		// Creating the list here lets ClearAllInputCash and the timer work even before Start.
		if(list_inputCache == null)
			list_inputCache = new List<INPUT_TYPE>(i_directionalCacheLenght);

		if(removeAll)
		{
			list_inputCache.Clear();
		}
		else if(list_inputCache.Count > 0)
		{
			list_inputCache.RemoveAt(0);
		}
	}

	public void InputLocked(bool locked)
	{
		b_inputLocked = locked;
	}

	public void InvertControls(bool invert)
	{
		b_invertControls = invert;
	}

	public bool GetInvertedControls()
	{
		return b_invertControls;
	}

	/// <summary>
	/// Only the one-frame pressed and release flags of the online dummy are cleared; held Down
	/// states are kept, so a held button carries into the next frame.
	/// </summary>
	public void ClearInputOnlineFrameStates()
	{
		if(onlineInputs_input == null)
			return ;
		
		onlineInputs_input.RightPressed = false;
		onlineInputs_input.RightRelease = false;

		onlineInputs_input.LeftPressed = false; 
		onlineInputs_input.LeftRelease = false; 

		onlineInputs_input.UpPressed = false;
		onlineInputs_input.UpRelease = false;

		onlineInputs_input.DownPressed = false;
		onlineInputs_input.DownRelease = false;

		onlineInputs_input.PunchPressed = false; 
		onlineInputs_input.PunchRelease = false; 

		onlineInputs_input.KickPressed = false; 
		onlineInputs_input.KickRelease = false; 

		onlineInputs_input.JumpPressed = false; 
		onlineInputs_input.JumpRelease = false; 

		onlineInputs_input.SpecialPressed = false; 
		onlineInputs_input.SpecialRelease = false; 
	}

	/// <summary>
	/// Returns the live list, not a copy, so a caller that edits it changes the cache.
	/// </summary>
	public List<INPUT_TYPE> GetInputCache()
	{
		return this.list_inputCache;
	}

	/// <summary>
	/// Reads the cache directly, so Start or an earlier add must already have created it.
	/// </summary>
	public List<int> GetInputCacheInInt()
	{
		List<int> list_result = new List<int>();
		for(int c = 0; c < list_inputCache.Count; c++)
		{
			list_result.Add((int)list_inputCache[c]);
		}
		return list_result;
	}

	/// <summary>
	/// Trims the caller's own list from the front until it is below capacity, then copies it: 12
	/// entries at capacity 10 leave the newest 9.
	/// </summary>
	public void SetInputList(List<INPUT_TYPE> inputs)
	{
		if(inputs == null)
			return ;

		while(inputs.Count > 0 && inputs.Count >= i_directionalCacheLenght)
		{
			inputs.RemoveAt(0);
		}

		list_inputCache = new List<INPUT_TYPE>(inputs);
	}

	public void EnableOnlineInputs(bool enable)
	{
		b_onlineInputs = enable;
	}

	public bool OnlineInput()
	{
		return b_onlineInputs;
	}

	public void EnableAnimationInput(bool enable)
	{
		b_animInputs = enable;
	}

	public bool AnimationInput()
	{
		return b_animInputs;
	}

	/// <summary>
	/// Update installs this dummy as the source while online input is enabled, and
	/// ClearInputOnlineFrameStates resets its frame flags.
	/// </summary>
	public DummyPlayerInput GetOnlineInputs()
	{
		if(this.onlineInputs_input == null)
		{
			this.onlineInputs_input = new DummyPlayerInput ();
		}
		return this.onlineInputs_input;
	}

	public DummyPlayerInput GetAnimateUserInput()
	{
		if(this.animInput_animInput == null)
		{
			animInput_animInput = new DummyPlayerInput ();
		}
		return animInput_animInput; 
	}

	#endregion
}
