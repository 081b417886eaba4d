/*
 * Runs one player's shop panel. Init looks up the session player for playerIdx, pins that player's
 * character beside spriteBase and shows the first shop item. Each UpdateState call keeps the
 * character at a fixed height, runs the upgrade-menu or confirm-buy handler for the current
 * m_viewState and then refreshes the HUD. Steps driven by this slot's own input also fill in
 * m_comboShopInfo and raise the static OnChangeShopEvent. The public ChangeItem,
 * SetConfirmMenuItem, PrepareItemToBy, ConfirmBuyItem and CancelBuy apply the same steps from
 * given values without raising it. A player whose input is NetworkDummyInput never raises the
 * event and gets no character upgrades loaded in Init.
 */
using UnityEngine;
using System.Collections.Generic;
using Platform;

public class ShopSlot : MonoBehaviour 
{
	public enum ViewState{	Init, ShopOwner, UpgradeMenu, ConfirmBuy, BoughtItem, CancelBuy, Done	}
	/// <summary>
	/// Holds ShopOwner until Init sets UpgradeMenu or Done.
	/// </summary>
	public ViewState m_viewState = ViewState.ShopOwner;
	
	public ComboShopController controller;
	
	private PlayerSlot m_player;
	public int playerIdx;
	
	private SaveData.CharacterUpgrades m_curUpgrades;
	private Platform.IPlatformInput m_input;
	
	/// <summary>
	/// Indexes both shopItems and upgradeMenuItems. Wrapping uses upgradeMenuItems.Count, so
	/// shopItems needs at least that many entries.
	/// </summary>
	private int m_selectedItem;
	/// <summary>
	/// Index into confirmMenuItems. Confirming or cancelling always resets it to 0.
	/// </summary>
	private int m_confirmBuyItem;
	
	/// <summary>
	/// Seconds left until the next icon blink.
	/// </summary>
	private float m_timeToBlink;
	
	/// <summary>
	/// Passed by reference to every ShopItem.Play call, so whatever value Play leaves carries over
	/// to the next item.
	/// </summary>
	private int m_curPosIdx;
	
	/// <summary>
	/// The item awaiting confirmation. It is set only when ConfirmBuy is entered.
	/// </summary>
	private ComboShopController.ComboItem m_toBuyItem;
	
	private NormalPlayerController m_playerController;
	
	public tk2dTextMesh totalPointsTxt;
	[Header("Panels")]
	public GameObject upgradeMenu;
	public GameObject confirmMenu;
	public GameObject doneMenu;
	
	[Header("Upgrade Menu Items")]
	public List<GUIButtonDispatcher> upgradeMenuItems;
	
	[Header("Confirm Menu Items")]
	public List<GUIButtonDispatcher> confirmMenuItems;
	
	[Header("Sprite Animators")]
	public GameObject spriteBase;
	[Header("Shop Items")]
	public List<ShopItem> shopItems;
	
	// Online
	private ComboShopInfo m_comboShopInfo;
	/// <summary>
	/// Static, so subscribers get events from every slot. They tell slots apart by the slot field,
	/// which is set to playerIdx.
	/// </summary>
	public static System.Action<ComboShopInfo> OnChangeShopEvent;
	
	public ComboShopInfo CurrentComboShoInfo { get{ return m_comboShopInfo; } set { m_comboShopInfo = value; } }
	public PlayerSlot CurrentPlayerSlot { get{ return m_player; } }
	public ViewState CurrentViewState { get{ return m_viewState; } set{ m_viewState = value; } }
	public bool IsDone { get { return m_viewState == ViewState.Done; } }
	
	public void Init()
	{
		GameSession gs = GameObject.FindObjectOfType<GameSession>();
		m_comboShopInfo = new ComboShopInfo();
		
		if(gs != null)
		{
			m_player = gs.GetPlayer(playerIdx);
			// A player not InGame is Done at once and skips all of the character setup below.
			m_viewState = (m_player.SlotState == PlayerSlot.PlayableState.InGame) ? ViewState.UpgradeMenu : ViewState.Done;
			
			if(m_viewState == ViewState.Done)
				return;
			
			// For NetworkDummyInput players m_curUpgrades is not loaded here.
			if(!(m_player.AssignedInput is NetworkDummyInput))	// Only read character upgrades for local players
				m_curUpgrades = m_player.PlayerSaveData.GetCharacterUpgrades(m_player.ChosenCharacter.characterID);
			
			m_input = m_player.AssignedInput;

			m_selectedItem = 0;
			
			// Only the selected item, index 0, is left visible.
			for(int i=0; i<shopItems.Count; ++i)
			{
				shopItems[i].gameObject.SetActive((m_selectedItem == i));
			}
			
			// One X offset per slot, so playerIdx must be 0 to 3.
			float[] playerSlotOffsetX = { 110.0f, 236.0f, 362.0f, 488.0f, };
			// Locate player in shop
			NormalPlayerController[] pc = GameObject.FindObjectsOfType<NormalPlayerController>();
			foreach(NormalPlayerController p in pc)
			{
				// The first controller whose character ID matches wins. The lines after the loop
				// dereference it, so a match is required.
				if(p.i_characterID == m_player.ChosenCharacter.characterID)
				{
					m_playerController = p;
					
					m_playerController.LimitPlayerInScreenBounds(false);
					m_playerController.LimitPlayerInGamePlayLane(false);
					m_playerController.DisableFidget(true);
					m_playerController.DisableVOsAndRPCs(true);
					break;
				}
			}
			
			// For example, playerIdx 2 places the character at spriteBase plus (362, 140, 100).
			// The Y value here is the height UpdateState keeps re-applying.
			forcedPos = spriteBase.transform.position + new Vector3(playerSlotOffsetX[playerIdx], 140.0f, 100.0f);
			m_playerController.transform.position = forcedPos;
			// spriteBase now follows the character's transform.
			spriteBase.transform.parent = m_playerController.gameObject.transform;
			
			shopItems[m_selectedItem].Play(m_playerController, m_player, ref m_curPosIdx, ref m_comboShopInfo);
		}
		else
		{
			Debug.Log ("No game session, skipping Shop");
			m_viewState = ViewState.Done;
		}
	}
	
	
	public void SetAtShopOwner(bool enable)
	{
		if(enable)
		{
			m_viewState = ViewState.ShopOwner;
			// Do something to the shop sprites
			if(spriteBase != null)
				spriteBase.SetActive(false);
		}
	}
	
	/// <summary>
	/// Written in Init. Only its Y is used after that.
	/// </summary>
	private Vector3 forcedPos;
	
	public void UpdateState()
	{
		if(m_playerController != null)
		{
			m_playerController.MakeOnlineMove(false);
			// Only Y is forced back each call. X and Z stay free.
			m_playerController.transform.position = new Vector3(m_playerController.transform.position.x, forcedPos.y, m_playerController.transform.position.z);
		}
		
		if(spriteBase != null)
		{
			// The state handlers run only when spriteBase exists. Init, BoughtItem and CancelBuy
			// have no case here, but RefreshHUD still runs.
			switch(m_viewState)
			{
			case ViewState.ShopOwner:
				spriteBase.SetActive(false);
				break;
			case ViewState.UpgradeMenu:
				spriteBase.SetActive(true);
				UpdateUpgradeMenu();
				break;
			case ViewState.ConfirmBuy:
				spriteBase.SetActive(false);
				UpdateConfirmBuy();
				break;
			case ViewState.Done:
				if(spriteBase != null)
					spriteBase.SetActive(false);
				break;
			}
		}
		
		RefreshHUD();
	}
	
	private void UpdateUpgradeMenu()
	{
		if(GUIState.IsAllInputBlocked)
			return;
		
		// Priority is back, then action, then down, then up. One input is handled per call.
		if(m_input.GUIBackPress)
		{
			// The state is set before the event is filled, so the event carries Done.
			m_viewState = ViewState.Done;
			
			// Online
			AudioPlayerMenus.Instance.PlaySelectedSfx();
			if(OnChangeShopEvent != null && !(m_player.AssignedInput is NetworkDummyInput))
			{
				m_comboShopInfo.slot = playerIdx;
				m_comboShopInfo.shopItemIdx = m_selectedItem;
				m_comboShopInfo.state = (int)CurrentViewState;
				OnChangeShopEvent.Invoke(m_comboShopInfo);
			}
		}
		else 
		if(m_input.GUIActionPress)
		{
			upgradeMenuItems[m_selectedItem].SimulateClick();
		}
		else 
		if(m_input.DownPressed)
		{
			NextItemBtn();
		}
		else 
		if(m_input.UpPressed)
		{
			PrevItemBtn();
		}
	}
	
	private void NextItemBtn()
	{
		shopItems[m_selectedItem].gameObject.SetActive(false);
		// Wraps forward. With 5 upgrade items, index 4 goes to 0.
		m_selectedItem = (m_selectedItem+1) % upgradeMenuItems.Count;
		AudioPlayerMenus.Instance.PlayButtonSfx();
		shopItems[m_selectedItem].gameObject.SetActive(true);
		
		shopItems[m_selectedItem].Play(m_playerController, m_player, ref m_curPosIdx, ref m_comboShopInfo);
		
		// Online
		if(OnChangeShopEvent != null && !(m_player.AssignedInput is NetworkDummyInput))
		{
			m_comboShopInfo.slot = playerIdx;
			m_comboShopInfo.shopItemIdx = m_selectedItem;
			m_comboShopInfo.state = (int)CurrentViewState;
			OnChangeShopEvent.Invoke(m_comboShopInfo);
		}
	}
	
	/// <summary>
	/// Takes the index as given, with no wrapping and no event.
	/// </summary>
	public void ChangeItem(int itemSelected)
	{
		shopItems[m_selectedItem].gameObject.SetActive(false);
		m_selectedItem = itemSelected;
		AudioPlayerMenus.Instance.PlayButtonSfx();
		shopItems[m_selectedItem].gameObject.SetActive(true);
		
		shopItems[m_selectedItem].Play(m_playerController, m_player, ref m_curPosIdx, ref m_comboShopInfo);
	}
	
	private void PrevItemBtn()
	{
		shopItems[m_selectedItem].gameObject.SetActive(false);
		// Wraps backward: 0 goes to the last upgrade item.
		m_selectedItem = (m_selectedItem == 0) ? upgradeMenuItems.Count-1 : m_selectedItem-1;
		AudioPlayerMenus.Instance.PlayButtonSfx();
		shopItems[m_selectedItem].gameObject.SetActive(true);
		
		shopItems[m_selectedItem].Play(m_playerController, m_player, ref m_curPosIdx, ref m_comboShopInfo);
		
		// Online
		if(OnChangeShopEvent != null && !(m_player.AssignedInput is NetworkDummyInput))
		{
			m_comboShopInfo.slot = playerIdx;
			m_comboShopInfo.shopItemIdx = m_selectedItem;
			m_comboShopInfo.state = (int)CurrentViewState;
			OnChangeShopEvent.Invoke(m_comboShopInfo);
		}
	}
	
	/// <summary>
	/// Sets the state and plays the select sound. No event is raised.
	/// </summary>
	public void ChangeViewState(ViewState newState)
	{
		m_viewState = newState;
		AudioPlayerMenus.Instance.PlaySelectedSfx();
	}
	
	private void OnComboPunchBtn()
	{
		Debug.Log("ComboPunch lvl. " + m_curUpgrades.ComboPunch);
		// Each combo upgrade can be bought only while its level is below 3.
		if(m_curUpgrades.ComboPunch < 3)
		{
			PrepareToBuy(ComboShopController.ComboItem.ComboPunch);
		}
	}
	private void OnComboKickBtn()
	{
		Debug.Log("ComboKick lvl. " + m_curUpgrades.ComboKick);
		if(m_curUpgrades.ComboKick < 3)
		{
			PrepareToBuy(ComboShopController.ComboItem.ComboKick);
		}
	}
	private void OnBlitzPunchBtn()
	{
		Debug.Log("BlitzPunch lvl. " + m_curUpgrades.BlitzPunch);
		if(m_curUpgrades.BlitzPunch < 3)
		{
			PrepareToBuy(ComboShopController.ComboItem.BlitzPunch);
		}
	}
	private void OnBlitzKickBtn()
	{
		Debug.Log("BlitzKick lvl. " + m_curUpgrades.BlitzKick);
		
		if(m_curUpgrades.BlitzKick < 3)
		{
			PrepareToBuy(ComboShopController.ComboItem.BlitzKick);
		}
	}
	private void OnExtraLifeBtn()
	{
		Debug.Log("Lives: " + m_player.RemainingLives) ;
		
		// An extra life is offered only while the player has fewer than 99 lives.
		if((m_player.RemainingLives) < 99)
		{
			PrepareToBuy(ComboShopController.ComboItem.ExtraLife);
		}
	}
	
	private void UpdateConfirmBuy()
	{
		if(GUIState.IsAllInputBlocked)
			return;
		
		// Back cancels the purchase. Up and down move the highlight with wrapping, and the event
		// includes the new confirm index.
		if(m_input.GUIBackPress)
		{
			OnCancelBuyBtn();
		}
		else 
		if(m_input.GUIActionPress)
		{
			confirmMenuItems[m_confirmBuyItem].SimulateClick();
		}
		else 
		if(m_input.DownPressed)
		{
			confirmMenuItems[m_confirmBuyItem].selectorElement.SetActive(false);
			m_confirmBuyItem = (m_confirmBuyItem+1) % confirmMenuItems.Count;
			confirmMenuItems[m_confirmBuyItem].selectorElement.SetActive(true);
			AudioPlayerMenus.Instance.PlayButtonSfx();
			
			// Online
			if(OnChangeShopEvent != null && !(m_player.AssignedInput is NetworkDummyInput))
			{
				m_comboShopInfo.slot = playerIdx;
				m_comboShopInfo.shopItemIdx = m_selectedItem;
				m_comboShopInfo.state = (int)CurrentViewState;
				m_comboShopInfo.confirmBuyItem = m_confirmBuyItem;
				OnChangeShopEvent.Invoke(m_comboShopInfo);
			}
		}
		else
		if(m_input.UpPressed)
		{
			confirmMenuItems[m_confirmBuyItem].selectorElement.SetActive(false);
			m_confirmBuyItem = (m_confirmBuyItem == 0) ? confirmMenuItems.Count-1 : m_confirmBuyItem-1;
			confirmMenuItems[m_confirmBuyItem].selectorElement.SetActive(true);
			AudioPlayerMenus.Instance.PlayButtonSfx();
			
			// Online
			if(OnChangeShopEvent != null && !(m_player.AssignedInput is NetworkDummyInput))
			{
				m_comboShopInfo.slot = playerIdx;
				m_comboShopInfo.shopItemIdx = m_selectedItem;
				m_comboShopInfo.state = (int)CurrentViewState;
				m_comboShopInfo.confirmBuyItem = m_confirmBuyItem;
				OnChangeShopEvent.Invoke(m_comboShopInfo);
			}
		}
	}
	
	public void SetConfirmMenuItem(int confirmBuyItem)
	{
		// Changing to the same index does nothing, so no sound repeats. No event is raised.
		if(confirmBuyItem != m_confirmBuyItem)
		{
			confirmMenuItems[m_confirmBuyItem].selectorElement.SetActive(false);
			m_confirmBuyItem = confirmBuyItem;
			confirmMenuItems[m_confirmBuyItem].selectorElement.SetActive(true);
			AudioPlayerMenus.Instance.PlayButtonSfx();
		}
	}
	
	
	private void PrepareToBuy(ComboShopController.ComboItem aItem)
	{
		Debug.Log("PrepareToBuy: " + (int)aItem);
		// The price comes from the selected shop item, not from aItem. If the score is too low,
		// nothing happens and the view stays in the upgrade menu.
		if(m_player.TotalScore >= shopItems[m_selectedItem].CurPrice)
		{
			// The state is set first so the event below carries ConfirmBuy.
			m_viewState = ViewState.ConfirmBuy;
			m_toBuyItem = aItem;
			AudioPlayerMenus.Instance.PlaySelectedSfx();
			
			// Online
			if(OnChangeShopEvent != null && !(m_player.AssignedInput is NetworkDummyInput))
			{
				m_comboShopInfo.slot = playerIdx;
				m_comboShopInfo.shopItemIdx = m_selectedItem;
				m_comboShopInfo.state = (int)CurrentViewState;
				m_comboShopInfo.toBuyItem = (int)m_toBuyItem;
				OnChangeShopEvent.Invoke(m_comboShopInfo);
			}
		}
	}
	
	/// <summary>
	/// Unlike PrepareToBuy, this skips the price check and raises no event.
	/// </summary>
	public void PrepareItemToBy(ComboShopController.ComboItem aItem)
	{
		m_viewState = ViewState.ConfirmBuy;
		m_toBuyItem = aItem;
		AudioPlayerMenus.Instance.PlaySelectedSfx();
	}
	
	private void RefreshHUD()
	{
		// ShopOwner leaves all three panels hidden. Each other handled state shows at most one.
		upgradeMenu.SetActive(m_viewState == ViewState.UpgradeMenu);
		confirmMenu.SetActive(m_viewState == ViewState.ConfirmBuy);
		doneMenu.SetActive(m_viewState == ViewState.Done);
		// Nine digits with leading zeros. For example, 1234 shows as 000001234.
		totalPointsTxt.text = m_player.TotalScore.ToString("D9");
		totalPointsTxt.Commit();
		
		// The field starts at 0, so the first call blinks at once. After that, a blink happens
		// whenever 0.5 seconds of frame time have added up.
		m_timeToBlink -= Time.deltaTime;
		if(m_timeToBlink < 0)
		{
			shopItems[m_selectedItem].BlinkIcons();
			m_timeToBlink =  0.5f;
		}
	}
	
	private void OnConfirmBuyBtn()
	{
		// The order is buy, then deduct the selected item's current price, then move the highlight
		// back to entry 0 and return to the upgrade menu.
		controller.BuyItem(m_player, m_toBuyItem);
		
		m_player.DecreaseScore(shopItems[m_selectedItem].CurPrice);
		
		confirmMenuItems[m_confirmBuyItem].selectorElement.SetActive(false);
		confirmMenuItems[0].selectorElement.SetActive(true);
		m_viewState = ViewState.UpgradeMenu;
		m_confirmBuyItem = 0;
		AudioPlayerMenus.Instance.PlaySelectedSfx();
		shopItems[m_selectedItem].Play(m_playerController, m_player, ref m_curPosIdx, ref m_comboShopInfo);
		
		// Online
		if(OnChangeShopEvent != null && !(m_player.AssignedInput is NetworkDummyInput))
		{
			m_comboShopInfo.slot = playerIdx;
			m_comboShopInfo.shopItemIdx = m_selectedItem;
			// Sends BoughtItem rather than the current state. confirmBuyItem has already been
			// reset to 0.
			m_comboShopInfo.state = (int)ViewState.BoughtItem;
			m_comboShopInfo.toBuyItem = (int)m_toBuyItem;
			m_comboShopInfo.confirmBuyItem = m_confirmBuyItem;
			OnChangeShopEvent.Invoke(m_comboShopInfo);
		}
	}
	
	public void ConfirmBuyItem(ComboShopController.ComboItem toBuyItem, int confirmBuyItem, int itemSelected)
	{
		m_toBuyItem = toBuyItem;
		m_selectedItem = itemSelected;
		m_confirmBuyItem = confirmBuyItem;
		controller.BuyItem(m_player, m_toBuyItem);
		
		m_player.DecreaseScore(shopItems[m_selectedItem].CurPrice);
		
		confirmMenuItems[m_confirmBuyItem].selectorElement.SetActive(false);
		confirmMenuItems[0].selectorElement.SetActive(true);
		m_viewState = ViewState.UpgradeMenu;
		m_confirmBuyItem = 0;
		AudioPlayerMenus.Instance.PlaySelectedSfx();
		shopItems[m_selectedItem].Play(m_playerController, m_player, ref m_curPosIdx, ref m_comboShopInfo);
	}
	
	private void OnCancelBuyBtn()
	{
		confirmMenuItems[m_confirmBuyItem].selectorElement.SetActive(false);
		confirmMenuItems[0].selectorElement.SetActive(true);
		m_viewState = ViewState.UpgradeMenu;
		m_confirmBuyItem = 0;
		AudioPlayerMenus.Instance.PlaySelectedSfx();
		shopItems[m_selectedItem].Play(m_playerController, m_player, ref m_curPosIdx, ref m_comboShopInfo);
		
		// Online
		if(OnChangeShopEvent != null && !(m_player.AssignedInput is NetworkDummyInput))
		{
			m_comboShopInfo.slot = playerIdx;
			m_comboShopInfo.shopItemIdx = m_selectedItem;
			// Sends CancelBuy. The confirm index sent is the reset value 0.
			m_comboShopInfo.state = (int)ViewState.CancelBuy;
			m_comboShopInfo.confirmBuyItem = m_confirmBuyItem;
			OnChangeShopEvent.Invoke(m_comboShopInfo);
		}
	}
	
	/// <summary>
	/// Mirrors OnCancelBuyBtn from given indexes, without raising an event.
	/// </summary>
	public void CancelBuy(int confirmBuyItem, int itemSelected)
	{
		m_confirmBuyItem = confirmBuyItem;
		m_selectedItem = itemSelected;
		confirmMenuItems[m_confirmBuyItem].selectorElement.SetActive(false);
		confirmMenuItems[0].selectorElement.SetActive(true);
		m_viewState = ViewState.UpgradeMenu;
		m_confirmBuyItem = 0;
		AudioPlayerMenus.Instance.PlaySelectedSfx();
		shopItems[m_selectedItem].Play(m_playerController, m_player, ref m_curPosIdx, ref m_comboShopInfo);
	}
	
	/// <summary>
	/// Ends this slot's shop without raising an event.
	/// </summary>
	private void OnDoneBtn()
	{
		m_viewState = ViewState.Done;
		AudioPlayerMenus.Instance.PlaySelectedSfx();
	}
}
