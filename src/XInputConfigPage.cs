/*
 * Lets the player rebind the face, shoulder, trigger and stick-click buttons of an XInput
 * controller, one sprite slot at a time. RefreshPage must run first: it stores the controller and
 * shows each current binding as a sprite. InitConfig hides the sprites and empties the used list.
 * UpdateState, polled while configuring, binds at most one newly pressed button per call. Slot i
 * edits PlayerInput.INPUT_TYPE value 4 + i, and once the last slot is filled the bindings are
 * saved to the owner's joystick profile.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using XInputDotNetPure;
using Platform;

public class XInputConfigPage : MonoBehaviour{
	
	public tk2dSprite[] keySprite;
	public tk2dTextMesh alreadyInUseWarn;
		
	private int m_curKeyIdx = 0;
	private bool m_isConfiguring = false;
	private bool m_isFirst = false;
	private XInputController m_input;
	/// <summary>
	/// Guide serves as the "no button" sentinel: the scan never reports it, so a value equal to it
	/// means nothing was pressed or the memory was reset.
	/// </summary>
	private XInputButton m_lastPressedKey = XInputButton.Guide;
	private Array keyCodeValues = Enum.GetValues(typeof(XInputButton));
	/// <summary>
	/// Duplicates are detected by sprite id, and each recognised button has its own id.
	/// </summary>
	private List<BtnSprite> m_usedKeys = new List<BtnSprite>(20);
	/// <summary>
	/// Each bindable button maps to a sprite id, and that enum value is written directly into
	/// spriteId.
	/// </summary>
	private enum BtnSprite
	{
		A = 6,
		B = 0,
		X = 8,
		Y = 1,
		RB = 5,
		RT = 17,
		LB = 18,
		LT = 16,
		RS = 11,
		LS = 3,
	}
	public bool IsConfiguring
	{
		get{return m_isConfiguring;}
	}
	public void RefreshPage(IPlatformInput aInput)
	{
		m_isConfiguring = false;
		m_curKeyIdx = 0;
		
		// The cast gives null for any other controller type, so this page needs an
		// XInputController.
		m_input = aInput as XInputController;
		for(int i = 0; i < keySprite.Length; i++)
		{
			PlayerInput.INPUT_TYPE curInput = (PlayerInput.INPUT_TYPE) (4 + i);
			XInputButton curKey = (XInputButton) m_input.GetKeyBinding(curInput);
			// B's sprite is the fallback, shown when the binding is Guide or a button the switch
			// does not list.
			BtnSprite sprText = BtnSprite.B;
			
			if (curKey != XInputButton.Guide)
				switch(curKey)
			{
					case XInputButton.A:
						sprText = BtnSprite.A;
					break;
					case XInputButton.B:
						sprText = BtnSprite.B;
					break;
					case XInputButton.X:
						sprText = BtnSprite.X;
					break;
					case XInputButton.Y:
						sprText = BtnSprite.Y;
					break;
					case XInputButton.RB:
						sprText = BtnSprite.RB;
					break;
					case XInputButton.LB:
						sprText = BtnSprite.LB;
					break;
					case XInputButton.RT:
						sprText = BtnSprite.RT;
					break;
					case XInputButton.LT:
						sprText = BtnSprite.LT;
					break;
					case XInputButton.LS:
						sprText = BtnSprite.LS;
					break;
					case XInputButton.RS:
						sprText = BtnSprite.RS;
					break;
			}
			keySprite[i].spriteId = (int)sprText;
		}

		alreadyInUseWarn.gameObject.SetActive(false);
	}
	
	public void InitConfig()
	{
		m_isConfiguring = true;
		m_curKeyIdx = 0;
		m_isFirst = true;
		for(int i = 0; i < keySprite.Length; i++)
		{
			keySprite[i].gameObject.SetActive(false);
		}
		
		m_usedKeys.Clear();
	}
	
	public void UpdateState()
	{
		if(m_isConfiguring)
		{
			XInputButton curKey = XInputButton.Guide;
			BtnSprite sprText = BtnSprite.B;
			string axisKeyStr = string.Empty;
			
			// scan buttons for user press
			for(int i = 0; i < keyCodeValues.Length; i++)
			{
				// Buttons are tested in Enum.GetValues order, and the first pressed one that is
				// not skipped wins.
				XInputButton key = (XInputButton)((int)keyCodeValues.GetValue(i));
				switch(key)
				{
				case XInputButton.DPadUp:
				case XInputButton.DPadDown:
				case XInputButton.DPadLeft:
				case XInputButton.DPadRight:
				case XInputButton.Start:
				case XInputButton.Back:
				case XInputButton.Guide:
					continue;
				}
				
				if(m_input.GetButtonState(key, m_input.GetGamePadState()) == XInputDotNetPure.ButtonState.Pressed)
				{
					curKey = key;
					break;
				}
			}
			
			// register a key if one is pressed
			if(curKey != XInputButton.Guide &&
				curKey != m_lastPressedKey)
			{
				// A button already held on the first frame is only remembered. The
				// m_lastPressedKey check keeps it from binding until a different button is
				// pressed.
				if(m_isFirst)
				{
					m_lastPressedKey = curKey;
					m_isFirst = false;
					return;
				}
				
				switch(curKey)
				{
					case XInputButton.A:
						sprText = BtnSprite.A;
					break;
					case XInputButton.B:
						sprText = BtnSprite.B;
					break;
					case XInputButton.X:
						sprText = BtnSprite.X;
					break;
					case XInputButton.Y:
						sprText = BtnSprite.Y;
					break;
					case XInputButton.RB:
						sprText = BtnSprite.RB;
					break;
					case XInputButton.LB:
						sprText = BtnSprite.LB;
					break;
					case XInputButton.RT:
						sprText = BtnSprite.RT;
					break;
					case XInputButton.LT:
						sprText = BtnSprite.LT;
					break;
					case XInputButton.LS:
						sprText = BtnSprite.LS;
					break;
					case XInputButton.RS:
						sprText = BtnSprite.RS;
					break;
				}
				
				// For a duplicate, the warning is shown and the button is remembered so that
				// holding it does not re-enter this branch. The slot does not advance.
				if(KeyUsed(sprText))
				{
					alreadyInUseWarn.gameObject.SetActive(true);
					alreadyInUseWarn.text = "ESSE BOTÃO JÁ FOI USADO";
					alreadyInUseWarn.Commit();
					m_lastPressedKey = curKey;
					return;
				}
				
				alreadyInUseWarn.gameObject.SetActive(false);
				keySprite[m_curKeyIdx].spriteId = (int)sprText;
				keySprite[m_curKeyIdx].gameObject.SetActive(true);
				// Uses the same 4 + index offset as RefreshPage: for example, slot 0 writes
				// INPUT_TYPE 4.
				PlayerInput.INPUT_TYPE binding = (PlayerInput.INPUT_TYPE)(4 + m_curKeyIdx);
				m_input.SetKeyBinding(binding, (int)curKey);
				m_curKeyIdx++;
				m_lastPressedKey = curKey;
				m_usedKeys.Add(sprText);
				// When every slot is filled, configuration ends, the sentinel is restored for the
				// next InitConfig, and the profile is saved.
				if(m_curKeyIdx >= keySprite.Length)
				{
					m_isConfiguring = false;
					m_lastPressedKey = XInputButton.Guide;
					PlatformEnvironment.GetAppOwnerSaveData().SetToJoystickProfile(m_input);
				}
			}
			else if(m_isFirst)
			{
				// If no new button is pressed on the first frame, the grace is dropped so the next
				// press binds at once.
				m_isFirst = false;
			}
		}
	}
	
	/// <summary>
	/// Runs a linear search over the sprite ids bound so far in this pass.
	/// </summary>
	bool KeyUsed(BtnSprite aKey)
	{
		for(int i = 0; i < m_usedKeys.Count; i++)
		{
			if(m_usedKeys[i] == aKey)
				return true;
		}
		return false;
	}
	
}
