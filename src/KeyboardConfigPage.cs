/*
 * Lets one of two keyboard profiles (ControllerID 0 or 1) rebind each text slot to a keyboard key.
 * The keys of both profiles are kept in separate used lists so that the two players cannot share a
 * key. RefreshPage loads the other profile's keys, InitConfig clears only this profile's list, and
 * UpdateState binds one new key per call to slot INPUT_TYPE i. The profile is saved when every
 * slot is filled.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Platform;

public class KeyboardConfigPage : MonoBehaviour{
	
	public tk2dTextMesh[] key;
	public tk2dTextMesh alreadyInUseWarn;
	
	private int m_curKeyIdx = 0;
	private bool m_isConfiguring = false;
	private IPlatformInput m_input;
	private KeyCode m_lastPressedKey = KeyCode.None;
	private bool m_isFirst = false;
	private Array keyCodeValues = Enum.GetValues(typeof(KeyCode));
	/// <summary>
	/// The lists are indexed by ControllerID, so this page assumes the IDs are 0 and 1.
	/// </summary>
	private List<KeyCode>[] m_usedKeys = new List<KeyCode>[]{
		new List<KeyCode>(20),
		new List<KeyCode>(20)
	};
	
	public bool IsConfiguring
	{
		get{return m_isConfiguring;}
	}
	public void RefreshPage(IPlatformInput aInput)
	{
		m_isConfiguring = false;
		m_curKeyIdx = 0;
		
		m_input = aInput;
		for(int i = 0; i < key.Length; i++)
		{
			key[i].text = ((KeyCode)m_input.GetKeyBinding((PlayerInput.INPUT_TYPE)i)).ToString();
			key[i].Commit();
		}
		
		m_usedKeys[0].Clear();
		m_usedKeys[1].Clear();
		
		// The other profile is 1 when this one is 0, and 0 otherwise. Its current keys are loaded
		// so they count as used. The connected controller list must have entries at both indices.
		int otherID = (aInput.ControllerID == 0) ? 1 : 0;
		IPlatformInput otherInput = PlatformEnvironment.GetConnectedControllerList()[otherID];
		
		for(int i = 0; i < key.Length; i++)
		{
			m_usedKeys[otherID].Add((KeyCode)otherInput.GetKeyBinding((PlayerInput.INPUT_TYPE)i));
		}

		alreadyInUseWarn.gameObject.SetActive(false);
	}
	
	public void InitConfig()
	{
		m_isConfiguring = true;
		m_curKeyIdx = 0;
		m_isFirst = true;
		for(int i = 0; i < key.Length; i++)
		{
			key[i].text = string.Empty;
			key[i].Commit();
		}
		
		// Only this profile's keys are cleared, so the other profile's keys stay blocked.
		m_usedKeys[m_input.ControllerID].Clear();
	}
	
	public void UpdateState()
	{
		if(m_isConfiguring)
		{
			KeyCode curKey = KeyCode.None;
			
			// scan keys for user press
			for(int i = 0; i < keyCodeValues.Length; i++)
			{
				KeyCode key = (KeyCode)((int)keyCodeValues.GetValue(i));
				// Enum.GetValues returns values in ascending order, so the scan stops at the first
				// mouse code and tests only the codes between None and Mouse0.
				if(key > KeyCode.None && key < KeyCode.Mouse0 && Input.GetKey(key))
				{
					curKey = key;
					break;
				}
				else if(key >= KeyCode.Mouse0)
				{
					break;
				}
			}
			
			// register a key if one is pressed
			if(curKey != KeyCode.None &&
				curKey != m_lastPressedKey)
			{
				// A key already held on the first frame is only remembered. It cannot bind until a
				// different key is pressed.
				if(m_isFirst)
				{
					m_lastPressedKey = curKey;
					m_isFirst = false;
					return;
				}
				
				// Gives the index of the list holding the key. For example, a key bound by profile
				// 1 returns 1 and is shown to the player as #2.
				int keyUsedBy = KeyUsed(curKey);
				if(keyUsedBy != -1)
				{
					alreadyInUseWarn.gameObject.SetActive(true);
					alreadyInUseWarn.text = "TECLA '" + curKey.ToString() + "' JÁ FOI USADA EM TECLADO #" + (keyUsedBy + 1);
					alreadyInUseWarn.Commit();
					m_lastPressedKey = curKey;
					return;
				}
				
				alreadyInUseWarn.gameObject.SetActive(false);
				key[m_curKeyIdx].text = curKey.ToString();
				m_input.SetKeyBinding((PlayerInput.INPUT_TYPE)m_curKeyIdx, (int)curKey);
				m_curKeyIdx++;
				m_lastPressedKey = curKey;
				m_usedKeys[m_input.ControllerID].Add(curKey);
				if(m_curKeyIdx >= key.Length)
				{
					m_isConfiguring = false;
					m_lastPressedKey = KeyCode.None;
					PlatformEnvironment.GetAppOwnerSaveData().SetToJoystickProfile(m_input);
				}
			}
			else if(m_isFirst)
			{
				// If no new key is pressed on the first frame, the grace is dropped so the next
				// press binds at once.
				m_isFirst = false;
			}
		}
	}
	
	int KeyUsed(KeyCode aKey)
	{
		for(int a = 0; a < m_usedKeys.Length; a++)
		{
			for(int i = 0; i < m_usedKeys[a].Count; i++)
			{
				if(m_usedKeys[a][i] == aKey)
					return a;
			}
		}
		return -1;
	}
}
