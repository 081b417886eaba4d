/*
 * A serializable record of one action: attack types, action index, delay until the next action and
 * flags, with Reset restoring defaults.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ActionStruct 
{
	public List<AttackInfo.ATTACK_TYPE> list_attackTypes = new List<AttackInfo.ATTACK_TYPE>();
	public int i_action;
	public float f_timeToCallNextAction;
	public bool b_clear;
	public int i_randomNumber;
	public bool b_side;
	public bool b_lastHitBoss;

	public ActionStruct()
	{
	}

	public void Reset()
	{
		// A null list is recreated first so that Clear cannot throw.
		if(list_attackTypes == null)
			list_attackTypes = new List<AttackInfo.ATTACK_TYPE>();
		
		list_attackTypes.Clear();
		i_action = 0;
		f_timeToCallNextAction = 0;
		b_clear = false;
		i_randomNumber = 0;
		b_side = false;
	}
}
