/*
 * Declares the serializable groups a player's settings are split into: anchors, animation clip
 * names, movement speeds, jump tuning, damage timing, grab rules and the attack set. Being
 * serializable, each group shows as its own section in the Unity inspector. The classes hold
 * values only and have no behaviour of their own.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerAnchorsInfo
{
    public GameObject go_lowerLeftAnchor;
    public GameObject go_upperRightAnchor;
    public GameObject go_centerAnchor;
}


[Serializable]
public class PlayerAnimationsInfo
{
	/// <summary>
	/// Each string names an animation. The Header attributes only group fields in the inspector and
	/// do not change any value.
	/// </summary>
	[Header("Idle Animations")]
    public string str_idle;
    public string str_fidget;

	[Header("Walk Animations")]
    public string str_walk;
    public string str_walkBack;

	[Header("Run Animations")]
    public string str_run;

	[Header("Jump Animations")]
	public string str_prepareToJump;
	public string str_jump;
	public string str_jumpAirborne;
    public string str_groundTouch;

	[Header("Block Animations")]
	public string str_block;

	[Header("Stun Animations")]
    public string str_stun;
	public string str_stunAnim;
    public string str_stunAir;
	public string str_stunRecovery;

	[Header("Dead Animations")]
	public string str_dead;
	public string str_deadAir;

	[Header("Grab Animations")]
	public string str_grab;

	[Header("Captured Animations")]
	public string str_captured;
	public string str_capturedHorizontal;
	public string str_capturedVertical;

	[Header("Special Animations")]
	public string str_bigSpecialStart;
	public string str_bigSpecialEnd;

	/// <summary>
	/// These fields sit among the animation names, but their header labels them as item names.
	/// </summary>
	[Header("Itens Names")]
	public string str_knife;
	public string str_bat;
	public string str_pipe;
	public string str_bottle;
	public string str_brokenBottle;

	[Header("Get Item Animations")]
	public string str_getItem;
	public string str_getItemReturn;

	[Header("With Itens Animations")]
	public string str_itemIdle;
	public string str_itemWalk;
	public string str_itemRun;
	public string str_itemJump;
	public string str_itemJumpAirborne;
	public string str_itemGetItem;
	public string str_itemGetItemReturn;

	/// <summary>
	/// Range limits inspector editing to 0..1, and the default of 0.5 gives an even chance.
	/// </summary>
	[Range(0,1)]
	public float f_animatedStunChance = 0.5f;

	[Header("Receive Damage")]
	public List<string> list_receiveDamageAnimations = new List<string>();

	public List<string> list_capturedHits = new List<string>();

}



[Serializable]
public class PlayerMovimentationInfo
{
	


	[Header("Walking Speed")]
	public Vector2 v2_walkingSpeed;

	[Header("Running Speed")]
	public Vector2 v2_runningSpeed;

	[Header("In Air Mobility")]
	public Vector2 v2_inAirHorizontalMobility;

	[Header("In Air After Running Mobility")]
	public Vector2 v2_inAirRunningHorizontalMobility;

	/// <summary>
	/// These limits are plain floats with no default, so they are zero until set.
	/// </summary>
	[Header("TODO - Temp")]
	public float f_upperLimit;
	public float f_lowerLimit;

	
}

[Serializable]
public class PlayerJumpInfo
{
	public bool b_prepareToJumpAnimationEnabled;
	public bool b_groundTouchAnimationFromJumpEnabled;

	[Header("Jump Velocity")]
	public float f_jumpPower;
	public float f_gravity;

	[Header("Jump States")]
	public bool b_jumpEnabled = true;

}


[Serializable]
public class PlayerDamageInfo
{
	[Header("Times")]
	public float f_timeToRecoveryFromStun;
	public float f_invincibilityTimeFromStunRecovery;
	public float f_deadTimeToDestroy;

	[Header("Stun Air Damage")]
	public AttackInfo attackInfo_stunAirDamage;

	[Header("Ignores")]
	public bool b_ignoreStun;
	public bool b_ignoreElementalDamage;

	/// <summary>
	/// Range keeps the factor between 0.1 and 1 in the inspector, and it defaults to 1.
	/// </summary>
	[Range(0.1f,1f)]
	[Header("Hit Factor")]
	public  float f_hitFactor = 1f;
}

[Serializable]
public class PlayerGrabInfo
{
	[Header("Grab Setup")]
	public int i_maxGrabHits;
	public float f_timeToBreakGrab;
	/// <summary>
	/// Defaults to 6 moves, while the other grab values start at zero.
	/// </summary>
	public int i_totalMovesToBreakCapture = 6;


}

[Serializable]
public class PlayerAttacksInfo
{
	[Header("Common Attacks")]
	public AttackInfo attackInfo_commonPunch;
	public AttackInfo attackInfo_commonKick;

	[Header("Jump Attacks")]
	public AttackInfo attackInfo_jumpPunch;
	public AttackInfo attackInfo_jumpKick;

	[Header("Area Special")]
	public AttackInfo attackInfo_areaSpecialAttack;

	/// <summary>
	/// Blitz attacks are lists, kept separately for standalone use and for use inside a combo,
	/// unlike the single attacks above them.
	/// </summary>
	[Header("Blitz Attack")]
	public List<AttackInfo> list_blitzPunch;
	public List<AttackInfo> list_blitzKick;

	public List<AttackInfo> list_blitzPunchInCombo;
	public List<AttackInfo> list_blitzKickInCombo;

	[Header("Combos")]
	public List<ComboList> list_combos;

	[Header("Combo Miss")]
	public AttackInfo attackInfo_punchBreak;
	public AttackInfo attackInfo_kickBreak;

	[Header("Grab Attack")]
	public AttackInfo attackInfo_grabCommonAttack;
	public AttackInfo attackInfo_grabFinisherAttack;
	public AttackInfo attackInfo_grabForwardThrow;
	public AttackInfo attackInfo_grabBackThrow;
	public AttackInfo attackInfo_grabSuplexThrow;

	[Header("Screen Specials")]
	public SpecialContent specialContent_specials;
	/// <summary>
	/// The special levels are lists of integers, kept alongside the special content they go with.
	/// </summary>
	public List<int> list_specialLevel1;
	public List<int> list_specialLevel2;

	[Header("Itens")]
	public AttackInfo attackInfo_itemAirAttack;
	public AttackInfo attackInfo_itemBlitzPunch;
	public AttackInfo attackInfo_itemBlitzKick;
	public AttackInfo attackInfo_itemThrown;
	public AttackInfo attackInfo_itemPunch;

	[Header("Heavy Itens")]
	public AttackInfo attackInfo_heavyItemAirAttack;
	public AttackInfo attackInfo_heavyItemBlitzPunch;
	public AttackInfo attackInfo_heavyItemBlitzKick;
	public AttackInfo attackInfo_heavyItemThrown;
	public AttackInfo attackInfo_heavyItemPunch;

}
