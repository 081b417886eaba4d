/*
 * Runs a controls menu that steps through the connected input devices and shows the config page
 * that fits the current one. Awake fetches the device list and the master input once, Init resets
 * to the first device, and each UpdateState call either hands control to a page that reports
 * IsConfiguring or runs the menu's own three-position selector. A page is picked by checking for
 * KeyboardInput first, then GenericJoystickInput, then InputStyle XInput or DualShock. A device
 * that matches none of these leaves the page visibility as it was. Device switching and
 * configuring are refused while any page is configuring.
 */
using UnityEngine;
using System.Collections.Generic;
using Platform;

public class ControlsGUI : MonoBehaviour 
{
	public tk2dTextMesh inputTitle;
	public KeyboardConfigPage 		kbdPage;
	public GenericJoystickConfigPage 	joyPage;
	public XInputConfigPage 			xinputPage; 
	public DualShockConfigPage 		dualShockPage;
	
	public GUIButtonDispatcher backBtn;
	public GUIButtonDispatcher configureBtn;
	
	public GameObject arrowSelector;
	
	/// <summary>
	/// Fetched once in Awake and never refetched here. Init and the profile handlers index it
	/// directly, so it must hold at least one device.
	/// </summary>
	private List<IPlatformInput> m_inputsList;
	/// <summary>
	/// Index into m_inputsList. It wraps in both directions.
	/// </summary>
	private int m_curListIdx = 0;
	
	private MasterInput m_masterInput;
	
	/// <summary>
	/// Selector position: 0 is the device arrow row, 1 is the configure button and 2 is the back
	/// button.
	/// </summary>
	private int m_curSelectedItem = 0;
	
	void Awake()
	{
		m_inputsList = PlatformEnvironment.GetConnectedControllerList();
		m_masterInput = PlatformEnvironment.GetMasterInput();
		m_masterInput.GenerateCommonKeyInputEvents(true);
	}
	
	public void Init()
	{
		m_curListIdx = 0;
		m_curSelectedItem = 0;
		// Init always restarts at device 0. An empty list throws here.
		inputTitle.text = m_inputsList[m_curListIdx].DisplayName;
		inputTitle.Commit();
		
		// The type checks run before the InputStyle checks, so a keyboard or generic joystick is
		// never routed by its InputStyle.
		if(m_inputsList[m_curListIdx] is KeyboardInput)
		{
			kbdPage.gameObject.SetActive(true);
			joyPage.gameObject.SetActive(false);
			xinputPage.gameObject.SetActive(false);
			dualShockPage.gameObject.SetActive(false);
			kbdPage.RefreshPage(m_inputsList[m_curListIdx]);
			
		}
		else if(m_inputsList[m_curListIdx] is GenericJoystickInput)
		{
			kbdPage.gameObject.SetActive(false);
			joyPage.gameObject.SetActive(true);
			xinputPage.gameObject.SetActive(false);
			dualShockPage.gameObject.SetActive(false);
			joyPage.RefreshPage(m_inputsList[m_curListIdx]);
		}
		else if(m_inputsList[m_curListIdx].InputStyle == ButtonStyle.XInput)
		{
			kbdPage.gameObject.SetActive(false);
			joyPage.gameObject.SetActive(false);
			xinputPage.gameObject.SetActive(true);
			dualShockPage.gameObject.SetActive(false);
			xinputPage.RefreshPage(m_inputsList[m_curListIdx]);
		}
		else if(m_inputsList[m_curListIdx].InputStyle == ButtonStyle.DualShock)
		{
			kbdPage.gameObject.SetActive(false);
			joyPage.gameObject.SetActive(false);
			xinputPage.gameObject.SetActive(false);
			dualShockPage.gameObject.SetActive(true);
			dualShockPage.RefreshPage(m_inputsList[m_curListIdx]);
		}
			
		// Matches m_curSelectedItem being 0: only the device arrow is highlighted.
		configureBtn.selectorElement.SetActive(false);
		backBtn.selectorElement.SetActive(false);
		arrowSelector.SetActive(true);
		
	}
	
	public void UpdateState()
	{
		// Returning before the hiding below leaves buttons and selectors exactly as the last call
		// set them.
		if(GUIState.IsAllInputBlocked)
			return;
		
		// Everything is hidden first, and only the menu branch turns it back on. While a page is
		// configuring, the menu's buttons and highlights stay hidden.
		configureBtn.gameObject.SetActive(false);
		backBtn.gameObject.SetActive(false);
		configureBtn.selectorElement.SetActive(false);
		backBtn.selectorElement.SetActive(false);
		arrowSelector.SetActive(false);
		
		if(kbdPage.IsConfiguring)
		{
			kbdPage.UpdateState();
		}
		else if(joyPage.IsConfiguring)
		{
			joyPage.UpdateState();
		}
		else if(xinputPage.IsConfiguring)
		{
			xinputPage.UpdateState();
		}
		else if(dualShockPage.IsConfiguring)
		{
			dualShockPage.UpdateState();
		}
		else
		{
			IPlatformInput triggerdInput = null;
			
			configureBtn.gameObject.SetActive(true);
			backBtn.gameObject.SetActive(true);
			// The else-if chain handles at most one input per call. Vertical moves win over back,
			// and back wins over left, right and action.
			if(m_masterInput.DownPressed(ref triggerdInput))
			{
				// Both vertical directions only swap between the arrow row and the button row.
				// Entering the button row always lands on configure. For example, from back (2),
				// Down gives 0 and Down again gives 1.
				m_curSelectedItem = (m_curSelectedItem == 0)? 1 : 0; 
				AudioPlayerMenus.Instance.PlayButtonSfx();
			}
			else if(m_masterInput.UpPressed(ref triggerdInput))
			{
				m_curSelectedItem = (m_curSelectedItem >= 1)? 0 : 1; 
				AudioPlayerMenus.Instance.PlayButtonSfx();
			}
			else if(m_masterInput.GUIBackPress(ref triggerdInput))
			{
				// Back triggers the back button whatever item is selected.
				backBtn.SimulateClick();
			}
			else
			{
				switch(m_curSelectedItem)
				{
				case 0:
					if(m_masterInput.LeftPressed(ref triggerdInput))
					{
						OnPrevInputProfileBtn();
					}
					else if(m_masterInput.RightPressed(ref triggerdInput))
					{
						OnNextInputProfileBtn();
					}
					break;
				case 1:
				case 2:
					// With two buttons on the row, Left and Right both just swap between 1 and 2.
					if(m_masterInput.RightPressed(ref triggerdInput))
					{
						m_curSelectedItem = (m_curSelectedItem == 1)? 2 : 1; 
						AudioPlayerMenus.Instance.PlayButtonSfx();
					}
					else if(m_masterInput.LeftPressed(ref triggerdInput))
					{
						m_curSelectedItem = (m_curSelectedItem == 2)? 1 : 2; 
						AudioPlayerMenus.Instance.PlayButtonSfx();
					}
					else if(m_masterInput.GUIActionPress(ref triggerdInput))
					{
						if(m_curSelectedItem == 1)
						{
							configureBtn.SimulateClick();
						}
						else if(m_curSelectedItem == 2)
						{
							backBtn.SimulateClick();
						}
					}
					break;
				}
			}
			
			// Highlights are set after the input is handled, so they show this call's selection.
			arrowSelector.SetActive(m_curSelectedItem == 0);
			configureBtn.selectorElement.SetActive(m_curSelectedItem == 1);
			backBtn.selectorElement.SetActive(m_curSelectedItem == 2);
		}
	}
	
	private void OnNextInputProfileBtn()
	{
		if(kbdPage.IsConfiguring || joyPage.IsConfiguring ||
			xinputPage.IsConfiguring || dualShockPage.IsConfiguring)
			return;
		
		// Wraps forward. With 3 devices, index 2 goes to 0.
		m_curListIdx = (m_curListIdx + 1) % m_inputsList.Count;
		inputTitle.text = m_inputsList[m_curListIdx].DisplayName;
		inputTitle.Commit();
		
		if(m_inputsList[m_curListIdx] is KeyboardInput)
		{
			kbdPage.gameObject.SetActive(true);
			joyPage.gameObject.SetActive(false);
			xinputPage.gameObject.SetActive(false);
			dualShockPage.gameObject.SetActive(false);
			kbdPage.RefreshPage(m_inputsList[m_curListIdx]);
		}
		else if(m_inputsList[m_curListIdx] is GenericJoystickInput)
		{
			kbdPage.gameObject.SetActive(false);
			joyPage.gameObject.SetActive(true);
			xinputPage.gameObject.SetActive(false);
			dualShockPage.gameObject.SetActive(false);
			joyPage.RefreshPage(m_inputsList[m_curListIdx]);
		}
		else if(m_inputsList[m_curListIdx].InputStyle == ButtonStyle.XInput)
		{
			kbdPage.gameObject.SetActive(false);
			joyPage.gameObject.SetActive(false);
			xinputPage.gameObject.SetActive(true);
			dualShockPage.gameObject.SetActive(false);
			xinputPage.RefreshPage(m_inputsList[m_curListIdx]);
		}
		else if(m_inputsList[m_curListIdx].InputStyle == ButtonStyle.DualShock)
		{
			kbdPage.gameObject.SetActive(false);
			joyPage.gameObject.SetActive(false);
			xinputPage.gameObject.SetActive(false);
			dualShockPage.gameObject.SetActive(true);
			dualShockPage.RefreshPage(m_inputsList[m_curListIdx]);
		}
		// The sound plays even when the new device matched no page.
		AudioPlayerMenus.Instance.PlayButtonSfx();
		
	}
	
	private void OnPrevInputProfileBtn()
	{
		if(kbdPage.IsConfiguring || joyPage.IsConfiguring ||
			xinputPage.IsConfiguring || dualShockPage.IsConfiguring)
			return;
		// Wraps backward. With 3 devices, index 0 goes to 2.
		m_curListIdx = (m_curListIdx - 1 >= 0)? m_curListIdx - 1 : m_inputsList.Count - 1;
		inputTitle.text = m_inputsList[m_curListIdx].DisplayName;
		inputTitle.Commit();
		
		if(m_inputsList[m_curListIdx] is KeyboardInput)
		{
			kbdPage.gameObject.SetActive(true);
			joyPage.gameObject.SetActive(false);
			xinputPage.gameObject.SetActive(false);
			dualShockPage.gameObject.SetActive(false);
			kbdPage.RefreshPage(m_inputsList[m_curListIdx]);
		}
		else if(m_inputsList[m_curListIdx] is GenericJoystickInput)
		{
			kbdPage.gameObject.SetActive(false);
			joyPage.gameObject.SetActive(true);
			xinputPage.gameObject.SetActive(false);
			dualShockPage.gameObject.SetActive(false);
			joyPage.RefreshPage(m_inputsList[m_curListIdx]);
		}
		else if(m_inputsList[m_curListIdx].InputStyle == ButtonStyle.XInput)
		{
			kbdPage.gameObject.SetActive(false);
			joyPage.gameObject.SetActive(false);
			xinputPage.gameObject.SetActive(true);
			dualShockPage.gameObject.SetActive(false);
			xinputPage.RefreshPage(m_inputsList[m_curListIdx]);
		}
		else if(m_inputsList[m_curListIdx].InputStyle == ButtonStyle.DualShock)
		{
			kbdPage.gameObject.SetActive(false);
			joyPage.gameObject.SetActive(false);
			xinputPage.gameObject.SetActive(false);
			dualShockPage.gameObject.SetActive(true);
			dualShockPage.RefreshPage(m_inputsList[m_curListIdx]);
		}
		
		AudioPlayerMenus.Instance.PlayButtonSfx();
		
	}
	
	/// <summary>
	/// Starts configuration on the page for the current device, using the same type-then-style
	/// order as Init. It does nothing while any page is already configuring.
	/// </summary>
	private void OnConfigureBtn()
	{
		if(kbdPage.IsConfiguring || joyPage.IsConfiguring ||
			xinputPage.IsConfiguring || dualShockPage.IsConfiguring)
			return;
		
		AudioPlayerMenus.Instance.PlaySelectedSfx();
		if(m_inputsList[m_curListIdx] is KeyboardInput)
		{
			kbdPage.InitConfig();
		}
		else if(m_inputsList[m_curListIdx] is GenericJoystickInput)
		{
			joyPage.InitConfig();
		}
		else if(m_inputsList[m_curListIdx].InputStyle == ButtonStyle.XInput)
		{
			xinputPage.InitConfig();
		}
		else if(m_inputsList[m_curListIdx].InputStyle == ButtonStyle.DualShock)
		{
			dualShockPage.InitConfig();
		}
	}
}
