/*
 * Drives the lobby's modal popup. Callers set m_state (and m_errorType for errors) and then call
 * Refresh, which shows the pane and the one child object for that state; UpdateState runs each
 * frame while the popup is up. While finding a room, UpdateState asks the lobby controller for a
 * room every four seconds, and on a hit it closes the popup and opens that room's info view. Back
 * and action presses either click the error button or leave the popup, and OnErrorConfirmBtn picks
 * where an error sends the player based on its type.
 */
using UnityEngine;
using Platform;

namespace OnlineScreen
{
	public class PopupGUI : MonoBehaviour
	{

		public enum State
		{
			None,
			Connecting,
			CreatingRoom,
			JoiningRoom,
			FindingRoom,
			Error
		}
		/// <summary>
		/// Minimum gap between room searches; with lastFindingRoomTime at 10, the next search runs
		/// only once Time.timeSinceLevelLoad passes 14.
		/// </summary>
		private const float FINDING_ROOM_NEXT_TRY_SECONDS = 4f;
		/// <summary>
		/// Read by both UpdateState and Refresh; changing it has no visible effect until Refresh
		/// runs again.
		/// </summary>
		public PopupGUI.State m_state;
		
		/// <summary>
		/// Only used while m_state is Error: Refresh picks the message object from it and
		/// OnErrorConfirmBtn picks the exit path.
		/// </summary>
		[HideInInspector]
		public PhotonManager.ErrorType m_errorType;

		[SerializeField]
		private Transform m_pane;
		[SerializeField]
		private Transform m_scrollMask;

		[SerializeField]
		[Header("State Objects")]
		private Transform m_connectingObject;
		[SerializeField]
		private Transform m_creatingRoomObject;
		[SerializeField]
		private Transform m_joiningRoomObject;
		[SerializeField]
		private Transform m_findingRoomObject;
		[SerializeField]
		private Transform m_errorObject;

		[Header("Error Message Objects"), SerializeField]
		private Transform m_errorGenericObject;
		[SerializeField]
		private Transform m_errorRoomFullObject;
		[SerializeField]
		private Transform m_errorRoomNameEmptyObject;
		[SerializeField]
		private Transform m_errorRoomNameAlreadyUsedObject;
		[SerializeField]
		private Transform m_errorRoomNameInvalidObject;
		[SerializeField]
		private Transform m_errorPasswordIncorrectObject;
		[SerializeField]
		private Transform m_errorInternetObject;
		[SerializeField]
		private Transform m_errorEnteringRoomObject;
		[SerializeField]
		private Transform m_errorServerMaintenance;
		public tk2dTextMesh m_serverMaintenanceText;
		
		[Header("Buttons"), SerializeField]
		private GUIButtonDispatcher m_errorBtn;

		/// <summary>
		/// It starts at 0, so the first search waits until four seconds after the level loaded.
		/// </summary>
		private float lastFindingRoomTime;

		public void Initialize()
		{
		}

		public void UpdateState()
		{
			// Inputs are updated before any of the press queries below so that they see this
			// frame's state.
			LobbyGUI.Instance.m_input.UpdatePressingInputs();
			IPlatformInput aPin = null;

			if (m_state == State.FindingRoom && lastFindingRoomTime + FINDING_ROOM_NEXT_TRY_SECONDS < Time.timeSinceLevelLoad)
			{
				Data aRoomData = LobbyGUI.Instance.m_controller.SearchEarlierRoom();
				// Save the last command time to trigger the next find
				lastFindingRoomTime = Time.timeSinceLevelLoad;

				// A null result leaves the popup open and falls through to input handling; the
				// next search waits another four seconds.
				if (aRoomData != null)
				{
					LobbyGUI.Instance.ClosePopup();
					LobbyGUI.Instance.EnterInRoomInfo(aRoomData);
					return;
				}
			}

			if (!GUIState.IsAllInputBlocked)
			{
				// In the error state both Back and Action go through the button, so they run the
				// same OnErrorConfirmBtn path as a click.
				if (this.m_state == State.Error)
				{
					// Pressing Back button on Error
					if (LobbyGUI.Instance.m_input.GUIBackPress(ref aPin) || LobbyGUI.Instance.m_input.GUIActionPress(ref aPin))
					{
						this.m_errorBtn.SimulateClick();
					}
				}
				else // Pressing Back button
				{
					if (LobbyGUI.Instance.m_input.GUIBackPress(ref aPin))
					{
						AudioPlayerMenus.Instance.PlaySelectedSfx();
		
						// Case the you press the Back button in the Joining Room Popup
						if (this.m_state == State.JoiningRoom)
						{
							// Avoid playing the selected sfx and go back
							LobbyGUI.Instance.SwitchState(LobbyGUI.ViewState.RoomInfoView);
						}
						else
						{
							// Connecting, CreatingRoom and FindingRoom all leave the lobby scene
							// on Back.
							LobbyGUI.Instance.LoadPreviousScene();
						}
					}
				}
			}
		}

		public void Refresh()
		{
			// The pane and the scroll mask are shown inversely: any state other than None shows
			// the pane and hides the mask.
			bool anActive = !(this.m_state == State.None);
			this.m_pane.gameObject.SetActive(anActive);
 			this.m_scrollMask.gameObject.SetActive(!anActive);

			this.m_connectingObject.gameObject.SetActive(this.m_state == State.Connecting);
			this.m_creatingRoomObject.gameObject.SetActive(this.m_state == State.CreatingRoom);
			this.m_joiningRoomObject.gameObject.SetActive(this.m_state == State.JoiningRoom);
			this.m_findingRoomObject.gameObject.SetActive(this.m_state == State.FindingRoom);
			this.m_errorObject.gameObject.SetActive(this.m_state == State.Error);

			// Case is an Error State
			if (this.m_state == State.Error)
			{
				// Error types without a case below, and the generic type, fall back to the generic
				// message.
				Transform anEnableTransform = this.m_errorGenericObject;
				switch (this.m_errorType)
				{
				case PhotonManager.ErrorType.RoomFull:
					anEnableTransform = this.m_errorRoomFullObject;
					break;
				case PhotonManager.ErrorType.RoomNameEmpty:
					anEnableTransform = this.m_errorRoomNameEmptyObject;
					break;
				case PhotonManager.ErrorType.RoomNameAlreadyUsed:
					anEnableTransform = this.m_errorRoomNameAlreadyUsedObject;
					break;
				case PhotonManager.ErrorType.RoomNameInvalid:
					anEnableTransform = this.m_errorRoomNameInvalidObject;
					break;
				case PhotonManager.ErrorType.PasswordIncorrect:
					anEnableTransform = this.m_errorPasswordIncorrectObject;
					break;
				case PhotonManager.ErrorType.Internet:
					anEnableTransform = this.m_errorInternetObject;
					break;
				case PhotonManager.ErrorType.EnteringRoom:
					anEnableTransform = this.m_errorEnteringRoomObject;
					break;
				case PhotonManager.ErrorType.ServerMaintenance:
					anEnableTransform = this.m_errorServerMaintenance;
					break;
				}

				Transform[] aList = new Transform[] {m_errorGenericObject, m_errorRoomFullObject, m_errorRoomNameEmptyObject,
					m_errorRoomNameInvalidObject, m_errorRoomNameAlreadyUsedObject, m_errorPasswordIncorrectObject,
					m_errorInternetObject, m_errorEnteringRoomObject, m_errorServerMaintenance};

				// Only the chosen message stays active and unassigned entries are skipped. For
				// example, RoomFull activates m_errorRoomFullObject and hides the other eight.
				foreach (Transform aTrans in aList)
				{
					if (aTrans != null) 
						aTrans.gameObject.SetActive(aTrans == anEnableTransform);
				}
			}

			// Off mobile the error button's selector is shown whenever the button is visible,
			// because UpdateState routes Back and Action to this button in the error state.
			if (!Application.isMobilePlatform && this.m_errorBtn.gameObject.activeInHierarchy)
			{
				this.m_errorBtn.selectorElement.SetActive(true);
			}
		}

		public void OnErrorConfirmBtn()
		{
			if (GUIState.IsAllInputBlocked)
				return;
			
			AudioPlayerMenus.Instance.PlaySelectedSfx();
			// Name and password errors just close the popup. RoomFull and EnteringRoom also return
			// to the room list. Any other type, including Internet and ServerMaintenance, loads
			// the previous scene.
			switch(this.m_errorType)
			{
				// Problems with the password or Room Name closes the error popup
			case PhotonManager.ErrorType.RoomNameEmpty:
			case PhotonManager.ErrorType.RoomNameAlreadyUsed:
			case PhotonManager.ErrorType.RoomNameInvalid:
			case PhotonManager.ErrorType.PasswordIncorrect:
				// Close the error popup
				LobbyGUI.Instance.ClosePopup();
				break;
				
			// Room problems with the room closes the error popup
			case PhotonManager.ErrorType.RoomFull:
			case PhotonManager.ErrorType.EnteringRoom:
				// Close the error popup
				LobbyGUI.Instance.ClosePopup();
				
				// Switch the room info view to room list view
				LobbyGUI.Instance.SwitchState(LobbyGUI.ViewState.RoomListView);
				break;
				
				// Connection problem with the server goes back to the main menu
			default:
				LobbyGUI.Instance.LoadPreviousScene();
				break;
			}
		}
	}
}
