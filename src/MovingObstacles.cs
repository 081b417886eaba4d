/*
 * Drives a hazard that travels through the stage and damages players and containers through its
 * MovingObstaclesInfo collider. OnStart sets the first attack configuration's damage from the
 * current difficulty, caches the main camera's stage references, links the collider back to this
 * object and hides the hit sparks. Each movement step updates the ground reference, plays a horn
 * when the obstacle enters the camera view and a passing sound afterwards, and gates blink-damage
 * colliders by distance to the view. It also deactivates the object once it has stopped running
 * outside the view. When the collider reports a hit, Hited places a spark at the estimated contact
 * point and rumbles the struck player's controller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MovingObstacles : DynamicLevelObject
{
    [Header("AttackInfo")]
    public bool FriendlyFire;
    [Space]
    public MovingObstaclesInfo Collider;
    [Space]
    public AttackInfo hit;
    /// <summary>
    /// Switches CheckInsideCamera from "any part overlaps the view" to "fully inside the view".
    /// </summary>
    public bool checkIfIsInside = false;
    /// <summary>
    /// Half-width in world units used by the parameterless CheckInsideCamera.
    /// </summary>
    public float length;

    private StageReferences cam;

    [Header("Vibration")]
    public float _breakVibrationTime;
    public float leftMotor;
    public float rightMotor;

    [Header("Sound")]
    public AudioSFX sfx;
    public AudioClip Passing;
    public AudioClip Horn;

    /// <summary>
    /// Latches so the horn and passing sounds play once per visit to the view; both are cleared
    /// once the obstacle leaves it.
    /// </summary>
    bool hornOnce = false, passOnce = false;

    [Space]
    public List<tk2dSpriteAnimator> list_hitSparks = new List<tk2dSpriteAnimator>();

    [Header("Difficulty Settings")]
    [Header("Easy")]
    public float damage_easy;
    [Header("Normal")]
    public float damage_normal;
    [Header("Hard")]
    public float damage_hard;
    [Header("Elite")]
    public float damage_elite;

    [HideInInspector]
    public bool IsRunning = true;

    [HideInInspector]
    public bool IsUnabled = true;
    /// <summary>
    /// Margin passed to CheckInsideCamera when deciding whether blink-damage colliders are live.
    /// </summary>
    public float DisableDistance = 300f;

    protected override void MovimentationProcessor()
    {
        base.MovimentationProcessor ();

        UpdateGround();

        if (IsRunning)
        {
            // The horn plays on the first step the obstacle is in view.
            if (!hornOnce && CheckInsideCamera())
            {
                hornOnce = true;
                if (sfx != null)
                {
                    sfx.sfx.clip = Horn;
                    sfx.sfx.Play();
                }
            }
            else if (cam != null && hornOnce && !passOnce && (sfx == null || !sfx.sfx.isPlaying) && transform.position.x > cam.anchor_lowerLeft.transform.position.x - 100f)
            {
                // The passing sound waits until the horn has finished (or there is no sfx) and
                // until the obstacle is right of the view's left edge minus 100 units.
                passOnce = true;

                if (sfx != null)
                {
                    sfx.sfx.clip = Passing;
                    sfx.sfx.Play();
                }
            }
            else if (!CheckInsideCamera())
            {
                // Leaving the view re-arms both sounds for the next pass.
                hornOnce = false;
                passOnce = false;
            }

            // For blink-damage attacks the hit collider is switched off first, then back on only
            // while the obstacle is within DisableDistance of the view.
            if (Collider.hit.GetAttackConfigurations().b_blinkDamage)
            {
                Collider.gameObject.SetActive(false);

                if (CheckInsideCamera(DisableDistance))
                {
                    Collider.gameObject.SetActive(true);
                }
            }
        }
        else if (!CheckInsideCamera())
        {
            // Only a stopped obstacle is switched off, and only after it has left the view; its
            // sound latches are reset for reuse.
            gameObject.SetActive(false);
            Collider.gameObject.SetActive(false);

            hornOnce = false;
            passOnce = false;
        }

        ResetAttack();
    }

    private void ResetAttack()
    {
        if (hit != null)
        {
            hit.ResetLevel();
        }
    }

    private void DisableAllDamage()
    {
        hit.list_configurations[0].f_damage = 0;
    }

    private void UpdateGround()
    {
        SetGroundReference(transform.position);
    }

    protected override void OnStart()
    {
        // Only the first attack configuration's damage is set; a difficulty not listed keeps its
        // existing damage.
        switch (GameState.currentDifficulty)
        {
            case GameState.Game_Difficulty.IZZY:
                hit.list_configurations[0].f_damage = damage_easy;
                break;
            case GameState.Game_Difficulty.NORMAL:
                hit.list_configurations[0].f_damage = damage_normal;
                break;
            case GameState.Game_Difficulty.HARD:
                hit.list_configurations[0].f_damage = damage_hard;
                break;
            case GameState.Game_Difficulty.ELITE:
                hit.list_configurations[0].f_damage = damage_elite;
                break;
        }

        // Without StageReferences on the main camera, cam is null and every view check returns
        // false.
        cam = Camera.main.GetComponent<StageReferences>();

        GetGameSession();
        InitializeHitColliders();

        ChangeVisibility(true);

        for (int i = 0; i < list_hitSparks.Count; i++)
        {
            list_hitSparks[i].gameObject.SetActive(false);
            // Sparks start hidden, and each one returns to this object through
            // HitSparkAnimationCompleted.
            list_hitSparks[i].AnimationCompleted += HitSparkAnimationCompleted;
        }
    }

    public tk2dSprite GetSprite()
    {
        return _animatedSprite.sprite;
    }

    /// <summary>
    /// Called by MovingObstaclesInfo after a confirmed body hit; places a spark between the two
    /// colliders and starts the rumble coroutine for that player.
    /// </summary>
    public void Hited(NormalPlayerColliderInfo other)
    {
        ShowHitSpark(Collider.GetCollider(), other.GetCollider(), _animatedSprite.sprite);

        StartCoroutine(Vibrate(other.playerController_player));
    }

    private void InitializeHitColliders()
    {
        // Gives the collider the back-reference and attack it reads in OnTriggerEnter.
        Collider.Root = this;
        Collider.hit = hit;
    }

    private bool CheckInsideCamera()
    {
        return CheckInsideCamera(length);
    }

    /// <summary>
    /// Compares only x positions against the view's lower-left and upper-right anchors. Example:
    /// view 0..1920, position 1950, size 100: the overlap test passes (1850 &lt; 1920) but the
    /// inside test fails (2050 &gt; 1920).
    /// </summary>
    private bool CheckInsideCamera(float size)
    {
        if (cam == null)
            return false;

        float lowerLeft = cam.anchor_lowerLeft.transform.position.x;
        float upperRight = cam.anchor_upperRight.transform.position.x;

        float _objectPos = transform.position.x;

        if (checkIfIsInside)
        {
            return ((_objectPos - size) > lowerLeft && (_objectPos + size) < upperRight);
        }
        else
        {
            return ((_objectPos + size) > lowerLeft && (_objectPos - size) < upperRight);
        }
    }

    /// <summary>
    /// Reapplies rumble every frame for _breakVibrationTime seconds on each in-game slot whose
    /// controller matches, and skips enemy controllers entirely. While paused or during a special
    /// it zeroes the rumble, and those frames add nothing to the elapsed time.
    /// </summary>
    IEnumerator Vibrate(PlayerController controller)
    {
        var wait = 0f;
        int rumbleSlot = -1;

        while (wait < _breakVibrationTime && controller != null && controller.b_isEnemy == false)
        {
            yield return null;
            wait += Time.deltaTime;

            // All four player slots are checked.
            for (int i = 0; i < 4; i++)
            {
                if (gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame && gameSession.GetPlayer(i).PlayerController == controller)
                {
                    gameSession.GetPlayer(i).AssignedInput.SetRumble(leftMotor, rightMotor);
                    rumbleSlot = i;
                }
            }

            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                //TURN OFF RUMBLE
                for (int i = 0; i < 4; i++)
                {
                    if (gameSession.GetPlayer(i).SlotState == PlayerSlot.PlayableState.InGame && gameSession.GetPlayer(i).PlayerController == controller)
                    {
                        gameSession.GetPlayer(i).AssignedInput.SetRumble(0, 0);
                    }
                }

                yield return null;
            }
        }

        //TURN OFF RUMBLE
        for (int i = 0; i < 4; i++)
        {
            // Rumble is cleared at the end on the slot that received it, even if the controller was destroyed.
            if (i == rumbleSlot)
            {
                gameSession.GetPlayer(i).AssignedInput.SetRumble(0, 0);
            }
        }
    }

    /// <summary>
    /// Estimates where box A touches box B in the XY plane from centre plus position and size,
    /// ignoring rotation and scale. Three or four of A's corners inside B, or two diagonal ones,
    /// give A's centre. Two on one side give that side's midpoint; one gives that corner. With none
    /// inside it returns Vector2.zero. Example: A's upper-left and upper-right corners inside B
    /// give the midpoint of A's top edge.
    /// </summary>
    public Vector2 GetPointOfContact(BoxCollider colliderA, BoxCollider colliderB)
    {
        Vector2 posA = (Vector2)colliderA.center + (Vector2)colliderA.transform.position;
        Vector2 posB = (Vector2)colliderB.center + (Vector2)colliderB.transform.position;

        Vector2 upperRightCollider1 = new Vector2(posA.x + colliderA.size.x / 2, posA.y + colliderA.size.y / 2);
        Vector2 lowerLeftCollider1 = new Vector2(posA.x - colliderA.size.x / 2, posA.y - colliderA.size.y / 2);

        Vector2 upperRightCollider2 = new Vector2(posB.x + colliderB.size.x / 2, posB.y + colliderB.size.y / 2);
        Vector2 lowerLeftCollider2 = new Vector2(posB.x - colliderB.size.x / 2, posB.y - colliderB.size.y / 2);

        bool upperRight = PointInside(upperRightCollider1, lowerLeftCollider2, upperRightCollider2);
        bool upperLeft = PointInside(new Vector2(lowerLeftCollider1.x, upperRightCollider1.y), lowerLeftCollider2, upperRightCollider2);
        bool lowerRight = PointInside(new Vector2(upperRightCollider1.x, lowerLeftCollider1.y), lowerLeftCollider2, upperRightCollider2);
        bool lowerLeft = PointInside(lowerLeftCollider1, lowerLeftCollider2, upperRightCollider2);

        int count = 0;
        if (upperRight)
            count++;
        if (upperLeft)
            count++;
        if (lowerLeft)
            count++;
        if (lowerRight)
            count++;

        if (count >= 3)
        {
            return posA;
        }
        else if (upperRight && upperLeft)
        {
            return new Vector2(lowerLeftCollider1.x + ((upperRightCollider1.x - lowerLeftCollider1.x) / 2), upperRightCollider1.y);
        }
        else if (upperRight && lowerRight)
        {
            return new Vector2(upperRightCollider1.x, lowerLeftCollider1.y + ((upperRightCollider1.y - lowerLeftCollider1.y) / 2));
        }
        else if (upperRight && lowerLeft)
        {
            return posA;
        }
        else if (upperLeft && lowerRight)
        {
            return posA;
        }
        else if (upperLeft && lowerLeft)
        {
            return new Vector2(lowerLeftCollider1.x, lowerLeftCollider1.y + ((upperRightCollider1.y - lowerLeftCollider1.y) / 2));
        }
        else if (lowerLeft && lowerRight)
        {
            return new Vector2(lowerLeftCollider1.x + ((upperRightCollider1.x - lowerLeftCollider1.x) / 2), lowerLeftCollider1.y);
        }
        else if (upperRight)
        {
            return upperRightCollider1;
        }
        else if (upperLeft)
        {
            return new Vector2(lowerLeftCollider1.x, upperRightCollider1.y);
        }
        else if (lowerLeft)
        {
            return lowerLeftCollider1;
        }
        else if (lowerRight)
        {
            return new Vector2(upperRightCollider1.x, lowerLeftCollider1.y);
        }

        return Vector2.zero;
    }

    /// <summary>
    /// Uses strict inequalities, so a point on the box edge counts as outside.
    /// </summary>
    public bool PointInside(Vector2 point, Vector2 lowerLeft, Vector2 upperRight)
    {
        if (point.x > lowerLeft.x && point.x < upperRight.x && point.y > lowerLeft.y && point.y < upperRight.y)
        {
            return true;
        }

        return false;
    }

    private void ShowHitSpark(BoxCollider colliderA, BoxCollider colliderB, tk2dSprite spr)
    {
        if (list_hitSparks == null) return;
        if (list_hitSparks.Count == 0) return;

        // Sparks draw 5 sorting orders above the obstacle sprite, or at order 0 when there is no
        // sprite.
        int orderOfSpr = 0;
        int order = 5;
        if (spr != null)
        {
            orderOfSpr = spr.SortingOrder + order;
        }

        Vector2 posA = Vector2.zero;

        if (colliderA != null && colliderB != null)
        {
            posA = GetPointOfContact(colliderA, colliderB);

            // A zero result means no corner overlap was found, so the spark falls back to collider
            // B's centre.
            if (posA == Vector2.zero)
            {
                if (colliderB != null)
                {
                    posA = (Vector2)colliderB.center + (Vector2)colliderB.transform.position;
                }
                else if (colliderA != null)
                {
                    posA = (Vector2)colliderA.center + (Vector2)colliderA.transform.position;
                }
                else return;
            }
        }
        else if (colliderA != null)
        {
            posA = (Vector2)colliderA.center + (Vector2)colliderA.transform.position;
        }
        else if (colliderB != null)
        {
            posA = (Vector2)colliderB.center + (Vector2)colliderB.transform.position;
        }

        bool gotIt = false;
        tk2dSpriteAnimator anim = null;
        // Prefers an inactive spark; if every spark is busy, the first one is restarted.
        foreach (var hit in list_hitSparks)
        {
            if (!hit.gameObject.activeSelf)
            {
                anim = hit;
                gotIt = true;
                break;
            }
        }

        if (!gotIt && list_hitSparks.Count > 0)
        {
            anim = list_hitSparks[0];
        }

        if (anim != null)
        {
            anim.gameObject.SetActive(true);
            anim.transform.position = posA;
            // Detaching keeps the spark where it was placed while the obstacle keeps moving.
            anim.gameObject.transform.parent = null;
            anim.Sprite.SortingOrder = orderOfSpr;
            anim.PlayFromFrame(0);
        }
    }

    /// <summary>
    /// Hides the finished spark and re-parents it to this obstacle so it is free for the next hit.
    /// </summary>
    void HitSparkAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        animator.gameObject.SetActive(false);
        animator.gameObject.transform.parent = transform;
    }
}
