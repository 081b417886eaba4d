/*
 * Drives the lobby's room-creation panel. It gathers the setting containers under the panel, seeds
 * some of them from the app owner's saved preferences, and moves a cursor over them and a final
 * create button as input arrives. Initialize must run before OnActivate and UpdateState, because
 * it fills the parallel option and cursor lists that both of them index. OnCreateBtn packs every
 * container's setting, plus a versus flag, into a Data and hands it to the lobby controller.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OnlineScreen
{
	public class CreateRoomGUI : MonoBehaviour
	{
		public static List<Data> roomDataList = new List<Data>();
		
		public Transform m_createRoomPanel;

		/// <summary>
		/// Filled once by Initialize. After that its order matches the leading entries of
		/// m_optionsList and m_cursorList.
		/// </summary>
		List<ISettingContainer> m_containerList = new List<ISettingContainer>();

		/// <summary>
		/// Parallel to m_cursorList, so index i in both refers to the same entry; the create button
		/// is appended last to each.
		/// </summary>
		List<MonoBehaviour> m_optionsList = new List<MonoBehaviour>();
		List<tk2dBaseSprite> m_cursorList = new List<tk2dBaseSprite>();

		[Header("Titles")]
		[SerializeField]
		Transform m_nonVersusTitle;
		[SerializeField]
		Transform m_versusTitle;

		[Header("Buttons")]
		public GUIButtonDispatcher m_createBtn;

		[Header("Platform Layout")]
		public GameObject mobileLayout;
		public GameObject standardLayout;

		[Header("Button Styles")]
		public GameObject dualShockStyleButtons;
		public GameObject xbox360StyleButtons;
		public GameObject xboxOneStyleButtons;
		public GameObject genericStyleButtons;

		/// <summary>
		/// Shared index into m_optionsList and m_cursorList for the current selection; it starts at
		/// 0, the first container.
		/// </summary>
		int m_idx;

		bool IsOnTextInput
		{
			get
			{
				foreach (var iter in m_containerList)
				{
					var textContainer = iter as SettingTextContainer;
					if (textContainer != null && textContainer.IsFocus)
					{
						return true;
					}
				}
				return false;
			}
		}

		public float m_selectorYBoost;

		public void Initialize()
		{
			// Passing true includes inactive children, so containers that are hidden in the scene
			// are still collected.
			m_containerList.AddRange(m_createRoomPanel.GetComponentsInChildren<ISettingContainer>(true));

			// Versus settings are pruned before initialization so that the option and cursor lists
			// built below never contain them.
			if(LobbyGUI.Instance.m_controller.IsVersus) 
				LobbyGUI.RemoveNonVersusSettings(m_containerList);

			LobbyGUI.InitializeSettingContainerList(m_containerList);
			
			foreach (ISettingContainer iter in m_containerList)
			{
				m_optionsList.Add(iter.MonoBehaviour);
				m_cursorList.Add(iter.Selector);
			}
			m_optionsList.Add(m_createBtn);
			m_cursorList.Add(m_createBtn.selectorElement.GetComponent<tk2dBaseSprite>());
			
			//default setting load
			SaveData.Preferences settingData = PlatformEnvironment.GetAppOwnerSaveData().GetPreferences();

			foreach (ISettingContainer iter in m_containerList)
			{
				switch (iter.ISetting.Key)
				{
					case "dialog":
						((Setting<int>)iter.ISetting).val = settingData.CutsceneDialogsEnabled ? 1 : 2;
						iter.Refresh();
						break;
					case "friendlyFire":
						((Setting<int>)iter.ISetting).val = settingData.FriendlyFireEnabled ? 1 : 2;
						iter.Refresh();
						break;

					case "difficult":
						((Setting<int>)iter.ISetting).val = 2;
						if(PlatformEnvironment.GetAppOwnerSaveData().GetStageProgressForDifficulty(GameState.Game_Difficulty.ELITE) < 0)
							((SettingSwitchContainer)iter).RemoveSettingIdx(4);
						iter.Refresh();
						break;
				}
			}

			m_nonVersusTitle.gameObject.SetActive(!LobbyGUI.Instance.m_controller.IsVersus);
			m_versusTitle.gameObject.SetActive(LobbyGUI.Instance.m_controller.IsVersus);

            // Only mobile swaps layouts; elsewhere both objects keep their scene state.
            if (Application.isMobilePlatform)
            {
                mobileLayout.SetActive(true);
                standardLayout.SetActive(false);
            }

            // Every button-style group is hidden first and then exactly one is shown; nothing here
            // turns the xbox360 group back on.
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
			if (Application.isMobilePlatform)
				return;

			// This only lights a container's selector; if m_idx rests on the create button (index
			// equal to Count), nothing is activated.
			if (m_containerList.Count > m_idx)
				m_containerList[m_idx].SelectorActive = true;
		}

		public void UpdateState()
		{
			LobbyGUI.Instance.m_input.UpdatePressingInputs();
			Platform.IPlatformInput tmp = null;

			// UpdatePressingInputs has already run, so pressed state stays current even while this
			// early return blocks navigation.
			if (GUIState.IsAllInputBlocked || LobbyGUI.Instance.IsOnPopup || IsOnTextInput)
			{
				// do proper input once a pop-up closes
				return;
			}

			// ====================================================================
			// handle input just for CreateRoomPanel
			// ====================================================================
			if (LobbyGUI.Instance.m_input.UpPressed(ref tmp))
			{
				AudioPlayerMenus.Instance.PlayButtonSfx();
				ChangeIdx(-1);
			}
			else if (LobbyGUI.Instance.m_input.DownPressed(ref tmp))
			{
				AudioPlayerMenus.Instance.PlayButtonSfx();
				ChangeIdx(1);
			}
			else if (LobbyGUI.Instance.m_input.LeftPressed(ref tmp))
			{
				// Only switch containers react to left and right; text fields and the create
				// button ignore them.
				var container = m_optionsList[m_idx] as SettingSwitchContainer;
				if (container != null)
				{
					container.OnLeftPressed();
				}
			}

			else if (LobbyGUI.Instance.m_input.RightPressed(ref tmp))
			{
				var container = m_optionsList[m_idx] as SettingSwitchContainer;
				if (container != null)
				{
					container.OnRightPressed();
				}
			}
			else if (LobbyGUI.Instance.m_input.GUIActionPress(ref tmp))
			{
				// On the create button the action simulates a click; on a text container it
				// focuses the field, which makes IsOnTextInput suppress navigation until focus is
				// lost.
				if (m_optionsList[m_idx] == m_createBtn)
				{
					m_createBtn.SimulateClick();
				}
				else
				{
					var container = m_optionsList[m_idx] as SettingTextContainer;
					if (container != null)
					{
						container.SetFocus(true);
					}
				}
			}else if(LobbyGUI.Instance.m_input.GUIBackPress(ref tmp))
			{
				AudioPlayerMenus.Instance.PlaySelectedSfx();
				StartCoroutine(LobbyGUI.Instance.ChangeToScene("TitleScreen"));
			}
		}

		void ChangeIdx(int aGain)
		{
			// The raw index can be -1 or the option count, for example 0 + -1, so it is passed
			// through MathUtil.Repeat with the count before indexing.
			int newIndex = MathUtil.Repeat(m_idx + aGain, m_optionsList.Count);
			SetSelection(m_optionsList[newIndex]);
		}

		void SetSelection(MonoBehaviour aOption)
		{
			int newIdx = m_optionsList.IndexOf(aOption);
			// Cursors are swapped only on a real change, so reselecting the current item leaves
			// its cursor shown.
			if (m_idx != newIdx)
			{
				m_cursorList[m_idx].gameObject.SetActive(false);
				m_cursorList[newIdx].gameObject.SetActive(true);
			}
			m_idx = newIdx;
		}
		
		void OnCreateBtn()
		{
			if (GUIState.IsAllInputBlocked)
			{
				return;
			}
			AudioPlayerMenus.Instance.PlaySelectedSfx();

			List<ISetting> settings = new List<ISetting>();
			foreach (var iter in m_containerList)
			{
				settings.Add(iter.ISetting);
			}
			
			
			// The versus flag goes after the container settings and uses the same encoding: 1 for
			// versus, 2 otherwise.
			settings.Add(new Setting<int>("versus", LobbyGUI.Instance.m_controller.IsVersus ? 1 : 2));
			var data = new Data(settings);

			// The name check runs on the built Data; an empty name shows the error popup, and no
			// creating popup opens and no room request is made.
			if (data.m_name == string.Empty)
			{
				LobbyGUI.Instance.OpenErrorPopup(PhotonManager.ErrorType.RoomNameEmpty);
				return;
			}
			LobbyGUI.Instance.OpenPopup(PopupGUI.State.CreatingRoom);
			LobbyGUI.Instance.m_controller.CreateRoom(data);
		}
	}
}
