/*
 * Wires test players to connected controllers at Start. For each assigned player whose id is below
 * the connected-controller count, the controller at that index becomes its original input. Only
 * player 1's controller is also associated with player 0. Each Life display is pointed at its
 * matching player controller.
 */
using UnityEngine;


public class InitTest : MonoBehaviour {
	public NormalPlayerController controller_player1;
	public NormalPlayerController controller_player2;
	public NormalPlayerController controller_player3;
	public NormalPlayerController controller_player4;

	public Life life_1;
	public Life life_2;
	public Life life_3;
	public Life life_4;

	public int i_player1Id = 0;
	public int i_player2Id = 1;
	public int i_player3Id = 2;
	public int i_player4Id = 3;

	public string str_scene;

	void Start () {
		// The Count check keeps the index inside the connected list; for example, with two
		// controllers connected, ids 2 and 3 are skipped.
		if(controller_player1 != null && PlatformEnvironment.GetConnectedControllerList().Count > i_player1Id) {
			controller_player1.GetPlayerInput().SetOriginalUserInput(PlatformEnvironment.GetConnectedControllerList()[i_player1Id]);
			PlatformEnvironment.GetConnectedControllerList()[i_player1Id].AssociateWithPlayer(0);
		}
		if(controller_player2 != null && PlatformEnvironment.GetConnectedControllerList().Count > i_player2Id)
			controller_player2.GetPlayerInput().SetOriginalUserInput(PlatformEnvironment.GetConnectedControllerList()[i_player2Id]);
		if(controller_player3 != null && PlatformEnvironment.GetConnectedControllerList().Count > i_player3Id)
			controller_player3.GetPlayerInput().SetOriginalUserInput(PlatformEnvironment.GetConnectedControllerList()[i_player3Id]);
		if(controller_player4 != null && PlatformEnvironment.GetConnectedControllerList().Count > i_player4Id)
			controller_player4.GetPlayerInput().SetOriginalUserInput(PlatformEnvironment.GetConnectedControllerList()[i_player4Id]);

		// Assigned even when the matching controller is null; Life then skips its update.
		if(life_1 != null)
			life_1.controller_target = controller_player1;
		if(life_2 != null)
			life_2.controller_target = controller_player2;
		if(life_3 != null)
			life_3.controller_target = controller_player3;
		if(life_4 != null)
			life_4.controller_target = controller_player4;
	}
	
	void Update () {
		// Loads str_scene when player 0 presses Start, but only if a scene name is set. Before
		// loading, it associates every connected controller with player -1.
		if (PlatformEnvironment.GetPlayerInput(0).StartPress && !string.IsNullOrEmpty(str_scene)) {
			for(int i=0; i<PlatformEnvironment.GetConnectedControllerList().Count; i++) {
				PlatformEnvironment.GetConnectedControllerList()[i].AssociateWithPlayer(-1);
			}
			Application.LoadLevel(str_scene);
		}
	}
}
