/*
 * Lets the player rebind the face, shoulder, trigger and stick-click buttons of a DualShock 4
 * controller, one slot at a time, and shows each binding as a sprite. RefreshPage must run first:
 * it stores the controller and draws the current bindings. InitConfig then hides the sprites and
 * empties the used list. UpdateState, polled while configuring, binds at most one newly pressed
 * button per call to the next slot. Slot i edits PlayerInput.INPUT_TYPE value 4 + i, and when the
 * last sprite slot is filled the bindings are saved to the owner's joystick profile.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using DS4InputManaged;
using Platform;

public class DualShockConfigPage : MonoBehaviour{
	
	public tk2dSprite[] keySprite;
	public tk2dTextMesh alreadyInUseWarn;
	
	private int m_curKeyIdx = 0;
	private bool m_isConfiguring = false;
	private bool m_isFirst = false;
	private DualShock4Controller m_input;
	/// <summary>
	/// PSButton serves as the "no button" sentinel: the scan never reports it, so a value equal to
	/// it means nothing was pressed or the memory was reset.
	/// </summary>
	private DualShockButton m_lastPressedKey = DualShockButton.PSButton;
	private Array keyCodeValues = Enum.GetValues(typeof(DualShockButton));
	/// <summary>
	/// Holds the sprite ids bound during the current pass, so a duplicate button is found by
	/// comparing sprite ids, one per recognised button.
	/// </summary>
	private List<BtnSprite> m_usedKeys = new List<BtnSprite>(20);
	/// <summary>
	/// Each bindable button maps to a sprite id, and that enum value is written directly into
	/// spriteId.
	/// </summary>
	private enum BtnSprite
	{
		Cross = 38,
		Circle = 46,
		Square = 41,
		Triangle = 56,
		R1 = 43,
		R2 = 55,
		L1 = 45,
		L2 = 52,
		R3 = 50,
		L3 = 42,
	}
	public bool IsConfiguring
	{
		get{return m_isConfiguring;}
	}
	public void RefreshPage(IPlatformInput aInput)
	{
		m_isConfiguring = false;
		m_curKeyIdx = 0;
		
		// The cast gives null for any other controller type, so this page works only when handed a
		// DualShock4Controller.
		m_input = aInput as DualShock4Controller;
		for(int i = 0; i < keySprite.Length; i++)
		{
			PlayerInput.INPUT_TYPE curInput = (PlayerInput.INPUT_TYPE) (4 + i);
			DualShockButton curKey = (DualShockButton) m_input.GetKeyBinding(curInput);
			// Stays 0 when the binding is PSButton or a button the switch does not list, and 0 is
			// then used as the sprite id.
			BtnSprite sprText = 0;
			
			if (curKey != DualShockButton.PSButton)
				switch(curKey)
			{
					case DualShockButton.Circle:
						sprText = BtnSprite.Circle;
					break;
					case DualShockButton.Square:
						sprText = BtnSprite.Square;
					break;
					case DualShockButton.Cross:
						sprText = BtnSprite.Cross;
					break;
					case DualShockButton.Triangle:
						sprText = BtnSprite.Triangle;
					break;
					case DualShockButton.R1:
						sprText = BtnSprite.R1;
					break;
					case DualShockButton.L1:
						sprText = BtnSprite.L1;
					break;
					case DualShockButton.R2:
						sprText = BtnSprite.R2;
					break;
					case DualShockButton.L2:
						sprText = BtnSprite.L2;
					break;
					case DualShockButton.L3:
						sprText = BtnSprite.L3;
					break;
					case DualShockButton.R3:
						sprText = BtnSprite.R3;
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
			DualShockButton curKey = DualShockButton.PSButton;
			BtnSprite sprText = 0;
			string axisKeyStr = string.Empty;
			
			// scan buttons for user press
			for(int i = 0; i < keyCodeValues.Length; i++)
			{
				// Buttons are tested in Enum.GetValues order, so when several are held the first
				// non-skipped pressed one wins.
				DualShockButton key = (DualShockButton)((int)keyCodeValues.GetValue(i));
				switch(key)
				{
				case DualShockButton.DPadUp:
				case DualShockButton.DPadDown:
				case DualShockButton.DPadLeft:
				case DualShockButton.DPadRight:
				case DualShockButton.Start:
				case DualShockButton.Select:
				case DualShockButton.PSButton:
					continue;
				}
				
				if(m_input.GetButtonState(key, m_input.GetGamePadState()) == DS4InputManaged.ButtonState.Pressed)
				{
					curKey = key;
					break;
				}
			}
			
			// register a key if one is pressed
			if(curKey != DualShockButton.PSButton &&
				curKey != m_lastPressedKey)
			{
				// On the first frame after InitConfig, a button that is already held is only
				// remembered, not bound. The m_lastPressedKey check above then keeps it from
				// binding until a different button is pressed.
				if(m_isFirst)
				{
					m_lastPressedKey = curKey;
					m_isFirst = false;
					return;
				}

						switch (curKey) {
						case DualShockButton.Circle:
								sprText = BtnSprite.Circle;
								break;
						case DualShockButton.Square:
								sprText = BtnSprite.Square;
								break;
						case DualShockButton.Cross:
								sprText = BtnSprite.Cross;
								break;
						case DualShockButton.Triangle:
								sprText = BtnSprite.Triangle;
								break;
						case DualShockButton.R1:
								sprText = BtnSprite.R1;
								break;
						case DualShockButton.L1:
								sprText = BtnSprite.L1;
								break;
						case DualShockButton.R2:
								sprText = BtnSprite.R2;
								break;
						case DualShockButton.L2:
								sprText = BtnSprite.L2;
								break;
						case DualShockButton.R3:
								sprText = BtnSprite.R3;
								break;
						case DualShockButton.L3:
								sprText = BtnSprite.L3;
								break;
						}
						
						// For a duplicate, the warning is shown and the button is remembered as
						// the last press so that holding it does not re-enter this branch. The
						// slot index does not advance.
						if (KeyUsed (sprText))
						{
				alreadyInUseWarn.gameObject.SetActive(true);
				alreadyInUseWarn.text = "ESSE BOTÃO JÁ FOI USADO";
				alreadyInUseWarn.Commit();
				m_lastPressedKey = curKey;
				return;
			}
			
			alreadyInUseWarn.gameObject.SetActive(false);
						keySprite [m_curKeyIdx].spriteId = (int)sprText;
				keySprite [m_curKeyIdx].gameObject.SetActive (true);
						// Uses the same 4 + index offset as RefreshPage: for example, m_curKeyIdx
						// 2 writes INPUT_TYPE 6, which sprite 2 later reads back.
						PlayerInput.INPUT_TYPE binding = (PlayerInput.INPUT_TYPE)(4 + m_curKeyIdx);
						m_input.SetKeyBinding (binding, (int)curKey);
						m_curKeyIdx++;
						m_lastPressedKey = curKey;
						m_usedKeys.Add (sprText);
						// Once every sprite slot is filled, configuration ends and the sentinel is
						// restored so the next InitConfig starts with no remembered press. The
						// profile is then saved.
						if (m_curKeyIdx >= keySprite.Length) {
								m_isConfiguring = false;
								m_lastPressedKey = DualShockButton.PSButton;
								PlatformEnvironment.GetAppOwnerSaveData ().SetToJoystickProfile (m_input);
					}
			}
			else if(m_isFirst)
			{
				// If nothing new is pressed on the first frame, the first-frame grace is dropped
				// so the next press binds at once.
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
