/*
 * Holds two static boolean flags that other code sets and reads.
 */
using UnityEngine;

public class CreditsController : MonoBehaviour {
	
	public static bool TriggeredFromMenu
	{
		get;
		set;
	}
	
	public static bool GoTo3DScene
	{
		get;
		set;
	}
	
}
