/*
 * Holds one shared integer score constant; the class keeps no state.
 */
using UnityEngine;

public class ScoreValues {
	
	public const int C_i_hitPoints = 10;

	public ScoreValues () {}
}
