/*
 * Opens a dialog box on a given text id and keeps the action running until the box raises
 * OnEndText. It ends at once when no box is set or cutscene dialogs are off.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class ActionDialog : AC.Action
{
	[SerializeField] private DialogBox dialogObject;
	[SerializeField] private int _dialogId;

	private bool _interact;

	public ActionDialog() {
		isDisplayed = true;
		title = "Action: Dialog";
	}

	public override float Run() {

		if ( dialogObject == null ) {
			isRunning = false;
			return 0f;
		}

		SaveData saveData = PlatformEnvironment.GetAppOwnerSaveData();

		if( !GameState.currentCutsceneDialogsEnabled )
		{
			isRunning = false;
			return 0f;
		}

		// _interact stops repeated calls from starting the dialog again; it is cleared 0.2 seconds
		// after Finish.
		if ( !_interact ) {
			isRunning = true;
			_interact = true;
			dialogObject.SendMessage( "Interact" );
			// Finish removes this handler again, so each dialog run holds only one subscription.
			dialogObject.OnEndText += Finish;
			dialogObject.GetText( _dialogId );
		}

		return 0f;
	}

	private void Finish() {
		isRunning = false;
		dialogObject.OnEndText -= Finish;
		dialogObject.StartCoroutine( WaitAndEnable() );
	}

	private IEnumerator WaitAndEnable() {
		// Until this delay is over, _interact stays true, so a Run call in that time starts
		// nothing and returns 0.
		yield return new WaitForSeconds( 0.2f );
		_interact = false;
	}
}
