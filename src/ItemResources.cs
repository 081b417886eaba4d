/*
 * Holds inspector values for life, special and points, and sets up its blink timer and scene
 * presence on Start. Each LateUpdate it adjusts colliders, then moves, shadows and animates
 * itself. Its drop overrides detach it from any parent and send the drop to other clients unless
 * the caller blocks that.
 */
using UnityEngine;

public class ItemResources : Item {

	#region Inspector Variáveis
	[Header("Resources")] public float f_life;
	public float f_special;
	public int i_points;
	#endregion
	
	override public void Start () {
		base.Start();
		// Items placed in the scene take their current position as ground and are active at once;
		// the others start outside the scene.
		if(b_startInScene) {
			SetGroundReference(transform.position);
			f_currentTimeToStartBlink = f_timeToStartBlink;
			SetItemInScene(true);
		}
		else {
			f_currentTimeToStartBlink = f_timeToStartBlink;
			SetItemInScene(false);
		}
	}

	void LateUpdate() {

		if(StageController.IsGamePaused || StageController.SpecialInAction) {
			UpdateAnimation();
			return;
		}

		AdjustCollider();

		if(!GetItemInScene()) {
			return;
		}

		// While the item is in use, the blink countdown is held at its full value, so it starts
		// over on release, and the item does not move on its own.
		if(GetItemInUse()) {
			f_currentTimeToStartBlink = f_timeToStartBlink;
			return;
		}

		MovimentationProcessor();

		if(shadow_shadow != null) {
			shadow_shadow.UpdateShadow();
		}

		UpdateAnimation();
	}

	/// <summary>
	/// Derruba o item no chão.
	/// </summary>
	public override void DropItem (Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, bool blockRPC = false) {

		if(GetInDrop()) {
			return;
		}
		
		// The base call is always given true for blockRPC. This override sends the generic drop
		// message itself, below, when the caller's blockRPC is false.
		base.DropItem(startPosition, groundPosition, orientationIsRight, true);
		
		transform.parent = null;

		if(!blockRPC) {
			RPCSendGenericItemDrop(startPosition, groundPosition, orientationIsRight);
		}
	}
	/// <summary>
	/// Derruba o item no chão com uma velocidade.
	/// </summary>
	public override void DropItem(Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, Vector2 speed, bool blockRPC = false) {

		if(GetInDrop()) {
			return;
		}

		transform.parent = null;
		base.DropItem(startPosition, groundPosition, orientationIsRight, speed, true);
		
		if(!blockRPC) {
			RPCSendGenericItemDrop(startPosition, groundPosition, orientationIsRight, speed);
		}
	}
}
