/*
 * Runs a breakable container that steps through damage animations on each hit, then breaks and
 * drops an item. Unity's Start hides the drop item, hooks the spark pool and plays the first
 * broken state, and Update keeps the body collider active only while the box is on screen and
 * unbroken. ReceiveHit counts hits, decides whether to break, shows a hit spark and tells other
 * clients through Photon RPCs. Only the owner breaks on its own count; other clients mirror hits
 * through RPCHit and break through RPCBrokenBox. After the break animation ends,
 * AnimationCompleted returns the sparks and the owner destroys the object.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemContainer : MonoBehaviour
{
    [Header("Network")]
    public PhotonView pv_photonView;
    public string str_resourcersPath;
    
	[Header("Animation")]
    public tk2dSpriteAnimator sprAnim_animator;
    public tk2dSprite spr_sprite;
    public tk2dSprite spr_shadow;
    public string str_brokenAnimation;
    /// <summary>
    /// Indexed by hit count: entry 0 plays at Start and entry n after the nth hit. Once the count
    /// reaches Count, the box breaks.
    /// </summary>
    public List<string> list_brokenStates = new List<string>();
    
	[Header("Item")]
	public Item item_dropItem;
	public Vector2 v2_dropSpeed;

	[Header("References")]
	public GameObject go_base;
	public GameObject go_dropStart;
	public ItemColliderInfo collider_body;
	public Wall wall_wall;
	public GameObject go_lowerLeft;
	/// <summary>
	/// Together with go_lowerLeft, marks the box's horizontal extent for CheckBoxInScreen.
	/// </summary>
	public GameObject go_upperRight;

    /// <summary>
    /// Pool of spark animators, reused by ShowHitSpark and ShowFakeHitSpark and parented back here
    /// when each spark finishes.
    /// </summary>
    public List<tk2dSpriteAnimator> list_hitSparks = new List<tk2dSpriteAnimator>();

	[Header("Audio")]
	public ItemAudioBank.SFX enum_brokenSound;
	public AudioSource audioSource_source;
	
	//supporting
	private int i_totalHits;
	private bool b_break;	// Always check if the item already broke
	private ItemAudioBank audioBank_item;
	private StageReferences stageRef_references;
	
    //================================================================================
    // Unity Functions
    //================================================================================
    void Start()
    {
        i_totalHits = 0;
        
        if (item_dropItem != null)
        {
            // The drop item starts out of the scene and unparented; it only comes into play when
            // the owner breaks the box in ReceiveHit.
            item_dropItem.SetItemInScene(false);
            item_dropItem.transform.parent = null;
        }

        if (list_hitSparks != null)
        {
	        foreach (tk2dSpriteAnimator animator_animator in list_hitSparks)
	        {
                animator_animator.gameObject.SetActive(false);
                // Each spark returns to the container when its animation finishes;
                // AnimationCompleted removes these handlers again after the break.
                animator_animator.AnimationCompleted += HitSparkAnimationCompleted;
	        }
	    }
	    
        if (sprAnim_animator != null && list_brokenStates != null)
        {
            if (i_totalHits < list_brokenStates.Count)
            {
                if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, list_brokenStates[i_totalHits], false))
                {
                    sprAnim_animator.Play(sprAnim_animator.GetClipByName(list_brokenStates[i_totalHits]));
                }
            }
        }
        
        // Referencing Audio Bank
        if (audioBank_item == null)
        {
            MasterAudioBank masterAudio_masterAudio = FindObjectOfType<MasterAudioBank>();

            if (masterAudio_masterAudio != null)
            {
                AudioBank bank_audio = masterAudio_masterAudio.GetAudioBank(AudioBank.BANK_ID.ITEM);

                if (bank_audio is ItemAudioBank)
                {
                    audioBank_item = (ItemAudioBank) bank_audio;
                }
            }
        }
        
        if (pv_photonView == null)
        {
            pv_photonView = GetComponent<PhotonView>();
        }
        
        if (stageRef_references == null)
        {
            stageRef_references = FindObjectOfType<StageReferences>();
        }
    }
    
    void Update()
    {
        // While the game is paused or a special is in action, the collider's visibility is frozen.
        if (StageController.IsGamePaused || StageController.SpecialInAction)
        {
            return;
        }
        
        if (collider_body != null)
        {
            if (!b_break)
            {
                // Unbroken boxes have their collider active only while CheckBoxInScreen reports
                // true, so boxes off screen cannot be hit.
                collider_body.gameObject.SetActive(CheckBoxInScreen());
            }
            else
            {
                if (b_break && collider_body.gameObject.activeSelf)
                {
                    collider_body.gameObject.SetActive(false);
                }
            }
        }
        
        if (stageRef_references == null)
        {
            stageRef_references = FindObjectOfType<StageReferences>();
        }
    }
    
    /// <summary>
    /// Increments the hit count and plays the matching broken state. It forces a break when the
    /// count runs past the list, the animation is refused, the animator is missing or the list is
    /// null. With three states, for example, hits 1 and 2 play states 1 and 2, and hit 3 (3 is not
    /// less than 3) breaks the box. blockRpc stops the hit from being re-sent when it came from an
    /// RPC.
    /// </summary>
    public void ReceiveHit(Vector2 origin, BoxCollider hitCollider, tk2dSprite spr, AttackInfo attack, bool forceBreak = false, bool blockRpc = false)
    {
        bool b_forceBreak = forceBreak;
        
        if (!b_break)
        {
            i_totalHits++;
            if (list_brokenStates != null)
            {
                if (i_totalHits < list_brokenStates.Count)
                {
                    string str_animationToPlay = string.Empty;
                    
                    str_animationToPlay = list_brokenStates[i_totalHits];
                    
                    if (sprAnim_animator != null)
                    {
                        if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_animationToPlay, false))
                        {
                            sprAnim_animator.Play(sprAnim_animator.GetClipByName(str_animationToPlay));
                        }
                        else
                        {
                            b_forceBreak = true;
                        }
                    }
                    else
                    {
                        b_forceBreak = true;
                    }
                }
                else
                {
                    b_forceBreak = true;
                }
            }
            else
            {
                b_forceBreak = true;
            }
        }
        
        // On clients that do not own the container, a break from the local count is cancelled.
        // They break only when called with forceBreak, which RPCBrokenBox does.
        if (!GetItemContainerIsOwner() && !forceBreak)
        {
            b_forceBreak = false;
        }
        
        if (b_forceBreak)
        {
            // A second break request stops here, before any spark or RPC is sent.
            if (b_break)
            {
                return;
            }
            b_break = true;
            if (collider_body != null)
            {
                collider_body.DisableCollider();
                collider_body.gameObject.SetActive(false);
            }

            if (wall_wall != null)
            {
                wall_wall.gameObject.SetActive(false);
            }
            
            if (audioBank_item != null)
            {
                PlayAudio(audioBank_item.GetAudioClip(enum_brokenSound));
            }
            
            if (sprAnim_animator != null)
            {
                if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_brokenAnimation, false))
                {
                    sprAnim_animator.Play(sprAnim_animator.GetClipByName(str_brokenAnimation));
                }
                // These handlers are added only at break time, so AnimationCompleted and the
                // SendToBack event only act on the broken animation.
                sprAnim_animator.AnimationCompleted += AnimationCompleted;
                sprAnim_animator.AnimationEventTriggered += AnimationEventTriggered;
            }
            
            // Only the owner releases the drop item, so it is spawned once rather than on every
            // client.
            if (item_dropItem != null && GetItemContainerIsOwner())
            {
                item_dropItem.gameObject.SetActive(true);
                item_dropItem.transform.parent = null;
                
                // The item starts one unit above the base, unless a go_dropStart marker gives an
                // explicit start point.
                Vector2 startPosition = GetBasePosition();
                startPosition.y += 1;
                if (go_dropStart != null)
                {
                    startPosition = go_dropStart.transform.position;
                }
                
                bool orientationIsRight = true;
                
                // When the hit origin lies to the right of the container, the drop is oriented
                // left; otherwise it is oriented right.
                if (transform.position.x - origin.x < 0)
                {
                    orientationIsRight = false;
                }
                
                item_dropItem.SetItemInScene(true);

                item_dropItem.DropItem(startPosition, GetBasePosition(), orientationIsRight, v2_dropSpeed);
            }
            
        }
        
        Vector2 v2_hitSparkPosition = Vector2.zero;
        AttackInfo.HIT_SPARK_COLOR enum_color = AttackInfo.HIT_SPARK_COLOR.Spark_White;
        // A spark is shown only with a full set of hit data. RPC-driven calls pass nulls and skip
        // it, and RPCHit shows a fake spark instead.
        if (collider_body != null && hitCollider != null && attack != null && spr != null && collider_body.GetCollider() != null && attack.GetAttackConfigurations() != null)
        {
            v2_hitSparkPosition = ShowHitSpark(collider_body.GetCollider(), hitCollider, spr, attack.GetAttackConfigurations().enum_hitSpark);
            enum_color = attack.GetAttackConfigurations().enum_hitSpark;
        }

        if (!b_forceBreak && !blockRpc)
        {
            // Sends the count minus one because RPCHit sets it and then calls ReceiveHit, which
            // increments it. A local count of 2 is sent as 1 and becomes 2 again on the receiver.
            RPCSendHit((i_totalHits - 1), v2_hitSparkPosition, enum_color);
        }
        else if (b_forceBreak)
        {
            if (GetItemContainerIsOwner())
            {
                RPCSendBrokenBox();
            }
        }
    }
    
    /// <summary>
    /// Fires once, at the end of the broken animation. It unhooks both handlers, returns every
    /// spark to this container hidden, and only on the owner destroys the object through Photon, or
    /// with Destroy when there is no PhotonView.
    /// </summary>
    private void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        sprAnim_animator.AnimationCompleted -= AnimationCompleted;
        sprAnim_animator.AnimationEventTriggered -= AnimationEventTriggered;
        
        if (list_hitSparks != null)
        {
            foreach (tk2dSpriteAnimator animator_animator in list_hitSparks)
            {
                animator_animator.AnimationCompleted -= HitSparkAnimationCompleted;
                animator_animator.gameObject.transform.parent = transform;
                animator_animator.gameObject.SetActive(false);
            }
        }
        
        // Destroy Object
        if (GetItemContainerIsOwner())
        {
            if (GetPhotonView() != null)
            {
                PhotonNetwork.Destroy(GetPhotonView());
            }
            else
            {
                Destroy(gameObject);
            }
        }
    }
    
    /// <summary>
    /// Spaces are removed from the frame's event text, which is then split on "||". For example,
    /// "Send ToBack || X" yields "SendToBack" and "X". Unknown events are ignored.
    /// </summary>
    private void AnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber)
    {
        tk2dSpriteAnimationFrame frame_frame = clip.GetFrame(frameNumber);

        string[] str_events = {"||"};
        
        string[] splitEvents = frame_frame.eventInfo.Replace(" ", string.Empty).Split(str_events, System.StringSplitOptions.None);
        
        foreach (string str_event in splitEvents)
        {
            switch (str_event)
            {
                case "SendToBack":
                    if (sprAnim_animator != null && sprAnim_animator.Sprite != null)
                    {
		                // Puts the broken box far behind other sprites once the animation reaches
		                // the marked frame.
		                sprAnim_animator.Sprite.SortingOrder = -800;
                    }
                    break;
            }
        }
    }
    
    /// <summary>
    /// The go_base marker is preferred when set; otherwise the container's own position is used as
    /// its ground reference.
    /// </summary>
    public Vector2 GetBasePosition()
    {
        if (go_base != null)
        {
            return go_base.transform.position;
        }
        else
        {
            return transform.position;
        }
    }
    
    /// <summary>
    /// Compares only the vertical offset of the object from the base, exclusive at both ends. With
    /// the base at y 2, min −1 and max 1, an object at y 2.5 (offset 0.5) is in lane, and one at y
    /// 3 (offset exactly 1) is not.
    /// </summary>
    public bool CheckObjectInLane(Vector2 objectPosition, float min, float max)
    {
        Vector3 v3_test = objectPosition - GetBasePosition();
        
        if (v3_test.y > min && v3_test.y < max)
        {
            return true;
        }

        return false;
    }
    
    /// <summary>
    /// Missing stage anchors or corner markers count as on screen, so the collider stays active.
    /// Otherwise only x is tested: the box is on screen when at least one corner lies strictly
    /// between the stage anchors. A box whose two corners both lie outside the anchors counts as
    /// off screen.
    /// </summary>
    public bool CheckBoxInScreen()
    {
        bool b_isInScreen = true;
        
        if (stageRef_references == null || go_lowerLeft == null || go_upperRight == null)
        {
            return true;
        }
        
        if (stageRef_references.anchor_lowerLeft == null || stageRef_references.anchor_upperRight == null)
        {
            return true;
        }
        
        bool b_lowerLeftInScreen = false;
        bool b_upperRightInScreen = false;
        
        if (go_lowerLeft.transform.position.x > stageRef_references.anchor_lowerLeft.transform.position.x)
        {
            if (go_lowerLeft.transform.position.x < stageRef_references.anchor_upperRight.transform.position.x)
            {
                b_lowerLeftInScreen = true;       
            }
        }
        
        if (go_upperRight.transform.position.x > stageRef_references.anchor_lowerLeft.transform.position.x)
        {
            if (go_upperRight.transform.position.x < stageRef_references.anchor_upperRight.transform.position.x)
            {
                b_upperRightInScreen = true;       
            }
        }
        
        b_isInScreen = b_lowerLeftInScreen || b_upperRightInScreen;
        
        return b_isInScreen;
    }
    
    //================================================================================
    // Network Functions
    //================================================================================
    
    public bool GetItemContainerIsOwner()
    {
        // Offline ( Unity )
        if (PhotonNetwork.room == null)
        {
            // With no Photon room, play is offline and this client owns the container.
            return true;
        }

        if (GetPhotonView() == null)
        {
            // A container without a PhotonView is treated as owned locally.
            return true;
        }
        
        return GetPhotonView().isMine;
    }
    
    public PhotonView GetPhotonView()
    {
        return pv_photonView;
    }
    
    /// <summary>
    /// Hides the finished spark and parents it back under the container so it can be reused.
    /// </summary>
    protected virtual void HitSparkAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        animator.gameObject.SetActive(false);
        animator.gameObject.transform.parent = transform;
    }
    
    /// <summary>
    /// The sorting order is the larger of the container's order + 5 and the struck sprite's order +
    /// 5, starting from 0. For example, 10 and 20 give 25. The position is the contact point of the
    /// two colliders; when that is zero, it falls back to colliderB's center plus its position.
    /// Returns that position.
    /// </summary>
    public Vector2 ShowHitSpark(BoxCollider colliderA, BoxCollider colliderB, tk2dSprite spr, AttackInfo.HIT_SPARK_COLOR color)
    {
        Vector2 v2_position = Vector2.zero;
        
        if (list_hitSparks == null)
        {
            return v2_position;
        }
        
        if (list_hitSparks.Count == 0)
        {
            return v2_position;
        }
		
		int finalSortingOrder = 0;
		
		int i_increment = 5;
		
		if (sprAnim_animator != null)
		{
			finalSortingOrder = sprAnim_animator.Sprite.SortingOrder + i_increment;
		}
		
		if (spr != null)
		{
	        int temporarySortingOrder = spr.SortingOrder + i_increment;
			
	        if (temporarySortingOrder > finalSortingOrder)
	        {
	            finalSortingOrder = temporarySortingOrder;
	        }
		}
        
        v2_position = Vector2.zero;
        
        if (colliderA != null && colliderB != null)
        {
            v2_position = PlayerController.GetPointOfContact(colliderA, colliderB);
            
            if (v2_position == Vector2.zero)
            {
                if (colliderB != null)
                {
                    v2_position = colliderB.center + colliderB.transform.position;
                }
                else if (colliderA != null)
                {
                    v2_position = colliderA.center + colliderA.transform.position;
                }
                else
                {
                    return v2_position;
                }
            }
        }
        else if (colliderA != null)
        {
            v2_position = colliderA.center + colliderA.transform.position;
        }
        else if (colliderB != null)
        {
            v2_position = colliderB.center + colliderB.transform.position;
        }
        else
        {
            return v2_position;
        }
        
        bool b_foundGameObject = false;
        
        tk2dSpriteAnimator animator_spark = null;

        // A free, inactive spark is searched for only when a sprite is given. When none is found,
        // spark 0 is reused and its animation restarts.
        if (spr != null)
        {
            foreach (tk2dSpriteAnimator animator_animator in list_hitSparks)
            {
                if (!animator_animator.gameObject.activeSelf)
                {
                    animator_spark = animator_animator;
                    b_foundGameObject = true;
                    break;
                }
            }
        }
        
        if (!b_foundGameObject)
        {
            if (list_hitSparks.Count > 0)
            {
                animator_spark = list_hitSparks[0];
            }
        }
        
        if (animator_spark != null)
        {
            animator_spark.gameObject.SetActive(true);
            animator_spark.transform.position = v2_position;
            // Unparented so that the spark stays at its world position even if the container moves
            // or is destroyed.
            animator_spark.gameObject.transform.parent = null;
            animator_spark.Sprite.SortingOrder = finalSortingOrder;
            // The clip is looked up by the color's enum name, for example "Spark_White".
            animator_spark.PlayFromFrame(color.ToString(), 0);
        }

        return v2_position;
    }
    
    /// <summary>
    /// Remote version driven by RPCHit: always uses spark 0 at the given position, sorted 10 above
    /// the container's sprite and ignoring any struck sprite.
    /// </summary>
    public void ShowFakeHitSpark(Vector2 position, AttackInfo.HIT_SPARK_COLOR color)
    {
        Vector2 v2_position = position;
        
        if (list_hitSparks == null)
        {
            return;
        }
        
        if (list_hitSparks.Count == 0)
        {
            return;
        }

        int finalSortingOrder = 0;

        int i_increment = 10;

        if (sprAnim_animator != null)
        {
            finalSortingOrder = sprAnim_animator.Sprite.SortingOrder + i_increment;
        }

        tk2dSpriteAnimator animator_spark = null;

        if (list_hitSparks.Count > 0)
        {
            animator_spark = list_hitSparks[0];
        }
        
        if (animator_spark != null)
        {
            animator_spark.gameObject.SetActive(true);
            animator_spark.transform.position = v2_position;
            animator_spark.gameObject.transform.parent = null;
            animator_spark.Sprite.SortingOrder = finalSortingOrder;
            animator_spark.PlayFromFrame(color.ToString(), 0);
        }
    }
    
    public void PlayAudio(AudioClip clip)
    {
        if (audioSource_source == null || clip == null)
        {
            return;
        }

        // Plays once at the SFX volume from the app owner's saved preferences; a missing source or
        // clip plays nothing.
        audioSource_source.PlayOneShot(clip, PlatformEnvironment.GetAppOwnerSaveData().GetPreferences().VolumeSFX);
    }
    
    //================================================================================
    // RPC Functions
    //================================================================================
    
    public void RPCSendHit(int currentHits, Vector2 hitSparkPosi, AttackInfo.HIT_SPARK_COLOR color)
    {
        // Sends only in an online Photon room with a view; offline hits stay local.
        if (GetPhotonView() == null || PhotonNetwork.room == null || (!GameState.isOnline))
        {
            return;
        }

        GetPhotonView().RPC("RPCHit", PhotonTargets.Others, currentHits, hitSparkPosi, (int) color);
    }
    
    // PUN RPC's
    [PunRPC]
    public void RPCHit(int currentHits, Vector2 posi, int color)
    {
        // Sets the count one below the sender's so that the ReceiveHit call below increments it to
        // match, then plays the same state without re-sending.
        i_totalHits = currentHits;
        ReceiveHit(Vector2.zero, null, null, null, false, true);
        ShowFakeHitSpark(posi, (AttackInfo.HIT_SPARK_COLOR) color);
    }
    
    public void RPCSendBrokenBox()
    {
        // Unlike RPCSendHit, this also requires ownership, so only the owner announces the break.
        if (GetPhotonView() == null || PhotonNetwork.room == null || (!GetItemContainerIsOwner()) || (!GameState.isOnline))
        {
            return;
        }

        GetPhotonView().RPC("RPCBrokenBox", PhotonTargets.Others, null);
    }
    
    // PUN RPC's
    [PunRPC]
    public void RPCBrokenBox()
    {
        // forceBreak makes non-owners break too, and blockRpc stops them from re-sending; the
        // owner-only checks inside ReceiveHit keep them from dropping the item or destroying the
        // object.
        ReceiveHit(Vector2.zero, null, null, null, true, true);
    }
}
