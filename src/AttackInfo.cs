/*
 * Describes one attack move: its type, current level, enable flags and a list of
 * AttackConfigurations with one entry per level. GetAttackConfigurations picks the entry for
 * i_level, and the hit-tracking methods read their flags from that entry. When the chosen entry
 * has both b_blinkDamage and b_forceStun, AddTargetToCancelHits records hit PlayerControllers and
 * GetIgnoreDamageForMultiHit reports them as already hit. ResetList or ResetLevel then clears the
 * record. ConvertSequenceInInputList turns a facing-relative move sequence into concrete inputs.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AttackInfo {

	public enum HIT_SPARK_COLOR{
		Spark_White,
		Spark_Black,
		Spark_Blue,
		Spark_Dark_Blue,
		Spark_Dark_Purple,
		Spark_Dark_Yellow,
		Spark_Gray,
		Spark_Green,
		Spark_Pink,
		Spark_Purple,
		Spark_Red,
		Spark_Yellow
	}

	public enum ATTACK_TYPE{
		NONE,
		PUNCH,
		KICK,
		GRAB_HIT,
		THROW,
		SPECIAL_MOVE,
		SPECIAL_AREA,
		SPECIAL_SCREEN,
		AIR_KICK,
		AIR_PUNCH,
		BLITZ_PUNCH,
		BLITZ_KICK
	}
	
	public enum ATTACK_EFFECT{
		NONE,
		ICE,
		THUNDER,
		BURN,
		MUMMY,
		STONE,
		WIND
	}
	
	public enum ATTACK_SEQUENCE{
		NONE,
		PUNCH,
		KICK,
		FRONT,
		BACK,
		UP,
		DOWN,
		JUMP
	}

	[Header("Attack Inputs")]
	public ATTACK_TYPE enum_attackType;
	
	[Header("Attack Level")]
	public int i_level = 0;
	
	[Header("Attack Enabled")]
	public bool b_attackEnabled = true;
	public bool b_attackDisplacementEnabled = true;

	[Header("Attack info for each level")]
	public List<AttackConfigurations> list_configurations = new List<AttackConfigurations>();

	/// <summary>
	/// Because it is private and has no SerializeField, Unity does not serialize it. The copy
	/// constructor does not copy it either. Each method that uses it first re-creates it if it is
	/// null.
	/// </summary>
	List<PlayerController> list_playerController = new List<PlayerController>();

	public AttackInfo(){
	
	}

	/// <summary>
	/// Each configuration is copied through AttackConfigurations' copy constructor, so the new list
	/// holds new objects. A null entry ends the whole constructor, not just the loop. For example,
	/// the list [A, null, B] copies only A.
	/// </summary>
	public  AttackInfo(AttackInfo info){
		if(info == null){
			return;
		}
		
		this.b_attackEnabled = info.b_attackEnabled;
		this.b_attackDisplacementEnabled = info.b_attackDisplacementEnabled;
		this.enum_attackType = info.enum_attackType;
		this.i_level = info.i_level;
		
		foreach(AttackConfigurations config in info.list_configurations){
			if(config == null){ 
				return;
			}
			
			AttackConfigurations newConfig = new AttackConfigurations(config);
			this.list_configurations.Add(newConfig);
		}
	}

	/// <summary>
	/// Returns the stored instance, so changes to the result change the list entry. On a null or
	/// empty list, it returns a new default object on every call. Levels past the end clamp to the
	/// last entry: with 3 entries and i_level 5, 3 &lt;= 5 gives index 2. A negative i_level
	/// reaches the indexer and throws.
	/// </summary>
	public AttackConfigurations GetAttackConfigurations(){
		if(this.list_configurations == null){
			return new AttackConfigurations();
		}

		if(this.list_configurations.Count == 0){
			return new AttackConfigurations();
		}

		if(this.list_configurations.Count <= this.i_level){
			return this.list_configurations[this.list_configurations.Count-1];
		} else {
			return this.list_configurations[this.i_level];
		}
	}

	/// <summary>
	/// Resetting also forgets which targets were already hit.
	/// </summary>
	public void ResetLevel(){
		this.i_level = 0;
		this.ResetList ();
	}

	/// <summary>
	/// This has no upper bound. Levels beyond the list keep using the last configuration.
	/// </summary>
	public void LevelUp(){
		this.i_level++;
	}

	/// <summary>
	/// The level is stored without a range check. It must not be negative, or
	/// GetAttackConfigurations will throw.
	/// </summary>
	public void ForceLevel(int level){
		this.i_level = level;
	}

	/// <summary>
	/// The target is recorded only when the current level's configuration has both b_blinkDamage
	/// and b_forceStun. Duplicates are added again, which Contains still treats as one hit.
	/// </summary>
	public void AddTargetToCancelHits(PlayerController controller){
		if(this.GetAttackConfigurations() == null || controller == null){
			return;
		}

		if(!this.GetAttackConfigurations().b_blinkDamage ||
			!this.GetAttackConfigurations().b_forceStun){
			return;
		}

		if(this.list_playerController == null){ 
			this.list_playerController = new List<PlayerController>();
		}

		this.list_playerController.Add (controller);
	}

	/// <summary>
	/// Returns true for a null controller. It returns false when the configuration lacks either
	/// flag, so every hit deals damage. Otherwise it returns true only for a controller already
	/// recorded, so each target takes damage once until the list is cleared.
	/// </summary>
	public bool GetIgnoreDamageForMultiHit(PlayerController controller){
		bool ignoreDamage = true;
		if(this.GetAttackConfigurations() == null || controller == null){
			return ignoreDamage;
		}

		ignoreDamage = false;
		if(!this.GetAttackConfigurations().b_blinkDamage ||
		   !this.GetAttackConfigurations().b_forceStun){
			return ignoreDamage;
		}

		if(this.list_playerController == null){ 
			this.list_playerController = new List<PlayerController>();
		}

		ignoreDamage = this.list_playerController.Contains(controller);
		return ignoreDamage;
	}

	public void ResetList(){
		if(this.list_playerController == null){ 
			this.list_playerController = new List<PlayerController>();
		}

		this.list_playerController.Clear ();
	}

	/// <summary>
	/// FRONT and BACK depend on facing. Facing right, [BACK, FRONT, PUNCH] becomes [LEFT, RIGHT,
	/// PUNCH]; facing left, it becomes [RIGHT, LEFT, PUNCH]. NONE adds nothing, so the result can
	/// be shorter than seq.
	/// </summary>
	public static List<PlayerInput.INPUT_TYPE> ConvertSequenceInInputList(List<ATTACK_SEQUENCE> seq, bool orientationIsRight){
		List<PlayerInput.INPUT_TYPE> inputL = new List<PlayerInput.INPUT_TYPE>();
		for (int i = 0; i < seq.Count; i++) {
			switch(seq[i]){
				case ATTACK_SEQUENCE.FRONT:
					if(orientationIsRight){
						inputL.Add(PlayerInput.INPUT_TYPE.RIGHT);
					} else {
						inputL.Add(PlayerInput.INPUT_TYPE.LEFT);
					}
				break;
				case ATTACK_SEQUENCE.BACK:
					if(orientationIsRight){
						inputL.Add(PlayerInput.INPUT_TYPE.LEFT);
					} else {
						inputL.Add(PlayerInput.INPUT_TYPE.RIGHT);
					}
				break;
				case ATTACK_SEQUENCE.UP:
					inputL.Add(PlayerInput.INPUT_TYPE.UP);
				break;
				case ATTACK_SEQUENCE.DOWN:
					inputL.Add(PlayerInput.INPUT_TYPE.DOWN);
				break;
				case ATTACK_SEQUENCE.PUNCH:
					inputL.Add(PlayerInput.INPUT_TYPE.PUNCH);
				break;
				case ATTACK_SEQUENCE.KICK:
					inputL.Add(PlayerInput.INPUT_TYPE.KICK);
				break;
				case ATTACK_SEQUENCE.JUMP:
					inputL.Add(PlayerInput.INPUT_TYPE.JUMP);
				break;
			}
		}

		return inputL;
	}
}
