/*
 * Runs a stage item whose time before blinking depends on the game difficulty. Start places it in
 * the scene or hides it, then sets the countdown from the difficulty. LateUpdate runs the
 * countdown only while the item is in the scene and unused, and starts the blink when it runs out.
 * Both DropItem overloads refuse a second drop and send their own network message instead of the
 * base class's.
 */
using UnityEngine;

public class ItemNewStage : Item
{
    [Header("Time To Start Destroy")]
    public float f_timeToDestroyEasy;
    public float f_timeToDestroyNormal;
    public float f_timeToDestroyHard;
    public float f_timeToDestroyElite;
    
    //================================================================================
    // Unity
    //================================================================================
    
    public override void Start()
    {
        base.Start();
        
        // The item always starts facing right.
        OrientationIsRight = true;

        if (b_startInScene)
        {
            SetGroundReference(transform.position);
            SetItemInScene(true);
        }
        else
        {
            f_currentTimeToStartBlink = f_timeToStartBlink;
            SetItemInScene(false);
        }

        // A difficulty outside the four cases leaves 0, which starts the blink on the item's first
        // unpaused frame in the scene and out of use.
        float f_selectTime = 0;

        switch (GameState.currentDifficulty)
        {
            case GameState.Game_Difficulty.IZZY:
                f_selectTime = f_timeToDestroyEasy;
                break;
            case GameState.Game_Difficulty.NORMAL:
                f_selectTime = f_timeToDestroyNormal;
                break;
            case GameState.Game_Difficulty.HARD:
                f_selectTime = f_timeToDestroyHard;
                break;
            case GameState.Game_Difficulty.ELITE:
                f_selectTime = f_timeToDestroyElite;
                break;
        }

        // Replaces any value set above, so the difficulty time is always the countdown used at
        // start.
        f_currentTimeToStartBlink = f_selectTime;
    }
    
    private void LateUpdate()
    {
        if (StageController.IsGamePaused || StageController.SpecialInAction)
        {
            // Animation keeps updating during pauses so the sprite stays current, while movement
            // and the timer stop.
            UpdateAnimation();
            return;
        }
        
        AdjustCollider();
        
        if (!GetItemInScene())
        {
            return;
        }
        
        if (GetItemInUse())
        {
            // Holding the item resets the countdown to f_timeToStartBlink, and nothing else runs
            // this frame.
            f_currentTimeToStartBlink = f_timeToStartBlink; 
            return;
        }
        
        // StartBlink fires once: a frame time of 0.016 takes 0.01 to −0.006 and starts the blink,
        // and on later frames the value below 0 skips this block.
        if (f_currentTimeToStartBlink >= 0)
        {
            f_currentTimeToStartBlink -= Time.deltaTime;
            
            if (f_currentTimeToStartBlink <= 0)
            {
                StartBlink(f_timeToDestroyAfterBlink);
            }
        }
        
        MovimentationProcessor();
        
        if (shadow_shadow != null)
        {
            shadow_shadow.UpdateShadow();
        }
        
        UpdateAnimation();
    }
    
    //================================================================================
    // Network Functions
    //================================================================================
    
    public override void DropItem(Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, bool blockRPC = false)
    {
        if (GetInDrop())
        {
            return;
        }
        
        // Passes true as the base blockRPC, so the drop is announced only by
        // RPCSendGenericItemDrop below, and only when the caller did not block it.
        base.DropItem(startPosition, groundPosition, orientationIsRight, true);
        
        transform.parent = null;
                
        if (!blockRPC)
        {
            RPCSendGenericItemDrop(startPosition, groundPosition, orientationIsRight);
        }
    }
    
    /// <summary>
    /// The overload with a speed is the one ItemContainer calls when it breaks; here the item is
    /// unparented before the base drop runs.
    /// </summary>
    public override void DropItem(Vector2 startPosition, Vector2 groundPosition, bool orientationIsRight, Vector2 speed, bool blockRPC = false)
    {
        if (GetInDrop())
        {
            return;
        }
        
        transform.parent = null;
        
        base.DropItem(startPosition, groundPosition, orientationIsRight, speed, true);
        
        if (!blockRPC)
        {
            RPCSendGenericItemDrop(startPosition, groundPosition, orientationIsRight, speed);
        }
    }
}
