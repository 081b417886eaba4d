/*
 * Runs a game item's life in a stage: its visibility, a drop arc or a flat throw, frame-synced
 * colliders, a blink countdown that ends in removal, and Photon ownership and RPC sync. DropItem
 * and ThrowItem set the motion flags and starting speeds. The MovimentationProcessor override then
 * picks DropMovimentation or ThrownMovimentation, moves the transform and lands the item on its
 * ground reference. Start registers the item with the StageController and OnDestroy unregisters
 * it. RemoveItemFromGame is the single exit path: it notifies DestroyItem and then destroys the
 * object over the network or locally.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Item : DynamicObject
{
	/// <summary>
	/// Of these values, only FOOD and GAME change behaviour here: AdjustCollider deactivates their
	/// colliders while the item is in the air.
	/// </summary>
	public enum ITEM_TYPE
	{
		NONE,
		WEAPON,
		FOOD,
		GAME,
		TRON,
		PAPER
	}

	/// <summary>
	/// Called by RemoveItemFromGame with this item before destruction, and only on the instance
	/// that owns the item.
	/// </summary>
	public System.Action<Item> DestroyItem;

	[Header("Network")]
	public PhotonView pv_photonView;
	public string str_resourcersPath;

	[Header("Basic Setup")]
	public tk2dSprite spr_sprite;
	public tk2dSpriteAnimator sprAnim_animator;
	public Shadow shadow_shadow;
	public bool b_startInScene = false;

	[Header("Animation")]
	public string str_inGroundAnimation;
	public string str_dropAnimation;

	[Header("Blink Destroy")]
	public float f_timeToStartBlink;
	public float f_timeToDestroyAfterBlink;
	/// <summary>
	/// Used both as the wait between blink toggles and as part of what each toggle subtracts from
	/// the remaining blink time.
	/// </summary>
	public float f_blinkTime;

	[Header("Drop")]
	public float f_gravity;
	public float f_xSpeed;
	public float f_xSpeedMin;
	public float f_xSpeedDrag;
	public float f_ySpeed;

	[Header("Throw")]
	public bool b_authorizeThrow;

	[Header("Colliders")]
	public List<ItemColliderInfo> list_colliders = new List<ItemColliderInfo>();

	[Header("Generic Type")]
	public ITEM_TYPE enum_type;

	protected float f_currentTimeToStartBlink;
	protected float f_currentTimeToFinishBlink;
	/// <summary>
	/// Set by StartBlink so that only one BlinkRoutine runs at a time.
	/// </summary>
	protected bool b_inBlink;

	protected float f_currentXPower;
	protected float f_currentYPower;
	/// <summary>
	/// Reset to zero at the start of each MovimentationProcessor call and set only by
	/// DropMovimentation.
	/// </summary>
	protected float f_displacementToAddInXAxis;

	/// <summary>
	/// The animation frame colliders were last built for; AdjustCollider skips rebuilding while the
	/// frame stays the same.
	/// </summary>
	protected tk2dSpriteAnimationFrame sprAnimFrame_lastFrame;

	/// <summary>
	/// Horizontal throw speed, floor and drag given to ThrowItem, used in place of the drop values
	/// while thrown.
	/// </summary>
	protected float f_forcedXSpeed;
	protected float f_forcedXSpeedMin;
	protected float f_forcedXSpeedDrag;

	/// <summary>
	/// Reused by GenerateWalkArea on every call, so it holds only the most recently generated box.
	/// </summary>
	AABBObject aabb_area = new AABBObject();

	bool b_inUse = false;
	bool b_blockUse = false;
	bool b_itemInScene = false;

	bool b_thrown = false;
	bool b_inDrop = false;

	NormalPlayerController controller_myOwner;

	protected ItemAudioBank audioBank_item;

	StageController stageController_controller;

	/// <summary>
	/// Keeps registration with the StageController to one add and one matching remove.
	/// </summary>
	bool b_addInGlobalList = false;

	/// <summary>
	/// The StageController lookup must come before AddItemInGlobalList, which does nothing without
	/// a controller; if none exists, the item is never registered.
	/// </summary>
	public virtual void Start () 
	{
		if (stageController_controller == null)
		{
			stageController_controller = FindObjectOfType<StageController>();
		}
		
		if (pv_photonView == null)
		{
			pv_photonView = GetComponent<PhotonView>();
		}
		
		AddItemInGlobalList();
	}

	public virtual void OnDestroy ()
	{
		RemoveItemFromGlobalList();
	}

	/// <summary>
	/// Hiding sets the alpha to 0 and disables every collider. Showing only restores the alpha;
	/// colliders come back through AdjustCollider. The shadow takes the sprite's RGB with the same
	/// alpha.
	/// </summary>
	public void SetItemInScene (bool inScene)
	{
		b_itemInScene = inScene;
		float alpha = 1;
		if (inScene == false)
		{
			alpha = 0;
		}
		
		if (inScene == false)
		{
			foreach (ItemColliderInfo colliderInfo in list_colliders)
			{
				colliderInfo.DisableCollider();
			}
		}

		if (spr_sprite == null)
		{
			return;
		}
		
		spr_sprite.color = new Color(spr_sprite.color.r, spr_sprite.color.g, spr_sprite.color.b, alpha);

		if (shadow_shadow == null)
		{
			return;
		}

		if (shadow_shadow.spr_shadow == null)
		{
			return;
		}

		shadow_shadow.spr_shadow.color = new Color(spr_sprite.color.r, spr_sprite.color.g, spr_sprite.color.b, alpha);
	}

	public bool GetItemInScene ()
	{
		return b_itemInScene;
	}

	public virtual void SetItemInUse (bool inUse)
	{
		b_inUse = inUse;
	}

	public bool GetItemInUse ()
	{
		return b_inUse;
	}

	public void SetBlockedItem (bool blocked)
	{
		b_blockUse = blocked;
	}

	public bool GetBlockedItem ()
	{
		return b_blockUse;
	}

	/// <summary>
	/// Always stores the owner. Online, it asks for the item's PhotonView only when the new owner
	/// is the local player and the two views have different owners. A null owner stores null and
	/// sends nothing.
	/// </summary>
	public void SetPlayerOwner (NormalPlayerController owner)
	{
		controller_myOwner = owner;

		if (GameState.isOnline == false)
		{
			return;
		}
		else if (GetPlayerOwner() == null)
		{
			return;
		}
		else if (GetPhotonView() == null)
		{
			return;
		}
		else if (GetPlayerOwner().GetPhotonView() == null)
		{
			return;
		}
		else if (GetPlayerOwner().GetPlayerIsOwner() == false)
		{
			return;
		}
		else if (GetPhotonView().ownerId == GetPlayerOwner().GetPhotonView().ownerId)
		{
			return;
		}
		
		Debug.Log(GetPhotonView().ownerId + " + " + GetPlayerOwner().GetPhotonView().ownerId);
		RequestOwnershipItem(GetPlayerOwner().GetPhotonView().viewID);
	}

	public NormalPlayerController GetPlayerOwner ()
	{
		return controller_myOwner;
	}

	public bool GetItemInAir ()
	{
		return InAir;
	}

	public bool GetThrownItem ()
	{
		return b_thrown;
	}

	public bool GetInDrop ()
	{
		return b_inDrop;
	}

	protected void SetInDrop (bool inDrop)
	{
		b_inDrop = inDrop;
	}

	/// <summary>
	/// With no room or no PhotonView the item counts as owned, so offline play runs every
	/// owner-only path.
	/// </summary>
	public bool GetItemIsOwner ()
	{
		if (PhotonNetwork.room == null)
		{
			return true;
		}
		else if (GetPhotonView() == null)
		{
			return true;
		}

		return GetPhotonView().isMine;
	}

	public PhotonView GetPhotonView ()
	{
		return pv_photonView;
	}

	/// <summary>
	/// Starts a drop from the configured f_xSpeed and f_ySpeed and clears the player owner. The
	/// item lands once MovimentationProcessor brings it down to groundPosition.
	/// </summary>
	public virtual void DropItem (Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, bool blockRPC = false)
	{
		gameObject.SetActive(true);

		SetItemInScene(true);
		SetItemInUse(false);

		SetGroundReference(groundPosition);
		transform.position = startPosition;
		OrientationIsRight = orientationIsRight;

		f_currentXPower = f_xSpeed;
		f_currentYPower = f_ySpeed;

		InAir = true;
		b_inDrop = true;
		b_thrown = false;

		controller_myOwner = null;
	}

	/// <summary>
	/// Same as the other DropItem, but the starting horizontal and upward powers come from speed.
	/// </summary>
	public virtual void DropItem (Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, Vector2 speed, bool blockRPC = false)
	{
		gameObject.SetActive(true);

		SetItemInScene(true);
		SetItemInUse(false);

		SetGroundReference(groundPosition);
		transform.position = startPosition;
		OrientationIsRight = orientationIsRight;

		f_currentXPower = speed.x;
		f_currentYPower = speed.y;
		
		InAir = true;
		b_inDrop = true;
		b_thrown = false;

		controller_myOwner = null;
	}
	
	/// <summary>
	/// Unlike DropItem, this keeps the player owner and leaves f_currentYPower as it was.
	/// ThrownMovimentation gives no vertical speed, so the item slides along its start height.
	/// </summary>
	public virtual void ThrowItem (Vector3 startPosition, Vector2 groundPosition, bool orientationIsRight, float xSpeed, float xSpeedMin, float xSpeedDrag)
	{
		if (b_authorizeThrow == false)
		{
			return;
		}

		gameObject.SetActive(true);

		SetItemInScene(true);
		SetItemInUse(false);

		SetGroundReference(groundPosition);
		transform.position = startPosition;
		OrientationIsRight = orientationIsRight;

		InAir = true;
		b_inDrop = false;
		b_thrown = true;

		f_forcedXSpeed = xSpeed;
		f_forcedXSpeedMin = xSpeedMin;
		f_forcedXSpeedDrag = xSpeedDrag;
	}

	/// <summary>
	/// Picks the speed for the current state, moves by speed times Time.deltaTime, and clamps a
	/// drop to the collision map. It then lands the item or updates its ground reference.
	/// </summary>
	protected override void MovimentationProcessor ()
	{
		f_displacementToAddInXAxis = 0;

		if (GetItemInAir() == true)
		{
			if (b_thrown == true)
			{
				ThrownMovimentation();
			}
			else if (b_inDrop == true)
			{
				DropMovimentation();
			}
			else
			{
				SetCurrentSpeed(Vector2.zero);
			}
		}
		else
		{
			SetCurrentSpeed(Vector2.zero);
		}

		transform.Translate(GetCurrentSpeed() * Time.deltaTime);

		// While dropping, the ground point is checked against the collision map; if it was moved,
		// only the item's x is snapped to it so the arc continues.
		if (GetInDrop() == true)
		{
			Vector2 groundPosition = GetGroundReference();
			Vector2 previusAdjustedPosition = groundPosition;

			groundPosition = CalculateValidPoint(groundPosition);

			if (previusAdjustedPosition != groundPosition)
			{
				transform.position = new Vector3(groundPosition.x, transform.position.y, transform.position.z);
			}
		}
		
		if (GetItemInAir() == true)
		{
			// Lands only when the item is at or below ground and no upward power remains, so a
			// drop starting below ground still rises first. Landing clears all three motion flags
			// and snaps y to the ground.
			if (transform.position.y <= GetGroundReference().y && f_currentYPower <= 0)
			{
				InAir = false;
				b_inDrop = false;
				b_thrown = false;

				transform.position = new Vector3(transform.position.x, GetGroundReference().y, transform.position.z);
			}

			// In the air the ground reference follows x but keeps its height; on the ground it
			// follows the full position.
			SetGroundReference(transform.position.x, GetGroundReference().y);
		}
		else
		{
			SetGroundReference(transform.position);
		}
	}

	/// <summary>
	/// Example: f_xSpeed 6, drag 4, min 5 and deltaTime 0.5 give 6 - 2 = 4, clamped to 5. Facing
	/// left makes it -5.
	/// </summary>
	protected void DropMovimentation ()
	{
		Vector2 newSpeed = new Vector2();
		float xPower = 0;
		
		f_currentXPower -= f_xSpeedDrag * Time.deltaTime;

		if (f_currentXPower < f_xSpeedMin)
		{
			f_currentXPower = f_xSpeedMin;
		}

		xPower = f_currentXPower;

		if (OrientationIsRight == false)
		{
			xPower = -xPower;
		}

		newSpeed.x = xPower;

		if (InAir)
		{
			// Extra x displacement for this frame, using DynamicObject's GetFrameTime rather than
			// Time.deltaTime.
			f_displacementToAddInXAxis = xPower * GetFrameTime();
		}
		
		float yPower = 0;
		
		// While rising, the speed is the average of the old and new power. Example: power 10,
		// gravity 20, deltaTime 0.1 gives new power 8 and speed (10 + 8) / 2 = 9. Because of
		// Mathf.Abs, a step that crosses zero (1 to -1) still gives +1.
		if (f_currentYPower > 0)
		{
			float lastPower = f_currentYPower;

			f_currentYPower -= Mathf.Abs(f_gravity) * Time.deltaTime;
			
			yPower = (lastPower + Mathf.Abs(f_currentYPower)) / 2;
		}
		else if (GetItemInAir() == true)
		{
			f_currentYPower = 0;
			yPower = GetCurrentSpeed().y + -Mathf.Abs(f_gravity) * Time.deltaTime;
		}
		
		newSpeed.y = yPower;
		
		SetCurrentSpeed(newSpeed);
	}

	/// <summary>
	/// The horizontal speed decays linearly to its floor and the vertical speed is always zero, so
	/// a thrown item moves flat.
	/// </summary>
	protected void ThrownMovimentation ()
	{
		Vector2 newSpeed = new Vector2();
		float xPower = 0;
		
		f_forcedXSpeed -= f_forcedXSpeedDrag * Time.deltaTime;
		
		if (f_forcedXSpeed < f_forcedXSpeedMin)
		{
			f_forcedXSpeed = f_forcedXSpeedMin;
		}

		xPower = f_forcedXSpeed;
		
		if (OrientationIsRight == false)
		{
			xPower = -xPower;
		}

		newSpeed.x = xPower;

		float yPower = 0;

		newSpeed.y = yPower;
		
		SetCurrentSpeed(newSpeed);
	}

	/// <summary>
	/// Pauses the animator during a game pause or special action, mirrors the sprite, and restarts
	/// the ground or drop clip at frame 0 when AuthorizePlayAnimation allows it.
	/// </summary>
	protected virtual void UpdateAnimation ()
	{
		if (sprAnim_animator == null)
		{
			return;
		}

		sprAnim_animator.Paused = StageController.IsGamePaused|| StageController.SpecialInAction;

		ChangeSpriteOrientation();

		if (GetItemInAir() == false)
		{
			if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_inGroundAnimation, true) == true)
			{
				sprAnim_animator.PlayFromFrame(sprAnim_animator.GetClipByName(str_inGroundAnimation), 0);
			}
		}
		else
		{
			if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_dropAnimation, false) == true)
			{
				sprAnim_animator.PlayFromFrame(sprAnim_animator.GetClipByName(str_dropAnimation), 0);
			}
		}
	}

	/// <summary>
	/// Facing left is a 180° turn around Y rather than a negative scale. The animator's local x is
	/// reset to 0 in both directions.
	/// </summary>
	protected void ChangeSpriteOrientation ()
	{
		if (sprAnim_animator == null)
		{
			return;
		}

		if (OrientationIsRight == true)
		{
			float orientation = 0;
			
			sprAnim_animator.transform.localRotation = Quaternion.Euler(sprAnim_animator.transform.localRotation.eulerAngles.x, orientation, sprAnim_animator.transform.localRotation.eulerAngles.z);
			sprAnim_animator.transform.localPosition = new Vector3(0, sprAnim_animator.transform.localPosition.y, sprAnim_animator.transform.localPosition.z);
		}
		else
		{
			float orientation = 180;
			
			sprAnim_animator.transform.localRotation = Quaternion.Euler(sprAnim_animator.transform.localRotation.eulerAngles.x, orientation, sprAnim_animator.transform.localRotation.eulerAngles.z);
			sprAnim_animator.transform.localPosition = new Vector3(0, sprAnim_animator.transform.localPosition.y, sprAnim_animator.transform.localPosition.z);
		}
	}

	/// <summary>
	/// The order matters. A blocked item loses its colliders, but the next checks still run. A
	/// hidden item, or a FOOD or GAME item in the air, only has its collider objects deactivated.
	/// Otherwise colliders are rebuilt only when the animation frame changes.
	/// </summary>
	protected virtual void AdjustCollider ()
	{
		if (spr_sprite == null || sprAnim_animator == null)
		{
			return;
		}

		if (GetBlockedItem() == true)
		{
			foreach (ItemColliderInfo itemColliderInfo in list_colliders)
			{
				if (itemColliderInfo.gameObject.activeSelf == true)
				{
					itemColliderInfo.DisableCollider();
					itemColliderInfo.gameObject.SetActive(false);
				}
			}
		}

		if (GetItemInScene() == false || (InAir == true && (GetItemType() == ITEM_TYPE.FOOD || GetItemType() == ITEM_TYPE.GAME)))
		{
			foreach (ItemColliderInfo itemColliderInfo in list_colliders)
			{
				if (itemColliderInfo == null)
				{
					continue;
				}
				else if (itemColliderInfo.gameObject.activeSelf == true)
				{
					itemColliderInfo.gameObject.SetActive(false);
				}
			}

			return;
		}

		if (sprAnim_animator.CurrentClip == null)
		{
			return;
		}

		if (sprAnimFrame_lastFrame != null && sprAnimFrame_lastFrame == sprAnim_animator.CurrentClip.GetFrame(sprAnim_animator.CurrentFrame))
		{
			return;
		}

		sprAnimFrame_lastFrame = sprAnim_animator.CurrentClip.GetFrame(sprAnim_animator.CurrentFrame);

		// All slots are freed first, so each C_BODY or C_HIT definition on the current sprite
		// takes the next free slot in list order. Definitions beyond the pool size, or with other
		// names, are ignored.
		foreach (ItemColliderInfo itemColliderInfo in list_colliders)
		{
			itemColliderInfo.DisableCollider();
		}

		foreach (tk2dSpriteColliderDefinition colliderDefinition in spr_sprite.CurrentSprite.customColliders)
		{
			switch (colliderDefinition.name)
			{
			case "C_BODY":
				foreach (ItemColliderInfo itemColliderInfo in list_colliders)
				{
					if (itemColliderInfo.GetColliderInUse() == false)
					{
						ConfigureCollider(itemColliderInfo, colliderDefinition);
						break;
					}
				}

				break;
			case "C_HIT":
				foreach (ItemColliderInfo itemColliderInfo in list_colliders)
				{
					if (itemColliderInfo.GetColliderInUse() == false)
					{
						ConfigureCollider(itemColliderInfo, colliderDefinition);
						break;
					}
				}

				break;
			}
		}

		// Slots left unclaimed this frame are deactivated.
		foreach (ItemColliderInfo itemColliderInfo in list_colliders)
		{
			if (itemColliderInfo.GetColliderInUse() == false)
			{
				itemColliderInfo.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// The scale is the transform scale times the tk2d sprite scale. Example: origin x 0.5 with
	/// scale 2 gives 1; facing left gives -1, and an angle of 30 becomes -30. Position is set
	/// locally but rotation is set in world space.
	/// </summary>
	protected void ConfigureCollider (ItemColliderInfo collider, tk2dSpriteColliderDefinition colliderDefinition)
	{
		if (collider.GetCollider() == null)
		{
			return;
		}

		Vector3 scale = new Vector3(spr_sprite.transform.localScale.x * spr_sprite.scale.x, spr_sprite.transform.localScale.y * spr_sprite.scale.y, spr_sprite.transform.localScale.z * spr_sprite.scale.z);

		collider.SetColliderInUse();

		float xPosition = colliderDefinition.origin.x * scale.x;
		float angle = colliderDefinition.angle;
		
		if (OrientationIsRight == false)
		{
			xPosition = -xPosition;
			angle = -angle;
		}

		Vector3 colliderPosition = new Vector3(xPosition, colliderDefinition.origin.y * scale.y, colliderDefinition.origin.z * scale.z);

		collider.gameObject.transform.localPosition = colliderPosition;
		collider.GetCollider().size = new Vector3(colliderDefinition.Size.x * scale.x, colliderDefinition.Size.y * scale.y, colliderDefinition.Size.z * scale.z);
		collider.gameObject.transform.rotation = Quaternion.Euler(0, 0, angle);
	}

	/// <summary>
	/// A call during an active blink only resets the remaining time, without starting a second
	/// coroutine.
	/// </summary>
	public void StartBlink (float time)
	{
		if (b_inBlink == false)
		{
			b_inBlink = true;
			StartCoroutine(BlinkRoutine(time));
		}
		else
		{
			f_currentTimeToFinishBlink = time;
		}
	}

	/// <summary>
	/// The countdown freezes while paused, during a special action or while the item is in the air.
	/// Example: time 2, f_blinkTime 0.25 and deltaTime about 0.016 take about 0.266 per step, so
	/// the alpha flips 8 times before removal.
	/// </summary>
	private IEnumerator BlinkRoutine (float timeToDestroy)
	{
		f_currentTimeToFinishBlink = timeToDestroy;
		float alpha = 1;

		while (f_currentTimeToFinishBlink > 0)
		{
			if (StageController.IsGamePaused || StageController.SpecialInAction || GetItemInAir() == true)
			{
				yield return null;
				continue;
			}

			spr_sprite.color = new Color(spr_sprite.color.r, spr_sprite.color.g, spr_sprite.color.b, alpha);
			alpha = (alpha > 0) ? 0 : 1;

			f_currentTimeToFinishBlink -= Time.deltaTime + f_blinkTime;

			yield return new WaitForSeconds(f_blinkTime);
		}

		RemoveItemFromGame();
	}

	/// <summary>
	/// Only the owner acts. It notifies listeners, blocks the item so AdjustCollider strips its
	/// colliders, then uses PhotonNetwork.Destroy when a view exists and Destroy otherwise.
	/// </summary>
	public void RemoveItemFromGame ()
	{
		if (GetItemIsOwner() == false)
		{
			return;
		}

		if (DestroyItem != null)
		{
			DestroyItem(this);
		}

		SetBlockedItem(true);

		if (GetPhotonView() != null)
		{
			PhotonNetwork.Destroy(GetPhotonView());
		}
		else
		{
			Destroy(gameObject);
		}
	}

	public ItemAudioBank GetAudioBank ()
	{
		return audioBank_item;
	}

	/// <summary>
	/// AddRemoveItem takes false to add and true to remove, going by both call sites.
	/// </summary>
	protected void AddItemInGlobalList ()
	{
		if (b_addInGlobalList == false && stageController_controller != null)
		{
			b_addInGlobalList = true;
			stageController_controller.AddRemoveItem(this, false);
		}
	}
	
	protected void RemoveItemFromGlobalList ()
	{
		if (b_addInGlobalList == true && stageController_controller != null)
		{
			b_addInGlobalList = false;
			stageController_controller.AddRemoveItem(this, true);
		}
	}

	public StageController GetStageController ()
	{
		return stageController_controller;
	}

	public ITEM_TYPE GetItemType ()
	{
		return enum_type;
	}

	/// <summary>
	/// Without a StageController or collision map, the input point is returned unchanged.
	/// </summary>
	protected Vector2 CalculateValidPoint (Vector2 point)
	{
		CollisionStruct collisionInfo = new CollisionStruct();
		collisionInfo.v2_point = point;

		if (GetStageController() != null && GetStageController().GetCollisionMap() != null)
		{
			collisionInfo = GetStageController().GetCollisionMap().GetValidPoint(point, GenerateWalkArea());
		}

		return collisionInfo.v2_point;
	}

	/// <summary>
	/// Builds a box 2 units tall around the ground height, reaching 5 units behind and 1000 ahead
	/// in the facing direction. Example: x 10 facing right gives x from 5 to 1010.
	/// </summary>
	protected AABBObject GenerateWalkArea ()
	{
		if (aabb_area == null)
		{
			aabb_area = new AABBObject();
		}
		
		Vector2 initPoint = Vector2.zero;
		Vector2 endPoint = Vector2.zero;
		
		initPoint.x = GetTransformPosition().x;
		endPoint.x = GetTransformPosition().x;

		if (OrientationIsRight == true)
		{
			initPoint.x -= 5;
			endPoint.x += 1000;
		}
		else
		{
			initPoint.x -= 1000;
			endPoint.x += 5;
		}

		initPoint.y = GetGroundReference().y - 1;
		endPoint.y = GetGroundReference().y + 1;
		
		aabb_area.SetArea(initPoint, endPoint);
		
		return aabb_area;
	}

	/// <summary>
	/// Asks Photon for this item's view only online and when the view's current owner differs from
	/// id.
	/// </summary>
	private void RequestOwnershipItem (int id)
	{
		if (GetPhotonView() != null && GameState.isOnline && GetPhotonView().ownerId != id)
		{
			GetPhotonView().RequestOwnership();
		}
	}

	/// <summary>
	/// Accepts only an array of at least two items whose first is a PhotonView and second is a
	/// PhotonPlayer. It then hands the view to the requesting player, provided the request targets
	/// this item's view.
	/// </summary>
	public void OnOwnershipRequest (object[] viewAndPlayer)
	{
		if (viewAndPlayer == null || GetPhotonView() == null || !GameState.isOnline)
		{
			return;
		}
		else if (viewAndPlayer.Length < 2)
		{
			return;
		}
		else if (viewAndPlayer[0] == null || viewAndPlayer[1] == null)
		{
			return;
		}
		else if ((viewAndPlayer[0] is PhotonView) == false || (viewAndPlayer[1] is PhotonPlayer) == false)
		{
			return;
		}
		
		PhotonView view = viewAndPlayer[0] as PhotonView;
		PhotonPlayer player = viewAndPlayer[1] as PhotonPlayer;
		
		if (view.viewID != GetPhotonView().viewID)
		{
			return;
		}

		GetPhotonView().TransferOwnership(player.ID);
	}

	/// <summary>
	/// Sent only by the owning instance while online in a room, to other clients only; they replay
	/// the drop with blockRPC set.
	/// </summary>
	public void RPCSendGenericItemDrop (Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight)
	{
		if (GetPhotonView() == null || PhotonNetwork.room == null || GetItemIsOwner() == false || !GameState.isOnline)
		{
			return;
		}

		GetPhotonView().RPC("RPCGenericItemDrop", PhotonTargets.Others, startPosition, groundPosition, orientationIsRight);
	}

	[PunRPC]
	public void RPCGenericItemDrop (Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight)
	{
		DropItem(startPosition, groundPosition, orientationIsRight, true);
	}

	public void RPCSendGenericItemDrop (Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, Vector2 speed)
	{
		if (GetPhotonView() == null || PhotonNetwork.room == null || GetItemIsOwner() == false || !GameState.isOnline)
		{
			return;
		}
		
		GetPhotonView().RPC("RPCGenericItemDrop2", PhotonTargets.Others, startPosition, groundPosition, orientationIsRight, speed);
	}
	
	[PunRPC]
	public void RPCGenericItemDrop2 (Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, Vector2 speed)
	{
		DropItem(startPosition, groundPosition, orientationIsRight, speed, true);
	}

	/// <summary>
	/// Offline, the item is removed directly. Online, the RPC goes to all clients, the sender
	/// included, and RemoveItemFromGame then acts only where the item is owned.
	/// </summary>
	public void RPCSendDestroy ()
	{
		if (GameState.isOnline == false)
		{
			RemoveItemFromGame();
			return;
		}

		if (GetPhotonView() == null || PhotonNetwork.room == null || GameState.isOnline == false)
		{
			return; 
		}
		
		GetPhotonView().RPC("RPCDestroyItem", PhotonTargets.All, null);
	}
	
	[PunRPC]
	public void RPCDestroyItem ()
	{
		RemoveItemFromGame();
	}
}
