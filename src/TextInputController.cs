/*
 * Wraps a tk2d text input and reports focus changes and confirm presses to a target object through
 * SendMessage, using the configured method names. Update compares the field's focus with the value
 * seen last frame and sends the click or exit message once per change. While the field is focused
 * and no virtual keyboard is used, it watches the master input for a start or GUI action press. On
 * such a press it drops focus and sends the enter/escape message.
 */
using UnityEngine;

public class TextInputController : MonoBehaviour {
	[Header("Properties")]
	public tk2dUITextInput textInput;
	
	[Header("Dispatch Methods")]
	public GameObject target;
	public string onEnterEscapeMethod;
	public string onClickMethod;
	public string onExitMethod;
	
	private bool isFocusedInternal;
    private Platform.MasterInput masterInput;
	
	public bool IsFocus {
		get { return textInput.IsFocus; }
	}
	
	public void SetFocus(bool aFocus) {
		// Gaining focus is delayed 0.1 seconds through Invoke; losing focus takes effect at once.
		if(aFocus) Invoke("ActivateFocus", 0.1f);
		else textInput.SetFocus(false);
	}
	
	private void ActivateFocus() {
		textInput.SetFocus(true);
        // masterInput is assigned when focus is activated, or on first focused Update.
        masterInput = PlatformEnvironment.GetMasterInput();
	}
	
	void Update () {
        Platform.IPlatformInput platformInput = null;
		// isFocusedInternal holds last frame's focus, so each message is sent only on a
		// transition.
		if(IsFocus != isFocusedInternal){

			bool focus = IsFocus;			
			if(focus) {
				// Plays through AudioPlayerMenus.Instance, which must exist when the field gains
				// focus.
				AudioPlayerMenus.Instance.PlayButtonSfx();
				if(target != null && !string.IsNullOrEmpty(onClickMethod))
					target.SendMessage(onClickMethod);
			}else if(target != null && !string.IsNullOrEmpty(onExitMethod)) {
				target.SendMessage(onExitMethod);
			}
			
			isFocusedInternal = IsFocus;
		}
		
        if (IsFocus && PlatformEnvironment.ShouldUseVirtualKeyboard == false)
        {
            if (masterInput == null) masterInput = PlatformEnvironment.GetMasterInput();
            // A start press counts only while GUI input is not globally blocked; a GUI action
            // press always counts. platformInput is set by whichever check succeeded.
            if ((!GUIState.IsAllInputBlocked && masterInput.StartPress(ref platformInput)) ||
                masterInput.GUIActionPress(ref platformInput))
            {
                // A GUI action press from keyboard input leaves the field focused. Any other press
                // closes it.
                if (platformInput.GUIActionPress == false || platformInput is Platform.KeyboardInput == false)
                {
                    SetFocus(false);
                    if (target != null && !string.IsNullOrEmpty(onEnterEscapeMethod))
                        target.SendMessage(onEnterEscapeMethod);
                }
            }
		}
	}
	
	/// <summary>
	/// True only on the frame V goes down while Command (macOS player) or Control (other platforms)
	/// is held.
	/// </summary>
	private bool UsedPasteKey() {
        if (Application.platform == RuntimePlatform.OSXPlayer) {
            return (Input.GetKey(KeyCode.LeftCommand) || Input.GetKey(KeyCode.RightCommand)) && Input.GetKeyDown(KeyCode.V);
        } else {
            return (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl)) && Input.GetKeyDown(KeyCode.V);
        }
	}
}
