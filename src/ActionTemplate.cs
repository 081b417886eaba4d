/*
 * The first Run returns defaultPauseTime as a wait and marks the action as running; the next call
 * ends it and returns 0.
 */
using UnityEngine;

[System.Serializable]
public class ActionTemplate : AC.Action
{
	public ActionTemplate() {
		isDisplayed = true;
		title = "Action: Template";
	}

	public override float Run() {
		if ( !isRunning ) {
			isRunning = true;

			// Set default time
			return defaultPauseTime;
		}
		else {
			isRunning = false;
			return 0;
		}
	}
}
