/*
 * Holds an enemy's minimum, middle and maximum walk-back distances as Vector2 values.
 */
using UnityEngine;

public class EnemyVO{
	public Vector2 v2_minWalkBackDistance;
	public Vector2 v2_middleWalkBackDistance;
	public Vector2 v2_maxWalkBackDistance;
	
	public EnemyVO(){
		
	}
}
