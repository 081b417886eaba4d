/*
 * Shows one room's details in the lobby and lets the player join it or go back. SetRoomData stores
 * the room and calls Refresh, which re-reads the room from the lobby controller by name, draws
 * four player faces and the setting markers, and schedules the next refresh three seconds later.
 * UpdateState repeats Refresh on that schedule and handles left/right, action and back input.
 * Initialize runs once to fit the titles, settings, back button and layout to versus mode, quick
 * match and platform, and OnActivate selects the join button off mobile.
 */
using UnityEngine;
using System.Collections.Generic;
using Platform;


namespace OnlineScreen
{
	public class RoomInfoGUI : MonoBehaviour
	{
		private const float REFRESH_TIME = 3f;

		/// <summary>
		/// Set by SetRoomData; Refresh dereferences it, so SetRoomData must run before UpdateState
		/// can trigger a refresh.
		/// </summary>
		public Data m_roomData { get; private set; }

		[Header("Titles"), SerializeField]
		private Transform m_nonVersusTitle;
		[SerializeField]
		private Transform m_versusTitle;

		[SerializeField]
		[Header("Buttons")]
		private GUIButtonDispatcher m_joinBtn;
		[SerializeField]
		private GUIButtonDispatcher m_backBtn;
		
		// Setting Texts
		[SerializeField]
		[Header("Setting Txts")]
		private tk2dTextMesh m_nameTxt;

		[SerializeField]
		[Header("Setting Characters Face")]
		private tk2dSpriteAnimator[] characterFaceArray;

		// Setting Arrays
		[SerializeField]
		[Header("Setting Arrays")]
		private Transform[] m_privateArray;
		[SerializeField]
		private Transform[] m_stageArray;
		[SerializeField]
		private Transform[] m_difficultArray;
		[SerializeField]
		private Transform[] m_friendlyFireArray;
		[SerializeField]
		private Transform[] m_dialogActiveArray;

		[Header("Platform Layout")]
		public GameObject mobileLayout;
		public GameObject standardLayout;

		[Header("Button Styles")]
		public GameObject dualShockStyleButtons;
		public GameObject xbox360StyleButtons;
		public GameObject xboxOneStyleButtons;
		public GameObject genericStyleButtons;

		
		private GUIButtonDispatcher m_selBtn;
		/// <summary>
		/// Starts at 0, so the first UpdateState call refreshes at once unless SetRoomData has
		/// already pushed it forward.
		/// </summary>
		private float m_nextRefreshTime;

		public void Initialize()
		{
			// In versus mode the stage, difficulty, friendly fire and dialog markers are handed to
			// LobbyGUI.RemoveNonVersusSettings under those keys; the private markers are not
			// passed.
			if (LobbyGUI.Instance.m_controller.IsVersus)
				LobbyGUI.RemoveNonVersusSettings(new Dictionary<string, Transform[]>{{"stage", m_stageArray}, {"difficult", m_difficultArray}, 
					{"friendlyFire", m_friendlyFireArray}, {"dialog", m_dialogActiveArray}});

			this.m_nonVersusTitle.gameObject.SetActive(!LobbyGUI.Instance.m_controller.IsVersus);
			this.m_versusTitle.gameObject.SetActive(LobbyGUI.Instance.m_controller.IsVersus);

			// If is coming from quick match, turns off the back button
			if (LobbyGUI.m_mode == LobbyGUI.Mode.QuickMatch)
			{
				this.m_backBtn.gameObject.SetActive(false);
			}

			//setting layout
			if (Application.isMobilePlatform)
			{
				// Only mobile swaps the layouts; on other platforms both layouts keep their scene
				// state.
				this.mobileLayout.SetActive(true);
				this.standardLayout.SetActive(false);
			}

			// All four button styles are hidden first so that at most one shows; only PlayStation
			// and Xbox One platforms turn one back on here.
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
		}

		public void OnActivate()
		{
			if (!Application.isMobilePlatform)
			{
				SetSelectedBtn(m_joinBtn);
			}
		}

		public void SetRoomData(Data aRoomData)
		{
			this.m_roomData = aRoomData;

			// Refresh the room info
			this.Refresh();
		} 

		
		private void Refresh()
		{
			RoomInfo aRoom = LobbyGUI.Instance.m_controller.GetRoomInfoByName(this.m_roomData.m_name);

			// Null means the room was removed. Close room info screen.
			if (aRoom == null)
			{
				// RoomClose is called and the method returns before m_nextRefreshTime is moved, so
				// this path schedules nothing.
				LobbyGUI.Instance.RoomClose();
				return;
			}

			this.m_roomData.RoomInfo = aRoom;

			// List of characters
			for (int anI = 0; anI < 4; anI++)
			{
				// Each of the four rows of m_playerIDArray holds a character ID in column 0 and,
				// in column 1, a value that only changes the face colour: -1 draws it black, and
				// any other value draws it white.
				tk2dBaseSprite sprite = this.characterFaceArray[anI].GetComponent<tk2dBaseSprite>();
	            int anId = this.m_roomData.m_playerIDArray[anI, 1];
				switch (anId)
				{
				// Case the character selection is controlled by CPU
				case -2:
					//enable
	                sprite.gameObject.SetActive(true);
	                //find correct frame
	                this.SetSpriteFace(characterFaceArray[anI], this.m_roomData.m_playerIDArray[anI, 0]);
					sprite.color=Color.white;
					break;
				case -1:
					sprite.gameObject.SetActive(true);
	                this.SetSpriteFace(characterFaceArray[anI], this.m_roomData.m_playerIDArray[anI, 0]);
					sprite.color=Color.black;
					break;
				default:
					//enable
					sprite.gameObject.SetActive(true);
					//find correct frame
					this.SetSpriteFace(characterFaceArray[anI], this.m_roomData.m_playerIDArray[anI, 0]);
					sprite.color=Color.white;
					break;
				}
			}

			// Common settings
			this.m_nameTxt.text = this.m_roomData.m_name;
			// Each setting value is used as an index into its marker array; for example,
			// m_difficult 2 shows only element 2 of m_difficultArray.
			this.SetSetting(this.m_roomData.m_private, this.m_privateArray);
			this.SetSetting(this.m_roomData.IntStage, this.m_stageArray);
			this.SetSetting(this.m_roomData.m_difficult, this.m_difficultArray);
			this.SetSetting(this.m_roomData.m_friendlyFire, this.m_friendlyFireArray);
			this.SetSetting(this.m_roomData.m_dialog, this.m_dialogActiveArray);

            // Scheduled only after a successful read, so a refresh at 10 seconds sets the next one
            // for 13.
            m_nextRefreshTime = REFRESH_TIME + Time.timeSinceLevelLoad;
		}

		public void UpdateState()
		{
            if (m_nextRefreshTime <= Time.timeSinceLevelLoad)
            {
                Refresh();
            }

			LobbyGUI.Instance.m_input.UpdatePressingInputs();
			IPlatformInput aPin = null;

			if (!GUIState.IsAllInputBlocked && !LobbyGUI.Instance.IsOnPopup)
			{
				// Case the Selection is on the left or the right of the joinBtn/backBtn
				if (LobbyGUI.Instance.m_input.RightPressed(ref aPin) || LobbyGUI.Instance.m_input.LeftPressed(ref aPin))
				{
					// When the back button is hidden, as in quick match, left and right do nothing
					// and the selection does not move.
					if (this.m_backBtn.gameObject.activeSelf)
					{
						AudioPlayerMenus.Instance.PlayButtonSfx();
					
						if (this.m_selBtn == this.m_backBtn)
						{
							this.SetSelectedBtn(this.m_joinBtn);
						}
						else if (this.m_selBtn == this.m_joinBtn)
						{
							this.SetSelectedBtn(this.m_backBtn);
						}
					}
				}
				else if (LobbyGUI.Instance.m_input.GUIActionPress(ref aPin))
				{
					// m_selBtn is only assigned by SetSelectedBtn, which OnActivate calls only off
					// mobile.
					this.m_selBtn.SimulateClick();
				}
				else if (LobbyGUI.Instance.m_input.GUIBackPress(ref aPin))
				{
					this.OnRoomInfoBackBtn();
				}
			}
		}

		private void SetSelectedBtn(GUIButtonDispatcher aNewBtn)
		{
			// Reselecting the same button leaves its selector as it is; otherwise the old selector
			// is hidden before the new one is shown.
			if (this.m_selBtn != aNewBtn)
			{
				if (this.m_selBtn != null)
				{
					this.m_selBtn.selectorElement.SetActive(false);
				}
					
				aNewBtn.selectorElement.SetActive(true);
			}
			
			this.m_selBtn = aNewBtn;
		}


		private void SetSetting(int aSelectedIdx, Transform[] aTransformArray)
		{
			// Null entries are skipped; an index outside the array, such as -1, hides every
			// marker.
			for (int anI = 0; anI < aTransformArray.Length; anI++)
			{
				if (aTransformArray[anI] != null)
				{
					aTransformArray[anI].gameObject.SetActive(anI == aSelectedIdx);
				}
			}
		}
		
		private void SetSpriteFace(tk2dSpriteAnimator anim, int characterID)
		{
			// Negative IDs are clamped to 0, so the clip looked up is "0_Still"; ID 3 plays
			// "3_Still".
			if (characterID <= 0)
				characterID = 0;
			
			string frame = characterID + "_Still";
	        anim.Play(anim.GetClipByName(frame));
		}

		private void OnRoomInfoJoinBtn()
		{
			if (GUIState.IsAllInputBlocked)
				return;
			
			AudioPlayerMenus.Instance.PlaySelectedSfx();
			// Join the room
			bool anIsPrivate = this.m_roomData.m_private == 1;
			if (anIsPrivate)
			{
				LobbyGUI.Instance.EnterInInsertPassword(this.m_roomData);
			}
			else
			{
				// If it isn't go straight to the next scene
				LobbyGUI.Instance.EnterInGame(this.m_roomData);
			}
		}

		private void OnRoomInfoBackBtn()
		{
			if (GUIState.IsAllInputBlocked)
				return;
			
			AudioPlayerMenus.Instance.PlaySelectedSfx();
			// Case is the quick match it back, to the main menu
			if (LobbyGUI.m_mode == LobbyGUI.Mode.QuickMatch)
			{
				LobbyGUI.Instance.LoadPreviousScene();
			}
			else
			{
				LobbyGUI.Instance.SwitchState(LobbyGUI.ViewState.RoomListView);
			}
		}
	}
}
