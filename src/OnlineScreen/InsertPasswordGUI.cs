/*
 * Runs the password prompt shown before joining a locked room, with three selectable items: the
 * password field, the confirm button and the back button. UpdateState turns directional and action
 * input into moves between them, and SetSelection keeps exactly one selector visible. OnActivate
 * clears the typed text each time and, except on mobile, selects the field. Confirm compares the
 * normalized entry with m_roomData's password, so m_roomData must be set before then.
 */
using UnityEngine;
using UnityEngine.UI;

namespace OnlineScreen
{
	public class InsertPasswordGUI : MonoBehaviour
	{
		public Data m_roomData;
		
		[SerializeField]
		TextInputController m_passwordInput;
		[SerializeField]
		tk2dBaseSprite m_passwordSelector;

		[SerializeField]
		[Header("Titles")]
		Transform m_nonVersusTitle;
		[SerializeField]
		Transform m_versusTitle;

		[Header("Buttons")]
		[SerializeField]
		GUIButtonDispatcher m_confirmBtn;
		[SerializeField]
		GUIButtonDispatcher m_backBtn;

		[Header("Platform Layout")]
		public GameObject mobileLayout;
		public GameObject standardLayout;

		[Header("Button Styles")]
		public GameObject dualShockStyleButtons;
		public GameObject xbox360StyleButtons;
		public GameObject xboxOneStyleButtons;
		public GameObject genericStyleButtons;

		/// <summary>
		/// Stays null until the first SetSelection; on mobile, OnActivate never sets it, so the
		/// navigation branches match nothing until a selection is made.
		/// </summary>
		MonoBehaviour m_selection;

		bool IsOnTextInput
		{
			get
			{
				// Navigation is suspended only while the field is both selected and focused.
				return (m_selection == m_passwordInput && m_passwordInput.IsFocus);
			}
		}

		public void Initialize()
		{
			m_nonVersusTitle.gameObject.SetActive(!LobbyGUI.Instance.m_controller.IsVersus);
			m_versusTitle.gameObject.SetActive(LobbyGUI.Instance.m_controller.IsVersus);

            if (Application.isMobilePlatform)
            {
                mobileLayout.SetActive(true);
                standardLayout.SetActive(false);
            }

            dualShockStyleButtons.SetActive(false);
			xbox360StyleButtons.SetActive(false);
			xboxOneStyleButtons.SetActive(false);
			genericStyleButtons.SetActive(false);
			
			if (Application.platform == RuntimePlatform.PS4 ||
				Application.platform == RuntimePlatform.PS3 ||
				Application.platform == RuntimePlatform.PSP2)
			{
				dualShockStyleButtons.SetActive(true);
			}
			else if (Application.platform == RuntimePlatform.XboxOne)
			{
				xboxOneStyleButtons.SetActive(true);
			}
			else
			{
				genericStyleButtons.SetActive(true);
			}

		}

		public void OnActivate()
		{
			if (!Application.isMobilePlatform)
				SetSelection(m_passwordInput);
			
			//Reset password input everytime its open
			m_passwordInput.textInput.Text = string.Empty;
		}

		public void UpdateState()
		{
			LobbyGUI.Instance.m_input.UpdatePressingInputs();
			Platform.IPlatformInput tmp = null;

			if (GUIState.IsAllInputBlocked || LobbyGUI.Instance.IsOnPopup || IsOnTextInput)
			{
				// do proper input once a pop-up closes
				return;
			}

			// Up and down behave the same: either button jumps back to the field, and the field
			// always moves to confirm, never to back.
			if (LobbyGUI.Instance.m_input.UpPressed(ref tmp) || LobbyGUI.Instance.m_input.DownPressed(ref tmp))
			{
				if(m_selection == m_backBtn || m_selection == m_confirmBtn)
				{
					AudioPlayerMenus.Instance.PlayButtonSfx();
					SetSelection(m_passwordInput);
				}else if(m_selection == m_passwordInput)
				{
					AudioPlayerMenus.Instance.PlayButtonSfx();
					SetSelection(m_confirmBtn);
				}
			}
			else if (LobbyGUI.Instance.m_input.RightPressed(ref tmp) || LobbyGUI.Instance.m_input.LeftPressed(ref tmp))
			{
				if(m_selection == m_backBtn)
				{
					AudioPlayerMenus.Instance.PlayButtonSfx();
					SetSelection(m_confirmBtn);
				}else if(m_selection == m_confirmBtn)
				{
					AudioPlayerMenus.Instance.PlayButtonSfx();
					SetSelection(m_backBtn);
				}
			}
			else if (LobbyGUI.Instance.m_input.GUIActionPress(ref tmp))
			{
				if (m_confirmBtn == m_selection)
				{
					m_confirmBtn.SimulateClick();
				}else if(m_backBtn == m_selection)
				{
					m_backBtn.SimulateClick();
				}else if(m_passwordInput == m_selection)
				{
					m_passwordInput.SetFocus(true);
				}
			}
			else if (LobbyGUI.Instance.m_input.GUIBackPress(ref tmp))
			{
				OnInsertPasswordBackBtn();
			}

		}

		void SetSelection(MonoBehaviour aMonoBehaviour)
		{
			// The old selector is hidden before the new one is shown; when the item is unchanged,
			// nothing is toggled.
			if (m_selection != aMonoBehaviour)
			{
				if (m_selection != null)
				{
					SetSelectorActive(false, m_selection);	
				}
				
				SetSelectorActive(true,aMonoBehaviour);
			}
			m_selection = aMonoBehaviour;
		}
		
		/// <summary>
		/// Maps an item to its selector object; an item that is none of the three resolves to null
		/// and is ignored.
		/// </summary>
		void SetSelectorActive(bool aValue, MonoBehaviour aNewSelectedValue)
		{
			GameObject tmp = null;

			if (m_confirmBtn == aNewSelectedValue)
			{
				tmp = m_confirmBtn.selectorElement;
			}
			else if (m_backBtn == aNewSelectedValue)
			{
				tmp = m_backBtn.selectorElement;
			}
			else if (m_passwordInput == aNewSelectedValue)
			{
				tmp = m_passwordSelector.gameObject;
			}

			if (tmp != null)
			{
				tmp.SetActive(aValue);
			}
		}

		
		void OnInsertPasswordConfirmBtn()
		{
			if (GUIState.IsAllInputBlocked)
			{
				return;
			}	
			AudioPlayerMenus.Instance.PlaySelectedSfx();

			// The field's selector is hidden before the check, so it ends up off whether the
			// password matches or not.
			m_passwordSelector.gameObject.SetActive(false);
			// Example: typed " abc " becomes "ABC", which matches only if m_password is exactly
			// "ABC", because the stored value is compared as-is with ==.
			if (m_passwordInput.textInput.Text != null && 
				m_passwordInput.textInput.Text.ToUpperInvariant().Trim() == m_roomData.m_password)
			{
				LobbyGUI.Instance.EnterInGame(m_roomData);
			}else{
				LobbyGUI.Instance.OpenErrorPopup(PhotonManager.ErrorType.PasswordIncorrect);
			}

		}

		void OnInsertPasswordBackBtn()
		{
			if (GUIState.IsAllInputBlocked)
			{
				return;
			}
			AudioPlayerMenus.Instance.PlaySelectedSfx();

			m_passwordSelector.gameObject.SetActive(false);

			// Back returns to the room-info view rather than leaving the lobby.
			LobbyGUI.Instance.SwitchState(LobbyGUI.ViewState.RoomInfoView);
		}
	}
}
