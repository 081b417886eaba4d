using System;
using UnityEngine;
using System.Collections.Generic;
using Platform;


namespace OnlineScreen
{
	/// <summary>
	/// Room list screen; it rebuilds the scroll list on request or when it has stayed empty, and
	/// moves the selection among the scroll list, search button and refresh button.
	/// </summary>
	public class RoomListGUI : MonoBehaviour
	{

		private const float AUTO_REFRESH_SECONDS = 8f;

		[SerializeField]
		private SelectableScrollController m_scrollController;

		[SerializeField]
		private GameObject m_prefabScrollLine;

		[SerializeField]
		private tk2dTextMesh m_playerNumberValTxt;

		[SerializeField]
		private Transform m_noFreeRooms;
		[SerializeField]
		private Transform m_filter;

		[Header("Titles"), SerializeField]
		private Transform m_nonVersusTitle;
		[SerializeField]
		private Transform m_versusTitle;

		[SerializeField]
		[Header("Buttons")]
		private GUIButtonDispatcher m_refreshBtn;
		[SerializeField]
		private GUIButtonDispatcher m_searchBtn;

		[Header("Platform Layout")]
		public GameObject mobileLayout;
		public GameObject standardLayout;

		[Header("Button Styles")]
		public GameObject dualShockStyleButtons;
		public GameObject xbox360StyleButtons;
		public GameObject xboxOneStyleButtons;
		public GameObject genericStyleButtons;


		private MonoBehaviour m_selection;
		private List<Data> roomList = new List<Data>();

		[HideInInspector]
		public bool m_forceListRefresh = true;
		/// <summary>
		/// Starts at -1 so the first update always writes the player count text.
		/// </summary>
		private int lastPlayerCount = -1;

		private bool m_connectedBefore;

		/// <summary>
		/// Starts at -5 so an empty list qualifies for the 8 second auto refresh soon after load.
		/// </summary>
		private float lastRefreshTime = -5f;

		public void Initialize()
		{
			// Without a connection the list is left empty here and the auto refresh fills it
			// later.
			if (LobbyGUI.Instance.m_controller.Connected)
			{
				// Refresh all the rooms
				this.RefreshScrollListData();
			}
			
			this.m_nonVersusTitle.gameObject.SetActive(!LobbyGUI.Instance.m_controller.IsVersus);
			this.m_versusTitle.gameObject.SetActive(LobbyGUI.Instance.m_controller.IsVersus);

			//setting layout
			if (Application.isMobilePlatform)
			{
				this.mobileLayout.SetActive(true);
				this.standardLayout.SetActive(false);
			}
			
			this.dualShockStyleButtons.SetActive(false);
			this.xbox360StyleButtons.SetActive(false);
			this.xboxOneStyleButtons.SetActive(false);
			this.genericStyleButtons.SetActive(false);
			
			// PlayStation platforms use the DualShock button map
			if(Application.platform == RuntimePlatform.PS4 || 
			   Application.platform == RuntimePlatform.PS3 || 
			   Application.platform == RuntimePlatform.PSP2)
			{
				this.dualShockStyleButtons.SetActive(true);
			}
			else if(Application.platform == RuntimePlatform.XboxOne)
			{
				this.xboxOneStyleButtons.SetActive(true);
			}
			// Every other platform uses the generic button map
			else 
			{
				this.genericStyleButtons.SetActive(true);
			}
		}

		public void OnActivate()
		{
			// Enable and disable the label that indicates, the filter is applyed
			this.m_filter.gameObject.SetActive(LobbyGUI.Instance.filterData != null);

			// Mobile
			if (Application.isMobilePlatform)
			{
				// Deactivate the scroll selection when there are no rooms
				if (this.m_scrollController.IsEmpty)
				{
					this.SetSelectorActive(false, this.m_scrollController);
				}
			}
			else
			{
				// Setting the selection to be searchAll
				MonoBehaviour aSelect = null;
				// Without rooms the selection starts on the search button, since an empty scroll
				// cannot be selected.
				if (this.m_scrollController.IsEmpty)
				{
					aSelect = this.m_searchBtn;

				}
				else
				{
					aSelect = this.m_scrollController;
				}

				this.SetSelection(aSelect);
			}
		}

		public void UpdateState()
		{
			if (this.lastPlayerCount != LobbyGUI.Instance.m_controller.PlayerCount)
			{
				this.lastPlayerCount = LobbyGUI.Instance.m_controller.PlayerCount;
				this.m_playerNumberValTxt.text = this.lastPlayerCount.ToString();
			}
		
			// No rooms for more than 8 seconds? Force all rooms to refresh
			if (this.m_scrollController.IsEmpty && this.lastRefreshTime + AUTO_REFRESH_SECONDS <= Time.timeSinceLevelLoad)
			{
				this.m_forceListRefresh = true;
			}

			// The rebuild waits while a popup is open; the request flag stays set until then.
			if (!LobbyGUI.Instance.IsOnPopup && this.m_forceListRefresh)
			{
				// Refresh all the rooms
				this.RefreshScrollListData();
			}

			// If room scroll becomes empty and active, deactivate it
			if (this.m_scrollController.IsEmpty && this.m_scrollController.Active)
			{
				this.SetSelectorActive(false, this.m_scrollController);

				if (!Application.isMobilePlatform)
				{
					this.SetSelection(this.m_searchBtn);
				}
			}

			LobbyGUI.Instance.m_input.UpdatePressingInputs();
			IPlatformInput aPin = null;

			if (!GUIState.IsAllInputBlocked && !LobbyGUI.Instance.IsOnPopup)
			{
				// Case the Selection is on the Up of the Scroll Controller
				if (LobbyGUI.Instance.m_input.UpPressed(ref aPin))
				{
					AudioPlayerMenus.Instance.PlayButtonSfx();

					if (this.m_selection == this.m_scrollController)
					{
						// Case is not able to change the index, deselect the scroll
						bool anIsDeactivate = !this.m_scrollController.PreviousIndex();
						// Moving past the first or last room leaves the scroll and selects the
						// search button.
						if (anIsDeactivate)
						{
							this.SetSelection(this.m_searchBtn);
						}
					}
					// Case the Selection is on the searchAll
					else if (this.m_selection == this.m_searchBtn || this.m_selection == this.m_refreshBtn)
					{
						if (!this.m_scrollController.IsEmpty)
						{
							// Active the scroll controller
							this.SetSelection(this.m_scrollController);

							// Set as last element of the scroll controller
							this.m_scrollController.setIndexAsLast();
						}
					}
				}
				// Case the Selection is on the Down of the Scroll Controller
				else if (LobbyGUI.Instance.m_input.DownPressed(ref aPin))
				{
					AudioPlayerMenus.Instance.PlayButtonSfx();

					if (this.m_selection == this.m_scrollController)
					{
						// Case is not able to change the index, deselect the scroll
						bool anIsDeactivate = !this.m_scrollController.NextIndex();
						if (anIsDeactivate)
						{
							this.SetSelection(this.m_searchBtn);
						}
					}
					// Case the Selection is on the searchAll
					else if (this.m_selection == this.m_searchBtn || this.m_selection == this.m_refreshBtn)
					{
						if (!this.m_scrollController.IsEmpty)
						{
							// Active the scroll controller
							this.SetSelection(this.m_scrollController);

							// Set as first element of the scroll controller
							this.m_scrollController.setIndexAsFirst();
						}
					}
				}
				// Case the Selection is left to the refreshBtn
				else if (LobbyGUI.Instance.m_input.LeftPressed(ref aPin))
				{
					if (this.m_selection == this.m_searchBtn)
					{
						AudioPlayerMenus.Instance.PlayButtonSfx();
						this.SetSelection(this.m_refreshBtn);
					}
					else if (this.m_selection == this.m_refreshBtn)
					{
						AudioPlayerMenus.Instance.PlayButtonSfx();
						this.SetSelection(this.m_searchBtn);
					}
				}
				// Case the Selection is right to the refreshBtn
				else if (LobbyGUI.Instance.m_input.RightPressed(ref aPin))
				{
					if (this.m_selection == this.m_searchBtn)
					{
						AudioPlayerMenus.Instance.PlayButtonSfx();
						this.SetSelection(this.m_refreshBtn);
					}
					else if (this.m_selection == this.m_refreshBtn)
					{
						AudioPlayerMenus.Instance.PlayButtonSfx();
						this.SetSelection(this.m_searchBtn);
					}
				}
				// Case the action button is pressed on the current selection
				else if (LobbyGUI.Instance.m_input.GUIActionPress(ref aPin))
				{
					if (this.m_selection == this.m_scrollController)
					{
						this.m_scrollController.SelectedItem.BroadcastMessage("OnScrollClick", null, SendMessageOptions.DontRequireReceiver);
						
					}
					else if (this.m_selection == this.m_searchBtn)
					{
						this.m_searchBtn.SimulateClick();
					}
					else if (this.m_selection == this.m_refreshBtn)
					{
						this.m_refreshBtn.SimulateClick();
					}
				}
				// Case the back button is pressed
				else if (LobbyGUI.Instance.m_input.GUIBackPress(ref aPin))
				{
					// Back to MainMenu
					LobbyGUI.Instance.OnBackBtn();
				}
			}
		}
		
		private void SetSelection(MonoBehaviour aMonoBehaviour)
		{
			if (this.m_selection != aMonoBehaviour)
			{
				if (this.m_selection != null)
				{
					this.SetSelectorActive(false, this.m_selection);
				}
				
				this.SetSelectorActive(true, aMonoBehaviour);
			}
			
			this.m_selection = aMonoBehaviour;
		}

		private void SetSelectorActive(bool aValue, MonoBehaviour aNewSelectedValue)
		{
			GameObject aSelector = null;
			// Buttons show a selector object, while the scroll controller is switched through its
			// Active flag instead.
			if (this.m_searchBtn == aNewSelectedValue)
			{
				aSelector = this.m_searchBtn.selectorElement;
			}
			else if (this.m_refreshBtn == aNewSelectedValue)
			{
				aSelector = this.m_refreshBtn.selectorElement;
			}
			else if (this.m_scrollController == aNewSelectedValue)
			{
				this.m_scrollController.Active = aValue;
			}
			
			if (aSelector != null)
			{
				aSelector.SetActive(aValue);
			}
		}

		private void RefreshScrollListData()
		{
			// The flag is cleared first, so a later request during this rebuild is kept for the
			// next frame.
			this.m_forceListRefresh = false;

			roomList.Clear();
			roomList.AddRange(LobbyGUI.Instance.m_controller.GetFreeRooms());

			// Old lines are cleared before new ones are built, so the list never holds a room
			// twice.
			this.m_scrollController.Clear();

			// Create scroll lines for each room
			List<Data> anFiltredRoomList = new List<Data>();

			// Case the filterScren has some data, filter the rooms
			if (LobbyGUI.Instance.filterData == null)
			{
				anFiltredRoomList.AddRange(roomList);
			}
			else
			{
				Dictionary<string, ISetting> filterDictionary = LobbyGUI.Instance.filterData.SettingDictionary;

				// Filter the rooms, searching for the settings that is
				foreach (Data aRoom in roomList)
				{
					if (this.FilterValidRoom(filterDictionary, aRoom.SettingDictionary))
					{
						// Saving rooms that is OK
						anFiltredRoomList.Add(aRoom);
					}
				}
			}

			// Create all the room list
			foreach (Data aRoomData in anFiltredRoomList)
			{
				RoomScrollLine aScrollLine = ((GameObject) GameObject.Instantiate(m_prefabScrollLine)).GetComponent<RoomScrollLine>(); 
				aScrollLine.Initialize(aRoomData);

				this.m_scrollController.AddItem(aScrollLine.transform);
			}

			// Activate or Deactivate the Not Free Rooms button
			this.m_noFreeRooms.gameObject.SetActive(this.m_scrollController.IsEmpty);

			this.lastRefreshTime = Time.timeSinceLevelLoad;
		}


		/// <summary>
		/// A room passes only if each of its int and string settings matches; every room key must
		/// exist in the filter dictionary or the lookup throws.
		/// </summary>
		private bool FilterValidRoom(Dictionary<string, ISetting> filterDictionary, Dictionary<string, ISetting> roomDictionary)
		{
			bool isValidRoom = true;

			// Loop through the room dictionary
			foreach (KeyValuePair<string, ISetting> kvp in roomDictionary)
			{
				// Case is an INT setting
				if (kvp.Value is Setting<int>)
				{
					// Cast the ISetting in Setting<int>
					int roomVal = (kvp.Value as Setting<int>).val;
					int filterVal = (filterDictionary[kvp.Key] as Setting<int>).val;

					// Test if the value of the setting between the room match, with the filter
					if (filterVal != 0 && roomVal != filterVal)
					{
						isValidRoom = false;
					}
				}
				// Case is an String setting
				else if (kvp.Value is Setting<string>)
				{
					// Cast the ISetting in Setting<string>
					string roomVal = (kvp.Value as Setting<string>).val;
					string filterVal = (filterDictionary[kvp.Key] as Setting<string>).val;
					
					// Test if the value of the setting between the room match, with the filter
					if (!string.IsNullOrEmpty(filterVal))
					{
						bool found = roomVal.IndexOf(filterVal, System.StringComparison.OrdinalIgnoreCase) >= 0; // ignore case

						if( !found )
						{
							isValidRoom = false;
						}
					}
				}

				// Case found one setting that doesn't fit, stop the foreach
				if (!isValidRoom)
				{
					break;
				}
			}

			return isValidRoom;
		}

		private void OnRoomListSearchBtn()
		{
			if (GUIState.IsAllInputBlocked)
				return;
			
			AudioPlayerMenus.Instance.PlaySelectedSfx();
			// Create or join a new room
			LobbyGUI.Instance.SwitchState(LobbyGUI.ViewState.SearchView);
		}

		private void OnRoomListRefreshBtn()
		{
			if (GUIState.IsAllInputBlocked)
				return;
			
			AudioPlayerMenus.Instance.PlaySelectedSfx();
			// Force room list refresh
			this.m_forceListRefresh = true;
		}
	}
}
