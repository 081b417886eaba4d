/*
 * Lets the player rebind a generic joystick, matching either a button or an analog axis direction
 * to each text slot. RefreshPage stores the controller, works out its first button KeyCode from
 * the ControllerID, and prints the current bindings. InitConfig clears the slots and starts a
 * half-second coroutine that records each axis's resting value. UpdateState does nothing until
 * that coroutine finishes. After that, each call binds at most one new button or axis push to the
 * next slot, with slot i editing INPUT_TYPE i. Buttons and axes share one used list of display
 * strings, and the profile is saved when the last slot is filled.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using XInputDotNetPure;
using Platform;

public class GenericJoystickConfigPage : MonoBehaviour{
	
	public tk2dTextMesh[] key;
	public tk2dTextMesh alreadyInUseWarn;
	
	private int m_curKeyIdx = 0;
	private bool m_isConfiguring = false;
	private bool m_isIdentifyingNeutralState = false;
	private IPlatformInput m_input;
	private KeyCode m_lastPressedKey = KeyCode.None;
	private string m_lastAxisInput = string.Empty;
	private float m_lastAxisDir = 0.0f;
	/// <summary>
	/// Holds the KeyCode of button 0 on this joystick. Button numbers are counted from it, and the
	/// scan accepts only the 20 codes starting there.
	/// </summary>
	private KeyCode m_baseBtn;
	private bool m_isFirst = false;
	private Array keyCodeValues = Enum.GetValues(typeof(KeyCode));
	private List<string> m_usedKeys = new List<string>(20);
	/// <summary>
	/// Stores the resting value per axis name. Entries are added by IdentifyNeutralState and never
	/// removed, so UpdateState can index all 20 axes of this controller once the coroutine has run.
	/// </summary>
	private Dictionary<string, float> m_neutralStates = new Dictionary<string, float>(20);
	
	public bool IsConfiguring
	{
		get{return m_isConfiguring;}
	}
	public void RefreshPage(IPlatformInput aInput)
	{
		m_isConfiguring = false;
		m_curKeyIdx = 0;
		m_input = aInput;

		// ControllerID 1, and any value outside 2 to 8, falls back to joystick 1.
		switch(m_input.ControllerID)
		{
			case 1:
			default:
				m_baseBtn = KeyCode.Joystick1Button0;
				break;
			case 2:
				m_baseBtn = KeyCode.Joystick2Button0;
				break;
			case 3:
				m_baseBtn = KeyCode.Joystick3Button0;
				break;
			case 4:
				m_baseBtn = KeyCode.Joystick4Button0;
				break;
			case 5:
				m_baseBtn = KeyCode.Joystick5Button0;
				break;
			case 6:
				m_baseBtn = KeyCode.Joystick6Button0;
				break;
			case 7:
				m_baseBtn = KeyCode.Joystick7Button0;
				break;
			case 8:
				m_baseBtn = KeyCode.Joystick8Button0;
				break;
		}
		
		for(int i = 0; i < key.Length; i++)
		{
			KeyCode kc = (KeyCode)m_input.GetKeyBinding((PlayerInput.INPUT_TYPE)i);
			string axis = string.Empty;
			float axisDir = 0.0f;
			
			// An axis binding is looked up only when no button is bound to this slot.
			if(kc == KeyCode.None)
				axis = m_input.GetAxisBinding((PlayerInput.INPUT_TYPE)i, out axisDir);
			
			if(axis == null && kc == KeyCode.None)
			{
				key[i].text = "-";
				key[i].Commit();
			}
			else
			{
				// For example, Joystick2Button3 with a base of Joystick2Button0 shows "botão 4".
				// An axis named "joystick 2 analog 7" with a positive direction shows its last
				// character and a sign, "Eixo 7 +".
				key[i].text = kc != KeyCode.None ?
								string.Format("botão {0}", (int)kc - (int)m_baseBtn + 1) :
								string.Format("Eixo {0} {1}", axis.Substring(axis.Length - 1), (axisDir > 0.0f) ? '+' : '-');
				key[i].Commit();
			}
		}

		alreadyInUseWarn.gameObject.SetActive(false);
	}
	
	public void InitConfig()
	{
		m_isConfiguring = true;
		m_isIdentifyingNeutralState = true;
		m_curKeyIdx = 0;
		m_isFirst = true;
		for(int i = 0; i < key.Length; i++)
		{
			key[i].text = string.Empty;
			key[i].Commit();
		}
		
		m_usedKeys.Clear();
		
		// UpdateState ignores input until this coroutine clears m_isIdentifyingNeutralState.
		StartCoroutine(IdentifyNeutralState());
	}
	
	public void UpdateState()
	{
		if(m_isConfiguring && !m_isIdentifyingNeutralState)
		{
			KeyCode curKey = KeyCode.None;
			string axisInput = string.Empty;
			float axisDir = 0.0f;
			
			// scan keys & joystick axes for user press
			for(int i = 0; i < keyCodeValues.Length; i++)
			{
				KeyCode key = (KeyCode)((int)keyCodeValues.GetValue(i));
				// Only this joystick's 20 button codes count, so presses on other joysticks or the
				// keyboard are ignored.
				if(key >= m_baseBtn && key < m_baseBtn + 20 && Input.GetKey(key))
				{
					curKey = key;
					break;
				}
			}
			
			// Axes are checked only when no button is held, so a button wins over an axis in the
			// same frame.
			if(curKey == KeyCode.None)
			{
				for(int i = 0; i < 20; i++)
				{
					float dir = Input.GetAxis(
									string.Format("joystick {0} analog {1}",
										m_input.ControllerID,
										i));
					
					// Movement is measured from the recorded resting value, so an axis whose
					// resting value is -1 registers as + once it reaches above -0.5.
					if(dir - m_neutralStates[string.Format("joystick {0} analog {1}", m_input.ControllerID, i)] > 0.5f)
					{
						axisInput = string.Format("joystick {0} analog {1}",
										m_input.ControllerID,
										i);
						axisDir =  1.0f;
						break;
					}
					else if(dir - m_neutralStates[string.Format("joystick {0} analog {1}", m_input.ControllerID, i)] < -0.5f)
					{
						axisInput = string.Format("joystick {0} analog {1}",
										m_input.ControllerID,
										i);
						axisDir = -1.0f;
						break;
					}
				}
			}
			
			// register a key or analog axis key if user presses one
			if(curKey != KeyCode.None &&
				curKey != m_lastPressedKey)
			{
				// A button already held on the first frame is only remembered. It cannot bind
				// until a different button is pressed.
				if(m_isFirst)
				{
					m_lastPressedKey = curKey;
					m_isFirst = false;
					return;
				}
				
				string keyStr = string.Format("botão {0}", (int)curKey - (int)m_baseBtn + 1);
				
				if(KeyUsed(keyStr))
				{
					alreadyInUseWarn.gameObject.SetActive(true);
					alreadyInUseWarn.text = "O '" + keyStr + "' JÁ FOI USADO";
					alreadyInUseWarn.Commit();
					m_lastPressedKey = curKey;
					// Clearing the axis memory lets an axis register again after any button event.
					m_lastAxisInput = string.Empty;
					m_lastAxisDir = 0.0f;
					return;
				}
				
				alreadyInUseWarn.gameObject.SetActive(false);
				key[m_curKeyIdx].text = keyStr;
				m_input.SetKeyBinding((PlayerInput.INPUT_TYPE)m_curKeyIdx, (int)curKey);
				m_curKeyIdx++;
				m_lastPressedKey = curKey;
				m_lastAxisInput = string.Empty;
				m_lastAxisDir = 0.0f;
				m_usedKeys.Add(keyStr);
								
				if(m_curKeyIdx >= key.Length)
				{
					m_isConfiguring = false;
					m_lastPressedKey = KeyCode.None;
					m_lastAxisInput = string.Empty;
					m_lastAxisDir = 0.0f;
					PlatformEnvironment.GetAppOwnerSaveData().SetToJoystickProfile(m_input);
				}
			}
			else if((axisDir != 0.0f && axisDir != m_lastAxisDir && axisInput != string.Empty) ||
				(axisInput != string.Empty && axisInput != m_lastAxisInput && axisDir != 0.0f))
			{
				// Unlike buttons, an axis push on the first frame is not skipped; it only clears
				// the flag and then binds.
				if(m_isFirst)
				{
					m_isFirst = false;
				}

				string axisStr = string.Format("Eixo {0} {1}", axisInput.Substring(axisInput.Length - 1), (axisDir > 0.0f) ? '+' : '-');
				
				if(KeyUsed(axisStr))
				{
					alreadyInUseWarn.gameObject.SetActive(true);
					alreadyInUseWarn.text = "O '" + axisStr + "' JÁ FOI USADO";
					alreadyInUseWarn.Commit();
					m_lastAxisInput = axisInput;
					m_lastAxisDir = axisDir;
					m_lastPressedKey = KeyCode.None;
					return;
				}
				
				alreadyInUseWarn.gameObject.SetActive(false);
				key[m_curKeyIdx].text = axisStr;
				m_input.SetAxisBinding((PlayerInput.INPUT_TYPE)m_curKeyIdx, axisInput, axisDir);
				m_curKeyIdx++;
				m_lastAxisInput = axisInput;
				m_lastAxisDir = axisDir;
				m_lastPressedKey = KeyCode.None;
				m_usedKeys.Add(axisStr);

				if(m_curKeyIdx >= key.Length)
				{
					m_isConfiguring = false;
					m_lastPressedKey = KeyCode.None;
					m_lastAxisInput = string.Empty;
					m_lastAxisDir = 0.0f;
					PlatformEnvironment.GetAppOwnerSaveData().SetToJoystickProfile(m_input);
				}
			}
			else if(m_isFirst)
			{
				m_isFirst = false;
			}
		}
	}
	
	bool KeyUsed(string aKey)
	{
		for(int i = 0; i < m_usedKeys.Count; i++)
		{
			if(m_usedKeys[i] == aKey)
				return true;
		}
		return false;
	}
	
	IEnumerator IdentifyNeutralState()
	{
		// Samples every axis once per frame for about half a second of Time.deltaTime. A stored
		// value is replaced only when a reading differs from it by more than 0.5, so small jitter
		// around 0 leaves it at 0.
		float testTime = 0.5f;
		
		while(testTime > 0.0f)
		{
			for(int i = 0; i < 20; i++)
			{
				string curAxis = string.Format("joystick {0} analog {1}", m_input.ControllerID, i);
				if(!m_neutralStates.ContainsKey(curAxis))
				{
					m_neutralStates.Add(curAxis, 0.0f);
				}
				
				float dir = Input.GetAxis(curAxis);
				
				if(Mathf.Abs(dir - m_neutralStates[curAxis]) > 0.5f)
				{
					m_neutralStates[curAxis] = dir;
				}
			}
			
			testTime -= Time.deltaTime;
			yield return null;
		}
		
		m_isIdentifyingNeutralState = false;
	}
}
