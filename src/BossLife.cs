/*
 * Holds Inspector-edited life values for the boss, with one group for each player count from one
 * to four; each group has a life amount and two range values, and this file only stores them.
 */
using UnityEngine;

[System.Serializable]
public class BossLife{
	[Header("Life One")]
	public float f_lifeForOnePlayer;
	public float f_firstRangeForOnePlayer;
	public float f_secondRangeForOnePlayer;

	[Header("Life Two")]
	public float f_lifeForTwoPlayer;
	public float f_firstRangeForTwoPlayer;
	public float f_secondRangeForTwoPlayer;

	[Header("Life Three")]
	public float f_lifeForThreePlayer;
	public float f_firstRangeForThreePlayer;
	public float f_secondRangeForThreePlayer;

	[Header("Life Four")]
	public float f_lifeForFourPlayer;
	public float f_firstRangeForFourPlayer;
	public float f_secondRangeForFourPlayer;

}
