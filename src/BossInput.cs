/*
 * Exposes per-direction input flags (Pressed, Down, Release) read from whichever UserInput is
 * currently assigned, and returns false for every query while none is assigned. Start creates a
 * DummyPlayerInput and makes it both the write target and the read source. SetDummyInput replaces
 * both of these, while SetInput changes only what is read. When b_forceInput is on, Update copies
 * arrow-key transitions into the dummy, even if the dummy is no longer the source being read. This
 * class never sets those flags back to false itself; it only forwards ResetAll to the dummy.
 */
using UnityEngine;

public class BossInput : MonoBehaviour {

  /// <summary>
  /// Source that every direction property reads from; it is either the dummy or a UserInput passed
  /// to SetInput.
  /// </summary>
  private UserInput userInput_input;
  /// <summary>
  /// Object that Update writes keyboard events into; it stays the write target after SetInput
  /// points userInput_input elsewhere.
  /// </summary>
  private DummyPlayerInput input_dummy;

  public bool b_forceInput;

  /// <summary>
  /// Each direction property follows this pattern: forward to the active source, or return false
  /// when none is set, as before Start runs.
  /// </summary>
  public bool RightPressed{
    get{
      if(userInput_input != null){
        return userInput_input.RightPressed;
      }
			return false;
		}
  }

  public bool RightDown{
    get{
      if(userInput_input != null){
        return userInput_input.RightDown;
      }
			return false;
		}
  }

  public bool RightRelease{
		get{
			if(userInput_input != null){
        return userInput_input.RightRelease;
			}
			return false;
		}
  }
  
  public bool LeftPressed{
    get{
      if(userInput_input != null){
        return userInput_input.LeftPressed;
      }
			return false;
		}
  }

  public bool LeftDown{
    get{
      if(userInput_input != null){
        return userInput_input.LeftDown;
      }
			return false;
		}
  }

  public bool LeftRelease{
		get{
			if(userInput_input != null){
        return userInput_input.LeftRelease;
			}
			return false;
		}
  }

  public bool UpPressed{
    get{
      if(userInput_input != null){
        return userInput_input.UpPressed;
      }
			return false;
		}
  }

  public bool UpDown{
    get{
      if(userInput_input != null){
        return userInput_input.UpDown;
      }
			return false;
		}
  }

  public bool UpRelease{
		get{
			if(userInput_input != null){
        return userInput_input.UpRelease;
			}
			return false;
		}
  }

  public bool DownPressed{
    get{
      if(userInput_input != null){
        return userInput_input.DownPressed;
      }
			return false;
		}
  }

  public bool DownDown{
    get{
      if(userInput_input != null){
        return userInput_input.DownDown;
      }
			return false;
		}
  }

  public bool DownRelease{
		get{
			if(userInput_input != null){
        return userInput_input.DownRelease;
			}
			return false;
		}
  }

  // Use this for initialization
  private void Start () {
	  // Both fields point at the same new instance, so by default the properties read exactly what
	  // Update writes.
	  input_dummy = new DummyPlayerInput();
    userInput_input = input_dummy;
  }
  
  // Update is called once per frame
  private void Update () {
    if(!b_forceInput){
     return; 
    }
    // Only the Pressed and Release flags are written, never Down. The else-if means that if one
    // frame reports both key down and key up, only the press is recorded.
    if(Input.GetKeyDown(KeyCode.UpArrow)){
      input_dummy.UpPressed = true;
    } else if(Input.GetKeyUp(KeyCode.UpArrow)){
      input_dummy.UpRelease = true;
    }
    if(Input.GetKeyDown(KeyCode.DownArrow)){
      input_dummy.DownPressed = true;
    } else if(Input.GetKeyUp(KeyCode.DownArrow)){
      input_dummy.DownRelease = true;
    }
    if(Input.GetKeyDown(KeyCode.LeftArrow)){
      input_dummy.LeftPressed = true;
    } else if(Input.GetKeyUp(KeyCode.LeftArrow)){
      input_dummy.LeftRelease = true;
    }
    if(Input.GetKeyDown(KeyCode.RightArrow)){
      input_dummy.RightPressed = true;
    } else if(Input.GetKeyUp(KeyCode.RightArrow)){
      input_dummy.RightRelease = true;
    }
  }

  public void ResetAll(){
    // Covers calls made before Start has created the dummy.
    if(input_dummy == null){
      return; 
    }
    input_dummy.ResetAll();
  }

  public DummyPlayerInput GetDummyInput(){
    return input_dummy;
  }

  public void SetDummyInput(DummyPlayerInput input){
    // A null argument is ignored and the current dummy is kept; otherwise the new dummy becomes
    // both the write target and the read source.
    if(input == null){
      return; 
    }
    input_dummy = input;
    userInput_input = input_dummy;
  }

  /// <summary>
  /// Changes only what the properties read; Update keeps writing to input_dummy.
  /// </summary>
  public void SetInput(UserInput input){
    if(input == null){
      return; 
    }
    userInput_input = input;
  }

}
