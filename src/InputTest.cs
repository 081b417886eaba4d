/*
 * Binds the first connected controller to player 0 and maps its START input to the 1 key. Update
 * then checks START and the M and H keys every frame.
 */
using UnityEngine;

public class InputTest : MonoBehaviour {
	
	private Platform.MasterInput masterInput;
	private Platform.IPlatformInput playerInput;

	StageController stageController = null;

	// Use this for initialization
	void Start () {
		stageController = FindObjectOfType(typeof(StageController)) as StageController;

		PlatformEnvironment.GetConnectedControllerList()[0].AssociateWithPlayer( 0 );

		playerInput = PlatformEnvironment.GetPlayerInput(0);
		// The Unity key code is passed as a plain int binding value.
		playerInput.SetKeyBinding(PlayerInput.INPUT_TYPE.START, (int)KeyCode.Alpha1);
	}
	
	// Update is called once per frame
	void Update () {
		if(playerInput.StartPress) {
			// Built fresh on each START press, for slot 0.
			PlayerSlot playerSlot = new PlayerSlot( 0 , true );
			PlayableCharacter jurasCharInfo = PlayableCharacterList.GetCharacter(1);
		}
		if(Input.GetKeyDown(KeyCode.M)) {
		}
		if(Input.GetKeyDown(KeyCode.H)) {
			// Looks up the StageController again on each H press instead of using the reference
			// cached in Start.
			StageController stgCon = FindObjectOfType(typeof(StageController)) as StageController;
			// The enemy list is walked only when the stage reports at least one player.
			if(stgCon.GetPlayers().Count > 0) {
				foreach (PlayerController enemyCtrl in stgCon.GetEnemyList())
				{
				}
			}
		}
	}
}
