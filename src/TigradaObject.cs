/*
 * TigradaHitInfo sits on a TigradaObject's hit collider: touching a wall makes the object step
 * vertically out of it, and touching a player's body confirms a hit, shows a spark and passes the
 * hit on. TigradaObject runs left from a start x plus its column offset, at a lane height picked
 * inside a rect. It drifts back toward that lane and deactivates once past Left minus
 * OffScreenOffset. SetSize must come before SetLane and SetColumn, and Left must be set before a
 * run. Hit sparks form a small pool that detaches on use and reattaches when the animation
 * completes.
 */
using UnityEngine;
using System.Collections.Generic;
public class TigradaHitInfo : PlayerColliderInfo{
	
	[HideInInspector]
	public TigradaObject Root;
	
	[HideInInspector]
	public AttackInfo hit;
	
	/// <summary>
	/// Does nothing until InitializeHitColliders has set Root; walls are handled before any player
	/// check, and only a NormalPlayerController's BODY collider can take the hit.
	/// </summary>
	override public void OnTriggerEnter(Collider collider)
	{
		if(Root == null)
		{
			return;
		}
		
		float lowerLane = PlayerColliderInfo.C_f_contactLowerLane;
		float upperLane = PlayerColliderInfo.C_f_contactUpperLane;

		if (hit != null && hit.GetAttackConfigurations ()!= null && hit.GetAttackConfigurations ().b_enableCustomLane) {
			lowerLane = hit.GetAttackConfigurations ().f_lowerLane;
			upperLane = hit.GetAttackConfigurations ().f_upperLane;
		}

		NormalPlayerColliderInfo nPCI = collider.gameObject.GetComponent<NormalPlayerColliderInfo>();
		Wall wall = collider.gameObject.GetComponent<Wall>();

		// Each entry moves the object by one frame's worth of VerticalSpeed; further steps need
		// further trigger entries, such as those the blink toggle in MovimentationProcessor
		// causes.
		if (wall != null) {
			Root.Evade(wall.GetAABB());
			return;
		}

		if(nPCI == null)
		{
			return;
		}
		
		if(nPCI.GetPlayerController() == null)
		{
			return;
		}
		
		if(!(nPCI.GetPlayerController() is NormalPlayerController))
		{
			return;
		}
		
		NormalPlayerController player = (NormalPlayerController)nPCI.GetPlayerController();
		
		PlayerColliderInfo.COLLIDER_TYPE colliderType = GetColliderType();
		
		switch(colliderType)
		{
		case PlayerColliderInfo.COLLIDER_TYPE.HIT:
			if (nPCI.GetColliderType () == PlayerColliderInfo.COLLIDER_TYPE.BODY) {
				// The ground reference is refreshed from the object's position on each running
				// update; the spark is shown before the player receives the hit.
				if (player.GenericHitConfirmation (hit, true, true, Root.GetGroundReference ())) {
					Root.Hited (nPCI);
					player.ReceiveHit (GetCollider (), nPCI.GetCollider (), null, hit, Vector3.zero, false, false);
				}
			}
			
			break;
			
		default:
			break;
		}
	}

	override public void OnTriggerExit(Collider collider)
	{
	}
}

public class TigradaObject : DynamicLevelObject{
	public float HorizontalSpeed = 150f;
	/// <summary>
	/// Used at full rate for wall evasion and at a third of it for drifting back to the lane.
	/// </summary>
	public float VerticalSpeed = 80f;
	public float OffScreenOffset = 50f;

	/// <summary>
	/// Assigned by TigradasBurst; must be set before StartRush, because every running update reads
	/// its x.
	/// </summary>
	[HideInInspector]
	public Transform Left;
	public string BlitzAnimation;

	[Header("AttackInfo")]
	public bool FriendlyFire;

	[Space]
	public TigradaHitInfo HitCollider;

	[Space]
	public AttackInfo hit;

	[Space]
	public List<tk2dSpriteAnimator> list_hitSparks = new List<tk2dSpriteAnimator>();

	/// <summary>
	/// When true, leaving the screen only deactivates the object and keeps _isRunning and the
	/// position; when false, the object is also stopped and moved back to _ini.
	/// </summary>
	[HideInInspector]
	public bool hasEnded;

	private float _xSpeed;
	/// <summary>
	/// Home position: SetLane and SetColumn store it, StartRush replaces its x, and both the
	/// off-screen reset and the lane drift read it.
	/// </summary>
	private Vector3 _ini;
	private float _column;
	private float _lane;
	/// <summary>
	/// Read with x and y as lower bounds and width and height as upper bounds, not as a position
	/// and size.
	/// </summary>
	private Rect _size;
	private bool _isRunning;
	private tk2dSpriteAnimator _animator;
    
	float _iniX;

	System.Random _random = new System.Random();

	override protected void OnStart()
	{
		GetGameSession ();
		InitializeHitColliders ();
		ChangeVisibility(true);

		for (int i=0; i<list_hitSparks.Count; ++i) {
			list_hitSparks[i].gameObject.SetActive(false);
			list_hitSparks[i].AnimationCompleted += HitSparkAnimationCompleted;
		}

		if (_animatedSprite != null) {
			_animator = _animatedSprite.GetComponent<tk2dSpriteAnimator>();
		}
	}

	private void UpdateGround(){
		SetGroundReference(transform.position);
	}

	public void Hited(NormalPlayerColliderInfo other)
	{
		ShowHitSpark (HitCollider.GetCollider (), other.GetCollider (), _animatedSprite.sprite);
	}

	void InitializeHitColliders ()
	{
		HitCollider.Root = this;
		HitCollider.hit = this.hit;
	}

	public void Evade(AABBObject wallSize)
	{
		// Case 1 when the wall's top is above the highest lane (_size.height), case 2 when its
		// bottom is below the lowest lane (_size.y), otherwise case 0.
		int lowerUpper = wallSize.GetUpperLeftPoint ().y > _size.height ? 1 : wallSize.GetLastLowerLeftPoint ().y < _size.y ? 2 : 0;

		float upperTigrada = Mathf.Abs (_size.height - _size.y) / 2 + _size.y;
		float lowerTigrada = Mathf.Abs (wallSize.GetUpperLeftPoint().y - wallSize.GetLastLowerLeftPoint().y) / 2 + _size.y;

		// In case 0, with a wall spanning y 0 to 100 and the object at 70, upper is 30 and lower
		// is 70, so the object moves up, the shorter way out.
		float upperMoveSize = wallSize.GetUpperLeftPoint ().y - transform.position.y;
		float lowerMoveSize = transform.position.y - wallSize.GetLastLowerLeftPoint ().y;

		if (upperMoveSize < 0 && lowerMoveSize < 0) {
			return;
		}

		switch (lowerUpper) {
		case 0:
			if(upperMoveSize < lowerMoveSize){
				transform.Translate(Vector3.up * Time.deltaTime * VerticalSpeed, Space.World);
			}else{
				transform.Translate(Vector3.down * Time.deltaTime * VerticalSpeed, Space.World);
			}
			break;

		case 1:
			transform.Translate(Vector3.down * Time.deltaTime * VerticalSpeed, Space.World);
			break;

		case 2:
			transform.Translate(Vector3.up * Time.deltaTime * VerticalSpeed, Space.World);
			break;
		}
	}

	protected override void MovimentationProcessor()
	{
		base.MovimentationProcessor ();

		// Runs before the running check, so it also applies while idle; re-enabling the collider
		// lets overlaps raise OnTriggerEnter again, so a player standing inside can be hit
		// repeatedly.
		if (HitCollider.hit.GetAttackConfigurations().b_blinkDamage) {
			HitCollider.gameObject.SetActive(false);
			HitCollider.gameObject.SetActive(true);
		}
		if (!_isRunning)
		{
			return;
		}

		transform.Translate(Vector3.left * Time.deltaTime * _xSpeed, Space.World);

		// Pulls back toward the home lane after evasion; with VerticalSpeed 80 the pull is about
		// 26.7 units per second, and offsets of 1 or less are left alone.
		float dif = transform.position.y - _ini.y;
		if(Mathf.Abs(dif) > 1){
			transform.Translate(Vector3.up * ( dif > 0 ? -1 : 1) * Time.deltaTime * VerticalSpeed / 3, Space.World);
		}

		UpdateGround();

		// With Left at x 0 and OffScreenOffset 50, the object leaves once its x drops below -50.
		if (transform.position.x < Left.position.x - OffScreenOffset)
		{
			if(!hasEnded){
				_isRunning = false;
				transform.position = _ini;
			}
			gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Only x is recomputed, as startPositionX plus _column; y and z come from the last SetLane or
	/// SetColumn, and p_frame lets callers start each animator on a different frame.
	/// </summary>
	public void StartRush(float startPositionX, int p_frame = 0)
	{
		_isRunning = true;
		_ini.x = startPositionX + _column;
		transform.position = _ini;
		this.gameObject.SetActive (true);

		if (_animator == null && _animatedSprite != null) {
			_animator = _animatedSprite.GetComponent<tk2dSpriteAnimator>();
		}

		if (_animator != null) {
			_animator.PlayFromFrame(p_frame);
		}
	}

	void SetLane()
	{
		float f = (float)_random.NextDouble();
		SetLane(f);
	}

	/// <summary>
	/// Maps f across the x range: with _size.x 0, width 200 and f 0.5 the column is 100, and the
	/// object moves that far from its current x. Call it after SetLane, because _ini is replaced
	/// with the whole current position.
	/// </summary>
	public void SetColumn(float f)
	{
		_column = (_size.width - _size.x) * f + _size.x;
		_ini.x = transform.position.x + _column;
		transform.position = new Vector3(_ini.x, transform.position.y, transform.position.z);
		_ini = transform.position;
		UpdateGround();
	}
	
	/// <summary>
	/// Maps f across the y range: with _size.y -40, height 40 and f 0.25 the lane is -20. It also
	/// sets _xSpeed, so an object never given a lane keeps speed 0 and does not move left.
	/// </summary>
	public void SetLane(float f)
	{
		float lane = (_size.height - _size.y) * f + _size.y;
		transform.position = new Vector3(transform.position.x, lane, transform.position.z);
		_xSpeed = HorizontalSpeed;
		_lane = f;
		_ini = transform.position;
		UpdateGround();
	}

	/// <summary>
	/// Counts which corners of box A lie inside box B and returns a point on A. Three or more
	/// corners, or a diagonal pair, give A's centre; two corners on one side give that edge's
	/// midpoint; one corner gives that corner; none gives Vector2.zero.
	/// </summary>
	public Vector2 GetPointOfContact(BoxCollider colliderA, BoxCollider colliderB)
	{
		Vector2 characterCenter = colliderA.center + colliderA.transform.position;
		Vector2 hitCenter = colliderB.center + colliderB.transform.position;

		Vector2 characterUpperRight = new Vector2(characterCenter.x + colliderA.size.x/2, characterCenter.y + colliderA.size.y/2);
		// Holds A's minimum-x, minimum-y corner; the remaining two corners are built below from
		// mixed coordinates.
		Vector2 characterUpperLeft = new Vector2(characterCenter.x - colliderA.size.x/2, characterCenter.y - colliderA.size.y/2);
		Vector2 hitUpperRight = new Vector2(hitCenter.x + colliderB.size.x/2, hitCenter.y + colliderB.size.y/2);
		Vector2 hitLowerLeft = new Vector2(hitCenter.x - colliderB.size.x/2, hitCenter.y - colliderB.size.y/2);

		bool urInside = PointInside(characterUpperRight, hitLowerLeft, hitUpperRight);
		bool ulInside = PointInside(new Vector2(characterUpperLeft.x, characterUpperRight.y), hitLowerLeft, hitUpperRight);
		bool drInside = PointInside(new Vector2(characterUpperRight.x, characterUpperLeft.y), hitLowerLeft, hitUpperRight);
		bool dlInside = PointInside(characterUpperLeft, hitLowerLeft, hitUpperRight);

		int insidePoints = 0;

		if (urInside) insidePoints++;
		if (ulInside) insidePoints++;
		if (dlInside) insidePoints++;
		if (drInside) insidePoints++;

		if (insidePoints >= 3)
		{
			return characterCenter;
		}
		else if (urInside && ulInside)
		{
			return new Vector2(characterUpperLeft.x + (characterUpperRight.x - characterUpperLeft.x)/2, characterUpperRight.y);
		}
		else if (urInside && drInside)
		{
			return new Vector2(characterUpperRight.x, characterUpperLeft.y + (characterUpperRight.y - characterUpperLeft.y)/2);
		}
		else if (urInside && dlInside)
		{
			return characterCenter;
		}
		else if (ulInside && drInside)
		{
			return characterCenter;
		}
		else if (ulInside && dlInside)
		{
			return new Vector2(characterUpperLeft.x, characterUpperLeft.y + (characterUpperRight.y - characterUpperLeft.y)/2);
		}
		else if (dlInside && drInside)
		{
			return new Vector2(characterUpperLeft.x + (characterUpperRight.x - characterUpperLeft.x)/2, characterUpperLeft.y);
		}
		else if (urInside)
		{
			return characterUpperRight;
		}
		else if (ulInside)
		{
			return new Vector2(characterUpperLeft.x, characterUpperRight.y);
		}
		else if (dlInside)
		{
			return characterUpperLeft;
		}
		else if (drInside)
		{
			return new Vector2(characterUpperRight.x, characterUpperLeft.y);
		}

		return Vector2.zero;
	}

	public bool PointInside(Vector2 point, Vector2 lowerLeft, Vector2 upperRight)
	{
		if (point.x > lowerLeft.x && point.x < upperRight.x &&
		    point.y > lowerLeft.y && point.y < upperRight.y)
		{
			return true;
		}
		else return false;
	}

	void ShowHitSpark(BoxCollider colliderA, BoxCollider colliderB, tk2dSprite spr)
	{
		if (list_hitSparks == null)
		{
			return;
		}
		if (list_hitSparks.Count == 0)
		{
			return;
		}

		// Sparks draw five sorting orders above the hitting sprite, or at order 0 when there is no
		// sprite.
		int sortingOrder = 0;
		int offSet = 5;

		if (spr != null)
		{
			sortingOrder = spr.SortingOrder + offSet;
		}

		Vector2 position = Vector2.zero;

		if (colliderA != null && colliderB != null)
		{
			position = GetPointOfContact(colliderA, colliderB);
			// Zero means no corner overlapped; a real contact exactly at the origin also falls
			// back to B's centre.
			if (position == Vector2.zero)
			{
				if (colliderB != null)
				{
					position = colliderB.center + colliderB.transform.position;
				}
				else if (colliderA != null)
				{
					position = colliderA.center + colliderA.transform.position;
				}
				else
				{
					return;
				}
			}
		} 
		else if (colliderA != null) 
		{
			position = colliderA.center + colliderA.transform.position;
		}
		else if (colliderB != null) 
		{
			position = colliderB.center + colliderB.transform.position;
		}

		bool foundHitEffectGameObject = false;

		tk2dSpriteAnimator emoteEffectSpriteAnimation = null;
		foreach (var emote in list_hitSparks)
		{
			// Get the first one that's not being used
			if (!emote.gameObject.activeSelf)
			{
				emoteEffectSpriteAnimation = emote;
				foundHitEffectGameObject = true;
				break;
			}
		}

		// If no hit effect animator is available, re use the first one
		if (!foundHitEffectGameObject && list_hitSparks.Count > 0)
		{
			emoteEffectSpriteAnimation = list_hitSparks[0];
		}

		// Setup and play the hit effect animation
		if (emoteEffectSpriteAnimation != null)
		{
			emoteEffectSpriteAnimation.gameObject.SetActive(true);
			emoteEffectSpriteAnimation.transform.position = position;

			// Detached so the spark stays where it was placed while the object moves on;
			// HitSparkAnimationCompleted reparents it.
			emoteEffectSpriteAnimation.gameObject.transform.parent = null;

			emoteEffectSpriteAnimation.Sprite.SortingOrder = sortingOrder;
			emoteEffectSpriteAnimation.PlayFromFrame(0);
		}
	}

	void HitSparkAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		animator.gameObject.SetActive (false);
		animator.gameObject.transform.parent = transform;
	}

	public void SetSize(Rect size){
		_size = size;
	}
}
