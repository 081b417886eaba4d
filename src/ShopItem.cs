using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Platform;

/// <summary>
/// One entry of a player's shop column (ShopSlot.shopItems, in the same order as the upgrade menu
/// buttons). Play shows the item for that player: it reads the player's upgrade levels, fixes the
/// price of the next purchase in CurPrice, lights one icon per level owned and has the fighter show
/// the move. BlinkIcons, called every half second by ShopSlot, flashes the icon of the level on
/// sale.
/// </summary>
public class ShopItem : MonoBehaviour
{
	/// <summary>
	/// Levels stop at 3 (SaveData.CharacterUpgrades).
	/// </summary>
	public const int C_i_maxLevel = 3;

	[Header("Item")]
	public ComboShopController.ComboItem enum_item;

	/// <summary>
	/// Price of the next purchase, indexed by the level owned now: with { 2000, 4000, 8000 } going
	/// from level 0 to 1 costs 2000. Blitz punch starts at level 1, so its first purchase costs the
	/// second entry. Items without levels (extra life, extra continue) always cost the first entry.
	/// </summary>
	public int[] i_prices = new int[] { 2000, 4000, 8000 };

	/// <summary>
	/// One icon per level, lowest first; an icon is shown when its level is owned.
	/// </summary>
	[Header("Display")]
	public List<GameObject> list_levelIcons = new List<GameObject>();
	public tk2dTextMesh txt_price;
	/// <summary>
	/// Shown instead of the price once the item is at its last level.
	/// </summary>
	public GameObject go_maxLevel;

	/// <summary>
	/// Moves the fighter performs when the item is shown. Left empty, they follow the item: four
	/// punches for the punch combo, three punches and a kick for the kick combo, one blitz punch or
	/// kick, nothing for the extras.
	/// </summary>
	[Header("Demo")]
	public List<NormalPlayerController.PLAYER_ACTIONS> list_demoActions = new List<NormalPlayerController.PLAYER_ACTIONS>();
	public float f_demoStartDelay = 0.3f;
	public float f_demoActionInterval = 0.25f;

	private int i_curPrice;
	private int i_curLevel;
	private bool b_blinkOn;

	/// <summary>
	/// Price of the purchase on offer when Play last ran. ShopSlot grants the item before it takes
	/// the score, so the price stays the one shown until the next Play.
	/// </summary>
	public int CurPrice
	{
		get { return i_curPrice; }
	}

	/// <summary>
	/// Level the player owned when Play last ran.
	/// </summary>
	public int CurLevel
	{
		get { return i_curLevel; }
	}

	public bool HasLevels
	{
		get
		{
			return enum_item == ComboShopController.ComboItem.BlitzPunch || enum_item == ComboShopController.ComboItem.BlitzKick ||
				enum_item == ComboShopController.ComboItem.ComboPunch || enum_item == ComboShopController.ComboItem.ComboKick;
		}
	}

	public bool IsMaxLevel
	{
		get { return HasLevels && i_curLevel >= C_i_maxLevel; }
	}

	/// <summary>
	/// For a local player the four upgrade levels are read from the save data and written into
	/// comboShopInfo, which is what partners receive online. A remote player has no save data here,
	/// so its levels are read from comboShopInfo as the partner sent them. curPosIdx is the side
	/// the fighter faces for the next demo (0 right, 1 left); it flips after each demo so a move
	/// that travels brings the fighter back to its place the next time.
	/// </summary>
	public void Play(NormalPlayerController controller, PlayerSlot player, ref int curPosIdx, ref ComboShopInfo comboShopInfo)
	{
		if (comboShopInfo == null)
		{
			comboShopInfo = new ComboShopInfo();
		}

		if (player != null && !(player.AssignedInput is NetworkDummyInput) && player.PlayerSaveData != null && player.ChosenCharacter != null)
		{
			SaveData.CharacterUpgrades upgrades = player.PlayerSaveData.GetCharacterUpgrades(player.ChosenCharacter.characterID);
			if (upgrades != null)
			{
				comboShopInfo.blitzPunch = upgrades.BlitzPunch;
				comboShopInfo.blitzKick = upgrades.BlitzKick;
				comboShopInfo.comboPunch = upgrades.ComboPunch;
				comboShopInfo.comboKick = upgrades.ComboKick;
			}
		}

		i_curLevel = GetLevel(comboShopInfo);
		i_curPrice = GetPrice(i_curLevel);

		RefreshIcons();
		RefreshPrice();

		StopAllCoroutines();

		if (controller == null)
		{
			return;
		}

		// The fighter shows the moves at the level on sale, so the demo previews what is bought.
		int i_previewLevel = Mathf.Min(i_curLevel + 1, C_i_maxLevel);
		controller.ComboLevelUp(0, enum_item == ComboShopController.ComboItem.ComboKick ? i_previewLevel : comboShopInfo.comboKick);
		controller.ComboLevelUp(1, enum_item == ComboShopController.ComboItem.ComboPunch ? i_previewLevel : comboShopInfo.comboPunch);
		controller.BlitzPunchLevelUp(enum_item == ComboShopController.ComboItem.BlitzPunch ? i_previewLevel : comboShopInfo.blitzPunch);
		controller.BlitzKickLevelUp(enum_item == ComboShopController.ComboItem.BlitzKick ? i_previewLevel : comboShopInfo.blitzKick);

		List<NormalPlayerController.PLAYER_ACTIONS> list_actions = GetDemoActions();
		// A remote replay can run Play on an item that is not the one shown; coroutines cannot run
		// on an inactive object.
		if (list_actions.Count == 0 || !gameObject.activeInHierarchy)
		{
			return;
		}

		bool b_orientationIsRight = (curPosIdx == 0);
		curPosIdx = (curPosIdx == 0) ? 1 : 0;
		StartCoroutine(DemoRoutine(controller, list_actions, b_orientationIsRight));
	}

	/// <summary>
	/// Flashes the icon of the level on sale; owned levels stay lit and a maxed item has none.
	/// </summary>
	public void BlinkIcons()
	{
		b_blinkOn = !b_blinkOn;

		if (list_levelIcons == null || IsMaxLevel || !HasLevels)
		{
			return;
		}

		int i_iconIdx = i_curLevel;
		if (i_iconIdx >= 0 && i_iconIdx < list_levelIcons.Count && list_levelIcons[i_iconIdx] != null)
		{
			list_levelIcons[i_iconIdx].SetActive(b_blinkOn);
		}
	}

	private void OnDisable()
	{
		// Leaves no half-flashed icon behind when the player moves to another item.
		b_blinkOn = false;
		RefreshIcons();
	}

	private int GetLevel(ComboShopInfo comboShopInfo)
	{
		switch (enum_item)
		{
			case ComboShopController.ComboItem.BlitzPunch:
				return comboShopInfo.blitzPunch;
			case ComboShopController.ComboItem.BlitzKick:
				return comboShopInfo.blitzKick;
			case ComboShopController.ComboItem.ComboPunch:
				return comboShopInfo.comboPunch;
			case ComboShopController.ComboItem.ComboKick:
				return comboShopInfo.comboKick;
		}
		return 0;
	}

	private int GetPrice(int level)
	{
		if (i_prices == null || i_prices.Length == 0)
		{
			return 0;
		}

		int i_idx = HasLevels ? Mathf.Clamp(level, 0, i_prices.Length - 1) : 0;
		return i_prices[i_idx];
	}

	private void RefreshIcons()
	{
		if (list_levelIcons == null)
		{
			return;
		}

		for (int i = 0; i < list_levelIcons.Count; i++)
		{
			if (list_levelIcons[i] != null)
			{
				list_levelIcons[i].SetActive(i < i_curLevel);
			}
		}
	}

	private void RefreshPrice()
	{
		if (go_maxLevel != null)
		{
			go_maxLevel.SetActive(IsMaxLevel);
		}

		if (txt_price != null)
		{
			txt_price.gameObject.SetActive(!IsMaxLevel);
			txt_price.text = i_curPrice.ToString();
			txt_price.Commit();
		}
	}

	private List<NormalPlayerController.PLAYER_ACTIONS> GetDemoActions()
	{
		if (list_demoActions != null && list_demoActions.Count > 0)
		{
			return list_demoActions;
		}

		List<NormalPlayerController.PLAYER_ACTIONS> list_actions = new List<NormalPlayerController.PLAYER_ACTIONS>();
		switch (enum_item)
		{
			case ComboShopController.ComboItem.ComboPunch:
				list_actions.Add(NormalPlayerController.PLAYER_ACTIONS.PUNCH);
				list_actions.Add(NormalPlayerController.PLAYER_ACTIONS.PUNCH);
				list_actions.Add(NormalPlayerController.PLAYER_ACTIONS.PUNCH);
				list_actions.Add(NormalPlayerController.PLAYER_ACTIONS.PUNCH);
				break;
			case ComboShopController.ComboItem.ComboKick:
				list_actions.Add(NormalPlayerController.PLAYER_ACTIONS.PUNCH);
				list_actions.Add(NormalPlayerController.PLAYER_ACTIONS.PUNCH);
				list_actions.Add(NormalPlayerController.PLAYER_ACTIONS.PUNCH);
				list_actions.Add(NormalPlayerController.PLAYER_ACTIONS.KICK);
				break;
			case ComboShopController.ComboItem.BlitzPunch:
				list_actions.Add(NormalPlayerController.PLAYER_ACTIONS.BLITZ_PUNCH);
				break;
			case ComboShopController.ComboItem.BlitzKick:
				list_actions.Add(NormalPlayerController.PLAYER_ACTIONS.BLITZ_KICK);
				break;
		}
		return list_actions;
	}

	/// <summary>
	/// Sends the moves one by one the way the fighter's own input does, passing the attacks made so
	/// far so that consecutive hits chain into the combo. A move the fighter is not ready for is
	/// offered again on the next frame.
	/// </summary>
	private IEnumerator DemoRoutine(NormalPlayerController controller, List<NormalPlayerController.PLAYER_ACTIONS> list_actions, bool orientationIsRight)
	{
		yield return new WaitForSeconds(f_demoStartDelay);

		for (int i = 0; i < list_actions.Count; i++)
		{
			while (true)
			{
				if (controller == null)
				{
					yield break;
				}

				ActionStruct action = new ActionStruct();
				action.i_action = (int)list_actions[i];
				action.f_timeToCallNextAction = 0f;
				List<AttackInfo.ATTACK_TYPE> list_lastAttacks = controller.GetLastAttackTypes();
				action.list_attackTypes = (list_lastAttacks != null) ? new List<AttackInfo.ATTACK_TYPE>(list_lastAttacks) : new List<AttackInfo.ATTACK_TYPE>();
				action.b_side = orientationIsRight;

				if (controller.MakeAction(action, false, false))
				{
					break;
				}
				yield return null;
			}

			yield return new WaitForSeconds(f_demoActionInterval);
		}
	}
}
