/*
 * A throwable, breakable weapon item whose durability is two counters: life, lowered by confirmed
 * hits, and drops, lowered on each throw. The weapon is broken once either counter reaches zero.
 * Each LateUpdate forces a broken weapon out of its holder's hands and starts its destruction
 * blink, removes a weapon that strays past the stage's horizontal anchors, then moves, animates
 * and shadows it. Colliders are rebuilt from the named custom colliders of the current sprite
 * frame. Throw, drop and hide are mirrored over Photon: the owner sends its counters, and
 * receivers copy them before replaying the action with sending blocked.
 */
using UnityEngine;

public class ItemWeapon : Item {

	/// <summary>
	/// Distance in world units beyond the stage anchors past which a weapon is removed. With the
	/// lower-left anchor at x 0, a ground x of -201 removes it.
	/// </summary>
	private const float C_f_marginToDestroyItem = 200;

	#region Inspector Variáveis
	[Header("Setup")] public ItemWeapon.WEAPON_TYPE enum_weaponType;
	public float f_destroyBlink;
	public bool b_heavyWeapon;
	
	[Header("Weapon Life")] public float f_weaponLife;
	public float f_hitDamage;
	public float f_hitBlitzDamage;
	/// <summary>
	/// Number of throws the weapon survives. Each throw takes one from the working copy, so 2 means
	/// broken after the second throw.
	/// </summary>
	public int i_dropQtd;
	
	[Header("Animation")] public string str_inGroundBrokenAnimation;
	public string str_dropBrokenAnimation;
	public string str_destroyBrokenAnimation;
	public string str_destroyAnimation;

	[Header("BrokenPart")] public BottleBrokenGlass brokenGlass_glass;

	[Header("Attack")] public AttackInfo attackInfo_throwItem;

	[Header("Audio")] public AudioSource audioSource_source;
	public ItemAudioBank.SFX enum_hit;
	public ItemAudioBank.SFX enum_brokenHit;
	public ItemAudioBank.SFX enum_drop;

	#endregion

	#region Variáveis
	/// <summary>
	/// Working copies of f_weaponLife and i_dropQtd, reset on Start and overwritten by received
	/// RPCs; WeaponIsBroken reads only these two.
	/// </summary>
	private float f_currentLife;
	private int i_currrentDrops;
	/// <summary>
	/// Stays true until the first DropItem for weapons that do not start in the scene, so that
	/// first drop never breaks a bottle.
	/// </summary>
	private bool b_firstCall = true;

	/// <summary>
	/// Set by the first confirmed hit and never cleared here; it selects the broken animation set.
	/// </summary>
	private bool b_brokenState = false;

	private StageReferences stageRef_stageReferences;

	private bool b_nextHitIsBroken;
	#endregion

	// Use this for initialization
	public override void Start () {

		base.Start ();

		// Weapon Init Config

		f_currentLife = f_weaponLife;
		i_currrentDrops = i_dropQtd;


		// Search In Scene Objects for StageReferences
		if(stageRef_stageReferences == null) {
			stageRef_stageReferences = FindObjectOfType<StageReferences>();
		}

		// Item Init Config

		if(b_startInScene) {
			SetGroundReference(transform.position);
			f_currentTimeToStartBlink = f_timeToStartBlink;
			SetItemInScene(true);
			b_firstCall = false;
		}
		else {
			f_currentTimeToStartBlink = f_timeToStartBlink;
			SetItemInScene(false);
			b_firstCall = true;
		}
		
		// Without an assigned bank, it uses the master bank's ITEM bank, and only if that bank is
		// an ItemAudioBank; otherwise every clip getter returns null and nothing plays.
		if(audioBank_item == null) {
			MasterAudioBank masterAudioBank = FindObjectOfType<MasterAudioBank>();
			
			if(masterAudioBank != null) {
				
				AudioBank audioBank = masterAudioBank.GetAudioBank(AudioBank.BANK_ID.ITEM);
				
				if(audioBank is ItemAudioBank) {
					audioBank_item = (ItemAudioBank) audioBank;
				}
			}
		}
	}
	
	void LateUpdate() {

		if(StageController.IsGamePaused || StageController.SpecialInAction) {
			UpdateAnimation();
			return;
		}
		
		// A broken weapon still held is released once the holder's attack ends. While the attack
		// runs, the whole frame is skipped, colliders included. A thrown weapon is not dropped
		// again by its holder.
		if(WeaponIsBroken()) {
			if(GetPlayerOwner() != null) {
				if(GetPlayerOwner().AttackInAction && !GetThrownItem()) {
					return;
				}

				if(!GetThrownItem()) {
					GetPlayerOwner().DropItem();
				}
			}

			// The destruction blink starts only after landing, and not while a blink is already
			// running.
			if(GetItemInAir() == false && b_inBlink == false) {
				StartBlink(f_destroyBlink);
			}
		}

		// Colliders are adjusted before the in-scene check, so a hidden or held weapon still gets
		// its colliders switched off.
		AdjustCollider();
		
		if(!GetItemInScene()) {
			return;
		}

		// Verifica se a arma está fora dos limites horizontais do chão.
		if(stageRef_stageReferences != null) {
			
			// Ancora inferior esquerda.
			if(stageRef_stageReferences.anchor_lowerLeft != null) {
				
				// Before removal, a holder who has not thrown the weapon drops it, and ownership
				// is cleared.
				if(GetGroundReference().x < stageRef_stageReferences.anchor_lowerLeft.transform.position.x - C_f_marginToDestroyItem) {
					
					if(GetPlayerOwner() != null) {
					
						if(!GetThrownItem()) {
							GetPlayerOwner().DropItem();
						}
						
						SetPlayerOwner(null);
					}
					
					RemoveItemFromGame();
				}
			}
			
			// Ancora superior direita.
			if(stageRef_stageReferences.anchor_upperRight != null) {
				
				if(GetGroundReference().x > stageRef_stageReferences.anchor_upperRight.transform.position.x + C_f_marginToDestroyItem) {

					if(GetPlayerOwner() != null) {
					
						if(!GetThrownItem()) {
							GetPlayerOwner().DropItem();
						}
						
						SetPlayerOwner(null);
					}
					
					RemoveItemFromGame();
				}
			}
		}

		MovimentationProcessor();
		
		UpdateAnimation();
	
		if(shadow_shadow != null) {
			shadow_shadow.UpdateShadow();
		}
	}
	
	/// <summary>
	/// Picks a velocity for the frame (thrown path, free-fall path or zero) and moves by velocity
	/// times frame time. During a drop it keeps the ground point valid. It then lands the weapon
	/// when it reaches its ground height while no longer rising.
	/// </summary>
	override protected void MovimentationProcessor() {
		f_displacementToAddInXAxis = 0;

		// Movimentação para o X e Y
		if(GetItemInAir()) {
			
			// Verifica se o item está lançado.
			if(GetThrownItem()) {
				ThrownMovimentation();
			}
			// Caso contrário, verifica se trata-se de um item em queda livre e aplica a movimentação.
			else if(GetInDrop()) {
				DropMovimentation();
			}
			// Se não estiver em queda livre nesse momento, aplica velocidade zero.
			else {
				SetCurrentSpeed(Vector2.zero);
			}
		}
		// Senão, aplica Velocidade Zero.
		else {
			SetCurrentSpeed(Vector2.zero);
		}

		// Movimentação em relação a velocidade
		transform.Translate(GetCurrentSpeed() * GetFrameTime());
		
		// Verifica se está lançado. (Após a movimentação em relação a velocidade)
		if(GetInDrop()) {
			// Calcula o ponto válido.			
			Vector2 startPosition = GetGroundReference();
			// During a drop, the ground point is passed through CalculateValidPoint. When that
			// changes it, the weapon's X is moved onto the corrected point and its height is kept.
			Vector2 previousStartPosition = startPosition;
			
			startPosition = CalculateValidPoint(startPosition);
			
			// Se houve uma modificação no pontoe final da queda então atualiza a posição do personagem.
			if(previousStartPosition != startPosition) {
				this.transform.position = new Vector3(startPosition.x, transform.position.y, transform.position.z);
			}
		}
		
		
		// Movimentação em relação a referência do chão
		
		// Se está no ar então ajusta a referência do chão apenas na axis do X.
		if(GetItemInAir()) {
			// Landing needs both the height at or below ground and vertical power at or below
			// zero, so a weapon still rising does not land even if it is under the ground line.
			if(transform.position.y <= GetGroundReference().y && f_currentYPower <= 0) {
				// Sai do ar
				InAir = false;

				SetInDrop(false);

				PlayAudio(GetDropClip());

				// Centraliza personagem no local do impacto
				this.transform.position = new Vector3(this.transform.position.x, GetGroundReference().y, this.transform.position.z);
			}

			// In the air, only the ground X follows the weapon and the ground Y stays the landing
			// height; on the ground, both follow its position.
			SetGroundReference(transform.position.x, GetGroundReference().y);
		}
		else {
			SetGroundReference(transform.position);
		}
	}

	/// <summary>
	/// The throw attack's configuration decides the path: with none, the weapon falls like a plain
	/// drop; otherwise it flies as a projectile using that configuration's X displacement, minimum
	/// and drag. Either way the throw costs one drop, and a weapon already thrown ignores the call.
	/// </summary>
	public void ThrowWeapon(Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, bool blockRpc = false) {

		if(GetThrownItem()) {
			return;
		}

		// Calcula o valor de lançamento em X para a arma.

		AttackConfigurations attackInfo = attackInfo_throwItem.GetAttackConfigurations();

		// Se não tiver atk info, joga como se fosse um item.
		if(attackInfo == null) {
			DropItem(startPosition, groundPosition, orientationIsRight, blockRpc);
		}
		// Se tiver atk info, joga como se fosse um projétil lançado.
		else {
			ThrowItem(startPosition, groundPosition, orientationIsRight, 
			          attackInfo.f_attackDisplacementInX, 
			          attackInfo.f_attackMinDisplacementInX, attackInfo.f_attackDisplacementDrag);
		}

		transform.parent = null;
		// The decrement comes after the throw starts, and the RPC carries the counters after it,
		// so receivers copy the already lowered value.
		DecrementDrop();
		PlayAudio(GetThrownClip());

		if(!blockRpc) {
			RPCSendThrownWeapon(startPosition, groundPosition, orientationIsRight, f_currentLife, i_currrentDrops);
		}
	}

	#region Dropping Methods
	override public void DropItem(Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, bool blockRPC = false) {
		
		if(GetInDrop()) {
			return;
		}
		
		base.DropItem(startPosition, groundPosition, orientationIsRight, true);
		
		transform.parent = null;

		// The first drop of a weapon that began outside the scene only clears the flag. Every
		// later drop of a bottle or broken bottle sets its life to zero, so WeaponIsBroken turns
		// true and the blink begins once it lands.
		if(b_firstCall) {
			b_firstCall = false;
		}
		else {
			if(GetWeaponType() == ItemWeapon.WEAPON_TYPE.BOTTLE || GetWeaponType() == ItemWeapon.WEAPON_TYPE.BROKEN_BOTTLE) {
				f_currentLife = 0;
				i_dropQtd = 0;
			}
		}

		// RPC
		if(!blockRPC) {
			RPCSendWeaponDrop(startPosition, groundPosition, orientationIsRight, f_currentLife, i_currrentDrops);
		}
	}
	
	override public void DropItem(Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, Vector2 speed, bool blockRPC = false) {
		
		if(GetInDrop()) {
			return;
		}
		
		transform.parent = null;
		base.DropItem (startPosition, groundPosition, orientationIsRight, speed, true);

		if(b_firstCall) {
			b_firstCall = false;
		}
		else {
			if(GetWeaponType() == ItemWeapon.WEAPON_TYPE.BOTTLE || GetWeaponType() == ItemWeapon.WEAPON_TYPE.BROKEN_BOTTLE) {
				f_currentLife = 0;
				i_dropQtd = 0;
			}
		}

		if(!blockRPC) {
			RPCSendWeaponDrop(startPosition, groundPosition, orientationIsRight, speed, f_currentLife, i_currrentDrops);
		}
	}

	#endregion
	
	/// <summary>
	/// Taking the weapon in hand resets both blink timers, cancels any blink, removes it from the
	/// scene and stops all coroutines on this component. Releasing it resets the timers and puts it
	/// back.
	/// </summary>
	public override void SetItemInUse (bool inUse)
	{
		base.SetItemInUse (inUse);
		
		if(inUse) {
			f_currentTimeToStartBlink = f_timeToStartBlink;
			f_currentTimeToFinishBlink = f_timeToDestroyAfterBlink;

			b_inBlink = false;
			SetItemInScene(false);
			
			StopAllCoroutines();
		}
		else {
			f_currentTimeToStartBlink = f_timeToStartBlink;
			f_currentTimeToFinishBlink = f_timeToDestroyAfterBlink;
			
			SetItemInScene(true);
		}
	}

	#region Collider e Damage

	override protected void AdjustCollider() {
		if(spr_sprite == null || sprAnim_animator == null) {
			return;
		}
		
		// Desativa os colliders de body e hit caso esteja no estado de broken part.
		if(GetBlockedItem() || (WeaponIsBroken() && !GetThrownItem() )) {
			
			// A blocked item, or a broken weapon that is not in flight, has every active collider
			// disabled and its object deactivated; inactive ones are skipped.
			foreach(ItemColliderInfo cInfo in list_colliders) {
		
				if(cInfo == null) {
					continue;
				}

				if(!cInfo.gameObject.activeSelf) {
					continue;
				}
				
				cInfo.DisableCollider();
				
				cInfo.gameObject.SetActive(false);
			}
			
			return;
		}

		// Out of the scene, active colliders are only deactivated, without DisableCollider being
		// called.
		if(!GetItemInScene()) {
			foreach(ItemColliderInfo cInfo in list_colliders) {
				
				if(cInfo == null) {
					continue;
				}
				
				if(!cInfo.gameObject.activeSelf) {
					continue;
				}
				
				cInfo.gameObject.SetActive(false);
			}
			
			return;
		}
		
		// Fail Safes
		
		if(sprAnim_animator.CurrentClip == null) {
			return;
		}
		
		// Invalid frame indices are ignored, and a frame equal to the last one processed returns
		// early, so colliders are rebuilt only when the shown frame changes.
		if(sprAnim_animator.CurrentFrame < 0 || sprAnim_animator.CurrentFrame >= sprAnim_animator.CurrentClip.frames.Length) {
			return;
		}
		
		if(sprAnimFrame_lastFrame != null && sprAnimFrame_lastFrame == sprAnim_animator.CurrentClip.GetFrame(sprAnim_animator.CurrentFrame)) {
			return;
		}
		
		// Faz a troca dos dados do collider de acordo com o novo sprite.		
		sprAnimFrame_lastFrame = sprAnim_animator.CurrentClip.GetFrame(sprAnim_animator.CurrentFrame);
		
		// Every collider info is disabled before the new frame's shapes are assigned.
		foreach(ItemColliderInfo cInfo in list_colliders) {
			cInfo.DisableCollider();
		}
		
		if(attackInfo_throwItem != null && attackInfo_throwItem.GetAttackConfigurations().b_blinkDamage) {
			foreach(ItemColliderInfo cInfo_info in list_colliders) {
				if(!cInfo_info.GetColliderInUse()) {
					cInfo_info.gameObject.SetActive(false);
					break;
				}
			}
		}
		
		// Each custom collider of the current sprite named C_BODY or C_HIT goes to the first
		// collider info of the same type that is not in use. Other names are ignored, and a shape
		// with no free info of its type gets nothing.
		foreach (tk2dSpriteColliderDefinition collider in spr_sprite.CurrentSprite.customColliders) {
			switch (collider.name) {
			case "C_BODY":
				foreach(ItemColliderInfo cInfo in list_colliders) {
					if(cInfo.GetColliderInUse() == false && cInfo.enum_type == ItemColliderInfo.COLLIDER_TYPE.BODY) {
						ConfigureCollider(cInfo, collider);
						break;
					}
				}
				break;
			case "C_HIT":
				foreach(ItemColliderInfo cInfo in list_colliders) {
					if(cInfo.GetColliderInUse() == false && cInfo.enum_type == ItemColliderInfo.COLLIDER_TYPE.HIT) {
						ConfigureCollider(cInfo, collider);
						break;
					}
				}
				break;
			}
		}

		// Infos not in use after the assignment are deactivated.
		foreach(ItemColliderInfo cInfo in list_colliders) {
			if(!cInfo.GetColliderInUse()) {
				cInfo.gameObject.SetActive(false);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Hides the weapon locally and, unless blocked, on other clients. The receiving RPC passes
	/// true, so the message does not go out again.
	/// </summary>
	public void HideWeapon(bool blockRPC = false) {
		SetItemInScene(false);

		if(!blockRPC) {
			RPCSendHideWeapon();
		}
	}

	
	#region Weapon Behaviour
	/// <summary>
	/// Decrementa a vida da Arma.
	/// </summary>
	/// <param name="life">Life.</param>
	public void DecrementLife(float life) {

		// Only the owning instance lowers its counters; other clients get them through the drop
		// and throw RPCs.
		if(GetItemIsOwner()) {
			f_currentLife -= life;
		}
	}
	
	/// <summary>
	/// Decrementa a quantidade de drops da arma.
	/// </summary>
	public void DecrementDrop() {

		if(GetItemIsOwner()) {
			i_currrentDrops --;
		}
	}
	
	/// <summary>
	/// Verifica se a arma está quebrada.
	/// </summary>
	/// <returns><c>true</c>, if is broken was weaponed, <c>false</c> otherwise.</returns>
	public bool WeaponIsBroken() {
		// Either counter at or below zero breaks the weapon. For example, life 5 hit for 6 gives
		// -1, which is broken even with drops left.
		if(f_currentLife <= 0 || i_currrentDrops <= 0) {
			return true;
		}
		else {
			return false;
		}
	}
	
	/// <summary>
	/// Confirma o hit da arma.
	/// </summary>
	/// <param name="damage">Damage.</param>
	public void ConfirmHit(float damage, bool drop, Vector2 itemPosition) {

		// The hit sound is picked before b_nextHitIsBroken is set below. The hit that breaks the
		// weapon plays the normal sound, and the next one plays the broken sound.
		PlayAudio(GetHitClip());
		
		if(drop) {
			// The drop faces opposite to the current orientation, and its RPC is sent.
			DropItem((Vector2)transform.position, GetGroundReference(), !OrientationIsRight, false);
		}

		DecrementLife(damage);

		// The first confirmed hit turns a bottle into a broken bottle. It also frees the glass
		// piece at the hit position, on the holder's ground line when the weapon is held, drawn at
		// the weapon's sorting order.
		if(!b_brokenState) {

			// Se for a garrafa então modifica para a quebrada.
			if(GetWeaponType() == WEAPON_TYPE.BOTTLE) {
				enum_weaponType = WEAPON_TYPE.BROKEN_BOTTLE;
			}
			
			if(brokenGlass_glass != null) {
				
				Vector2 ground = GetGroundReference();
				
				if(GetPlayerOwner() != null) {
					ground = GetPlayerOwner().GetGroundReference();
				}
				
				brokenGlass_glass.transform.position = itemPosition;
				brokenGlass_glass.SetGroundReference(ground);
				brokenGlass_glass.sprAnim_animation.Sprite.SortingOrder = sprAnim_animator.Sprite.SortingOrder;
				brokenGlass_glass.transform.parent = null;
				brokenGlass_glass.gameObject.SetActive(true);
			}
			
			b_brokenState=true;
			b_nextHitIsBroken=true;
		}
	}

	#endregion
	
	
	#region Flags
	public bool IsHeavy() {
		return b_heavyWeapon;
	}
	#endregion
	
	#region Animation

	override protected void UpdateAnimation() {

		if(sprAnim_animator == null) {
			return;
		}

		sprAnim_animator.Paused = StageController.IsGamePaused || StageController.SpecialInAction;

		// Altera o sprite para a orientação correta de acordo com a flag b_orientationIsRight.
		ChangeSpriteOrientation();
		
		// Broken state picks the broken clip set. On the ground, the destroy clip plays when the
		// counters are spent and the ground clip otherwise; in the air, the drop clip plays.
		if(b_brokenState) {
			if(!GetItemInAir()) {
				if(WeaponIsBroken()) {
					if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_destroyBrokenAnimation, true)) {
						sprAnim_animator.PlayFromFrame(sprAnim_animator.GetClipByName(str_destroyBrokenAnimation), 0);
					}
				}
				else {
					if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_inGroundBrokenAnimation, true)) {
						sprAnim_animator.PlayFromFrame(sprAnim_animator.GetClipByName(str_inGroundBrokenAnimation), 0);
					}
				}
			}
			else {
				if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_dropBrokenAnimation, false)) {
					sprAnim_animator.PlayFromFrame(sprAnim_animator.GetClipByName(str_dropBrokenAnimation), 0);
				}
			}
		}
		else {
			if(!GetItemInAir()) {
				if(WeaponIsBroken()) {
					if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_destroyAnimation, true)) {
						sprAnim_animator.PlayFromFrame(sprAnim_animator.GetClipByName(str_destroyAnimation), 0);
					}
				}
				else {
					if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_inGroundAnimation, true)) {
						sprAnim_animator.PlayFromFrame(sprAnim_animator.GetClipByName(str_inGroundAnimation), 0);
					}
				}
			}
			else {
				if(AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_dropAnimation, false)) {
					sprAnim_animator.PlayFromFrame(sprAnim_animator.GetClipByName(str_dropAnimation), 0);
				}
			}
		}
	}
	#endregion

	#region Audio

	public AudioClip GetHitClip() {

		AudioClip clip = null;
		
		if(GetAudioBank() == null) {
			return clip;
		}
		
		// Reading the hit clip clears the flag, so each break yields one broken-hit sound.
		if(b_nextHitIsBroken) {
			clip = GetAudioBank().GetAudioClip(enum_brokenHit);
			b_nextHitIsBroken = false;
		}
		else {
			clip = GetAudioBank().GetAudioClip(enum_hit);
		}
		
		return clip;
	}

	public AudioClip GetDropClip() {
		
		AudioClip clip = null;
		
		if(GetAudioBank() == null) {
			return clip;
		}

		clip = GetAudioBank().GetAudioClip(enum_drop);
		
		return clip;
	}

	public AudioClip GetThrownClip() {
		
		AudioClip clip = null;
		
		if(GetAudioBank() == null) {
			return clip;
		}
		
		clip = GetAudioBank().GetAudioClip(ItemAudioBank.SFX.THROWN);
		
		return clip;
	}
	
	public void PlayAudio(AudioClip clip) {
		
		if(audioSource_source == null || clip == null) {
			return;
		}
		
		// Plays on top of any sound already on the source, at the SFX volume from the app owner's
		// saved preferences.
		audioSource_source.PlayOneShot(clip, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX);
	}
	#endregion

	public WEAPON_TYPE GetWeaponType() {
		return enum_weaponType;
	}
	
	#region RPC Methods
	
	public void RPCSendHideWeapon() {
		// Sending needs a photon view, a joined room, ownership of the item and online play;
		// otherwise the action stays local.
		if(GetPhotonView() == null || PhotonNetwork.room == null || !GetItemIsOwner() || !GameState.isOnline) {
			return;
		}
		
		// Sent to the other clients only, so the sender does not run the RPC itself.
		GetPhotonView().RPC("RPCHideWeapon", PhotonTargets.Others, null);
	}
	
	/// <summary>
	/// Hide weapon.
	/// </summary>
	[PunRPC]
	public void RPCHideWeapon() {
		HideWeapon(true);
	}
	
	public void RPCSendThrownWeapon(Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, float currentLife, int currentDrop) {
		if(GetPhotonView() == null || PhotonNetwork.room == null || !GetItemIsOwner() || !GameState.isOnline) {
			return;
		}
		
		GetPhotonView().RPC("RPCThrownWeapon", PhotonTargets.Others, startPosition, groundPosition, orientationIsRight, currentLife, currentDrop);
	}
	
	/// <summary>
	/// Dropa uma arma no chão.
	/// </summary>
	/// <param name="orientationIsRight">If set to <c>true</c> orientation is right.</param>
	/// <param name="groundPosition">Ground position.</param>
	[PunRPC]
	public void RPCThrownWeapon(Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, float currentLife, int currentDrop) {
		// Counters are copied before the throw is replayed with blockRpc true, so the receiver
		// does not send it back. Where GetItemIsOwner is false, DecrementDrop leaves the copied
		// count unchanged.
		f_currentLife = currentLife;
		i_currrentDrops = currentDrop;
		ThrowWeapon(startPosition, groundPosition, orientationIsRight, true);
	}
	
	public void RPCSendWeaponDrop(Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, float currentLife, int currentDrop) {
		if(GetPhotonView() == null || PhotonNetwork.room == null || !GetItemIsOwner() || !GameState.isOnline) {
			return;
		}
		
		GetPhotonView().RPC("RPCWeaponDrop", PhotonTargets.Others, startPosition, groundPosition, orientationIsRight, currentLife, currentDrop);
	}
	
	/// <summary>
	/// Dropa uma arma no chão.
	/// </summary>
	/// <param name="orientationIsRight">If set to <c>true</c> orientation is right.</param>
	/// <param name="groundPosition">Ground position.</param>
	[PunRPC]
	public void RPCWeaponDrop(Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, float currentLife, int currentDrop) {
		f_currentLife = currentLife;
		i_currrentDrops = currentDrop;
		DropItem(startPosition, groundPosition, orientationIsRight, true);
	}

	public void RPCSendWeaponDrop(Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, Vector2 speed, float currentLife, int currentDrop) {
		if(GetPhotonView() == null || PhotonNetwork.room == null || !GetItemIsOwner() || !GameState.isOnline) {
			return;
		}

		// The speed variant goes out under the name RPCWeaponDrop2, and this string must match the
		// receiving method.
		GetPhotonView().RPC("RPCWeaponDrop2", PhotonTargets.Others, startPosition, groundPosition, orientationIsRight, speed, currentLife, currentDrop);
	}

	/// <summary>
	/// Dropa uma arma no chão.
	/// </summary>
	/// <param name="orientationIsRight">If set to <c>true</c> orientation is right.</param>
	/// <param name="groundPosition">Ground position.</param>
	[PunRPC]
	public void RPCWeaponDrop2(Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, Vector2 speed, float currentLife, int currentDrop) {
		f_currentLife = currentLife;
		i_currrentDrops = currentDrop;
		DropItem(startPosition, groundPosition, orientationIsRight, speed, true);
	}
	
	#endregion

	/// <summary>
	/// BOTTLE changes to BROKEN_BOTTLE on the first confirmed hit, and both types have their life
	/// zeroed on drops after the first.
	/// </summary>
	public enum WEAPON_TYPE {
		PIPE,
		BAT,
		BOTTLE,
		BROKEN_BOTTLE,
		KNIFE
	}
}
