/*
 * Each frame, reads the bomb timer's remaining seconds and splits them into minutes and two-digit
 * seconds across three text meshes; for example, 125 becomes "205".
 */
using UnityEngine;

public class BombCounterView : MonoBehaviour
{
	public BombTimeEvent BombTime;
	public tk2dTextMesh[] Digits;
	
	void Update()
	{
		int time = BombTime.GetRemainingTime();
		
		int minutes = time / 60;
		int seconds = time - (60 * minutes);
		
		string timer = minutes.ToString() + seconds.ToString("00");
		
		for (int i = 0; i < 3; i++)
			Digits[i].text = timer[i].ToString();
	}
}
