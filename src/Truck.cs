/*
 * Drives a scripted truck along the level: it stays hidden until triggered, then steps through a
 * state machine that sets a target speed, an animation and which hit boxes are live. Each frame
 * MovimentationProcessor counts down a one-shot timer that every ChangeState re-arms, lets Timeout
 * swap between Stoped/Broken and SlowAdvance, and, while an animation marked the truck as moving,
 * checks the screen edge and the end marker before easing toward the target speed. Other
 * transitions come from outside: wave finish events, the cut scene and the public StartBreaking,
 * Break and StartFullSpeed. While active it also listens to every player's death event to move
 * respawning players up to its respawn points. It keeps a pool of hit sparks, shown where its hit
 * boxes meet a player.
 */
using UnityEngine;
using System.Collections.Generic;

public class Truck : DynamicLevelObject
{
    /// <summary>
    /// Each value picks a target speed, an animation and an event in ChangeState; only Stoped,
    /// Broken and SlowAdvance take part in the automatic timeout cycle.
    /// </summary>
    enum MovementType
    {
        FullSpeed,
        Breaking,
        Broken,
        Working,
        Stoped,
        SlowAdvance,
        FullBreak,
    }

    [Header("Settings")]
    public Transform EndLimit;
    public float BorderEndLimit;

    [Header("Time")]
    public float MovingTime = 1.6f;
    public float BreakTime = 1.6f;
    public float OnBreakTime = 1.6f;

    [Header("Wave Reference")]
    public Wave[] Waves;

    [Header("Animations")]
    public string Idle;
    public string Moving;
    public string Breaked;

    [Header("Speed")]
    public float FullSpeed;
    public float Breaking;
    public float Broken;

    /// <summary>
    /// Delay in seconds between a wave finishing and StartFullSpeed being called through Invoke.
    /// </summary>
    public float WaitBeforeRunTime;

    //PRIVATE/////////////////////////////////////////////////////
    //common private vars
    private MovementType _actualState;

    //movimentation private vars
    private bool _isMoving;
    /// <summary>
    /// Makes Timeout fire once when _lastEventOcurrence reaches zero; ResetLastEvent sets it again
    /// on every state change.
    /// </summary>
    private bool _onceTimeout;

    /// <summary>
    /// True from Break() until a wave ends or the screen-edge or path-end check clears it; only
    /// while it is true can reaching the screen edge drop player 0.
    /// </summary>
    private bool _isOnWave;
    private float _speed;
    /// <summary>
    /// Smoothed speed that Move actually applies, eased toward _speed each frame.
    /// </summary>
    private float _animatedSpeed;

    /// <summary>
    /// Adds up Time.deltaTime while the truck is Broken or Stoped; it is not reset on state
    /// changes, so a new blink period carries on from the old value.
    /// </summary>
    private float _bigColliderFlashTimer;

    private float _lastEventOcurrence;

    private Transform _screenRight;

    /// <summary>
    /// Set once the end marker is reached; after that the frame update does nothing.
    /// </summary>
    private bool _actionsEnded;
    /// <summary>
    /// Indexed by player slot number 0 to 3, so it needs at least four entries.
    /// </summary>
    public Transform[] RespawnPoints;

    //EVENTS/////////////////////////////////////////////////////
    public event SimpleEvent OnHit;
    public event SimpleEvent OnBreaking;
    public event SimpleEvent OnBroke;
    public event SimpleEvent OnStop;
    public event SimpleEvent OnWorking;
    public event SimpleEvent OnSlowAdvance;
    public event SimpleEvent OnAnctionEnded;
    public event SimpleEvent OnKillAll;
    public event SimpleEvent OnFullSpeed;
    public event SimpleEvent OnFullBreak;

    //////////////////////////////////////////////////////
    //COLLIDER AND ATTACKINFO
    //////////////////////////////////////////////////////
    [Header("AttackInfo")]
    public bool FriendlyFire;

    [Space]
    public TruckColliderInfo Collider;
    public TruckColliderInfo BigCollider;

    public GameObject WallCollider;

    [Space]
    public AttackInfo hit;
    public AttackInfo BigHit;



    private void InitializeHitColliders()
    {
        // Each hit box reports back to this truck and carries its own attack data: the small box
        // uses hit and the big one uses BigHit.
        Collider.Root = this;
        Collider.hit = hit;

        BigCollider.Root = this;
        BigCollider.hit = BigHit;
    }

    private void SetCollidersActive(bool state)
    {
        Collider.gameObject.SetActive(state);
        BigCollider.gameObject.SetActive(state);
    }

    //////////////////////////////////////////////////////
    //LOGIC AND HITTED COLLIDER
    //////////////////////////////////////////////////////
    void CheckTimeout()
    {
        // Timeout fires on the first frame the countdown is at or below zero; on every other frame
        // the countdown keeps falling, even when no timeout is armed.
        if (_onceTimeout && _lastEventOcurrence <= 0f)
        {
            _onceTimeout = false;
            Timeout();
        }
        else
        {
            _lastEventOcurrence -= GetFrameTime();
        }

        // While the truck is halted, the big hit box blinks: with MovingTime 1.6 it toggles every
        // 0.4 s, so it is live during alternating 0.4 s spans.
        if (_actualState == MovementType.Broken || _actualState == MovementType.Stoped)
        {
            _bigColliderFlashTimer += Time.deltaTime;
            if (_bigColliderFlashTimer >= this.MovingTime / 4)
            {
                BigCollider.gameObject.SetActive(!BigCollider.gameObject.activeSelf);
                _bigColliderFlashTimer = 0;
            }
        }
    }

    void CheckScreenPosition()
    {
        if (_isOnWave)
        {
            // Coming within BorderEndLimit of the upper-right screen anchor while still on a wave
            // ends it: the truck speeds off with its hit boxes off, player 0 is dropped from the
            // game and OnKillAll is raised. Clearing _isOnWave stops this from running again.
            if (this.transform.position.x >= _screenRight.position.x - BorderEndLimit && _actualState != MovementType.FullSpeed)
            {
                _isOnWave = false;
                ChangeState(MovementType.FullSpeed);
                Collider.gameObject.SetActive(false);
                BigCollider.gameObject.SetActive(false);

                gameSession.GetPlayer(0).DropFromGame();

                if (OnKillAll != null)
                    OnKillAll();
            }
        }
    }

    void CheckPathEnd()
    {
        // Crossing EndLimit stops the truck for good: FullBreak sets the speed to 0, _actionsEnded
        // halts the frame update, both hit boxes go off and the respawn handler is removed before
        // OnAnctionEnded is raised.
        if (this.transform.position.x >= EndLimit.position.x)
        {

            _isOnWave = false;
            _actionsEnded = true;
            ChangeState(MovementType.FullBreak);

            Collider.gameObject.SetActive(false);
            BigCollider.gameObject.SetActive(false);

            for (int i = 0; i < 4; i++)
            {
                gameSession.GetPlayer(i).actionDead -= RepositionPlayers;
            }

            SetActonsForSpawn(false);

            if (OnAnctionEnded != null)
                OnAnctionEnded();
        }
    }

    /// <summary>
    /// Removes the death handlers so player slots that outlive the truck no longer call into it.
    /// </summary>
    void OnDestroy()
    {
        this.SetActonsForSpawn(false);
    }

    void Move()
    {
        // Easing that depends on frame rate: t = deltaTime * 5 is passed through smoothstep. At
        // 0.02 s, t = 0.1 becomes 0.028, so about 2.8% of the gap to _speed closes in that frame.
        float t = Time.deltaTime * 5;
        t = t * t * (3f - 2f * t);

        _animatedSpeed = Mathf.Lerp(_animatedSpeed, _speed, t);
        // Translate works in local space by default, so the truck moves along its own right axis.
        transform.Translate(Vector3.right * _animatedSpeed * Time.deltaTime);
    }

    #region RepositionPlayers
    //////////////////////////////////////////////////////
    //ACTIONS
    //////////////////////////////////////////////////////
    void SetActonsForSpawn(bool isOn)
    {
        // Each true call adds one more subscription for every slot 0 to 3, so it is balanced by
        // the false calls in CheckPathEnd and OnDestroy.
        if (isOn == true)
        {
            for (int i = 0; i < 4; i++)
            {
                gameSession.GetPlayer(i).actionDead += RepositionPlayers;
            }
        }
        else
        {
            for (int i = 0; i < 4; i++)
            {
                gameSession.GetPlayer(i).actionDead -= RepositionPlayers;
            }
        }
    }

    /// <summary>
    /// Handles only respawns that still have lives left. The slot's index picks the respawn point
    /// with the same index, and ResetPlayer is called only when the player's ground reference is
    /// left of that point, so nobody is reset to a point behind them.
    /// </summary>
    void RepositionPlayers(PlayerSlot playerSlot, Vector2 pos, bool lifeEmpty)
    {
        if (lifeEmpty == false)
        {
            int i = 0;
            for (; i <= 4; i++)
            {
                if (gameSession.GetPlayer(i) == playerSlot)
                {
                    break;
                }
            }

            if (i == 4)
                return;

            if (playerSlot.PlayerController.GetGroundReference().x < RespawnPoints[i].position.x)
            {
                playerSlot.PlayerController.ResetPlayer(RespawnPoints[i].position, 2, false, 60f);
            }
        }
    }
    #endregion

    /// <summary>
    /// Arms the one-shot timer with the length for the state just set; Breaking, Working, FullSpeed
    /// and FullBreak also get MovingTime, but Timeout ignores them.
    /// </summary>
    void ResetLastEvent()
    {
        _onceTimeout = true;

        switch (_actualState)
        {
            case MovementType.Broken:
                _lastEventOcurrence = OnBreakTime;
                break;
            case MovementType.Stoped:
                _lastEventOcurrence = BreakTime;
                break;
            case MovementType.SlowAdvance:
                _lastEventOcurrence = MovingTime;
                break;
            default:
                _lastEventOcurrence = MovingTime;
                break;
        }
    }

    /// <summary>
    /// Cycles the halted truck: Stoped or Broken resume SlowAdvance with both hit boxes live, and
    /// SlowAdvance stops again with them off. ChangeState re-arms the timer, so this loop continues
    /// until another transition leaves these states.
    /// </summary>
    void Timeout()
    {
        if (_actualState == MovementType.Stoped || _actualState == MovementType.Broken)
        {
            Collider.gameObject.SetActive(true);
            BigCollider.gameObject.SetActive(true);

            ChangeState(MovementType.SlowAdvance);
        }
        else if (_actualState == MovementType.SlowAdvance)
        {
            Collider.gameObject.SetActive(false);
            BigCollider.gameObject.SetActive(false);

            ChangeState(MovementType.Stoped);
        }
    }

    /// <summary>
    /// _animatedSpeed is set to the previous target before the new one is chosen, so easing starts
    /// from the old state's full speed and not from the partly eased value. If TryPlayAnimation
    /// fails, _isMoving keeps its previous value.
    /// </summary>
    void ChangeState(MovementType type)
    {
        _actualState = type;
        _animatedSpeed = _speed;

        switch (type)
        {
            case MovementType.Working:
                // Working uses the Broken speed but the Idle animation; once Idle plays, _isMoving
                // is false and the truck waits for another transition.
                if (TryPlayAnimation(Idle))
                    _isMoving = false;

                if (OnWorking != null)
                    OnWorking();

                _speed = Broken;
                break;

            case MovementType.Broken:
                if (TryPlayAnimation(Breaked))
                    _isMoving = false;

                if (OnBroke != null)
                    OnBroke();

                _speed = Broken;

                break;

            case MovementType.Stoped:
                if (TryPlayAnimation(Idle))
                    _isMoving = false;

                if (OnStop != null)
                    OnStop();

                _speed = 0;
                break;

            case MovementType.FullBreak:
                if (TryPlayAnimation(Breaked))
                    _isMoving = false;

                if (OnFullBreak != null)
                    OnFullBreak();

                _speed = 0;
                break;

            case MovementType.FullSpeed:
                if (TryPlayAnimation(Moving))
                    _isMoving = true;

                if (OnFullSpeed != null)
                    OnFullSpeed();

                _speed = FullSpeed;
                break;

            case MovementType.SlowAdvance:
                if (TryPlayAnimation(Moving))
                    _isMoving = true;

                if (OnSlowAdvance != null)
                    OnSlowAdvance();

                _speed = Breaking;
                break;

            case MovementType.Breaking:
                if (TryPlayAnimation(Moving))
                    _isMoving = true;

                if (OnBreaking != null)
                    OnBreaking();

                _speed = Breaking;
                break;
        }
        // Runs last so the timer length matches the state just set.
        ResetLastEvent();
    }

    protected override void OnStart()
    {
        // Setup before triggering: the hit boxes are wired and switched off, the truck and wall
        // are hidden, and the wave and spark callbacks are registered. Camera.main must carry a
        // StageReferences component.
        GetGameSession();

        InitializeHitColliders();
        SetCollidersActive(false);
        ChangeVisibility(false);
        WallCollider.SetActive(false);

        _screenRight = Camera.main.GetComponent<StageReferences>().anchor_upperRight.transform;

        for (int i = 0; i < Waves.Length; i++)
        {
            Waves[i].OnFinish += WaveEnded;
        }

        for (int i = 0; i < list_hitSparks.Count; i++)
        {
            list_hitSparks[i].gameObject.SetActive(false);
            list_hitSparks[i].AnimationCompleted += HitSparkAnimationCompleted;
        }
    }

    /// <summary>
    /// Activation shows the truck and its wall but leaves the hit boxes off; a later transition
    /// turns them on.
    /// </summary>
    protected override void OnTriggered()
    {
        SetCollidersActive(false);

        ChangeVisibility(true);
        WallCollider.SetActive(true);

        ChangeState(MovementType.Working);
        SetActonsForSpawn(true);
    }

    protected override void MovimentationProcessor()
    {
        // Order matters: the timeout runs even when the truck is halted, so Stoped or Broken can
        // resume, while the limit checks and Move run only when it is moving.
        if (_actionsEnded == true)
            return;
                
        CheckTimeout();

        if (!_isMoving)
            return;

        CheckScreenPosition();
        CheckPathEnd();

        Move();
    }

    //////////////////////////////////////////////////////
    //WAVE EVENTS
    //////////////////////////////////////////////////////
    void WaveEnded()
    {
        _isOnWave = false;
        // Invoke looks the method up by name, so renaming StartFullSpeed breaks this without a
        // compile error.
        Invoke("StartFullSpeed", WaitBeforeRunTime);
    }

    public void StartBreaking()
    {
        Collider.gameObject.SetActive(true);
        BigCollider.gameObject.SetActive(true);
        ChangeState(MovementType.Breaking);
    }

    public void Break()
    {
        // Starts a wave: the hit boxes go off, the state becomes Broken, and the on-wave flag
        // turns on the screen-edge check.
        _isOnWave = true;
        Collider.gameObject.SetActive(false);
        BigCollider.gameObject.SetActive(false);
        ChangeState(MovementType.Broken);
    }

    public void StartFullSpeed()
    {
        Collider.gameObject.SetActive(true);
        BigCollider.gameObject.SetActive(true);
        ChangeState(MovementType.FullSpeed);
    }

    //////////////////////////////////////////////////////
    //CUT SCENE
    //////////////////////////////////////////////////////
    public void CutSceneEnded()
    {
        StartFullSpeed();
    }

    //////////////////////////////////////////////////////
    //TRUCK GROUND COLLISION
    //////////////////////////////////////////////////////
    public void Hited(NormalPlayerColliderInfo other)
    {
        // The spark is placed where the truck's small hit box meets the player's collider, drawn
        // above the truck sprite.
        ShowHitSpark(Collider.GetCollider(), other.GetCollider(), _animatedSprite.sprite);

        // A hit while Stoped or SlowAdvance turns off the small box and re-enters Stoped, which
        // restarts its BreakTime countdown; in other states only OnHit is raised.
        if (_actualState == MovementType.Stoped || _actualState == MovementType.SlowAdvance)
        {
            Collider.gameObject.SetActive(false);

            ChangeState(MovementType.Stoped);
        }

        if (OnHit != null)
            OnHit();
    }

    //Calculate point of contact
    public Vector2 GetPointOfContact(BoxCollider colliderA, BoxCollider colliderB)
    {
        // Box centres are each collider's center offset plus its transform position; scale and
        // rotation are not applied, so both are treated as axis-aligned boxes of their raw size.
        var A = (Vector2)(colliderA.center + colliderA.transform.position);
        var B = (Vector2)(colliderB.center + colliderB.transform.position);
        
        // A1 and A2 are A's upper-right and lower-left corners; B1 and B2 are the same corners of
        // B.
        Vector2 A1 = new Vector2(A.x + colliderA.size.x / 2, A.y + colliderA.size.y / 2);
        Vector2 A2 = new Vector2(A.x - colliderA.size.x / 2, A.y - colliderA.size.y / 2);
        Vector2 B1 = new Vector2(B.x + colliderB.size.x / 2, B.y + colliderB.size.y / 2);
        Vector2 B2 = new Vector2(B.x - colliderB.size.x / 2, B.y - colliderB.size.y / 2);

        // All four corners of A are tested against box B, whatever the variable names say:
        // upper-right, upper-left, lower-right, lower-left.
        bool pointAInsideBoxB = PointInside(A1, B2, B1);
        bool pointBInsideBoxA = PointInside(new Vector2(A2.x, A1.y), B2, B1);
        bool pointCInsideBoxB = PointInside(new Vector2(A1.x, A2.y), B2, B1);
        bool pointDInsideBoxA = PointInside(A2, B2, B1);

        int pointsCount = 0;

        if (pointAInsideBoxB)
            pointsCount++;
        if (pointBInsideBoxA)
            pointsCount++;
        if (pointDInsideBoxA)
            pointsCount++;
        if (pointCInsideBoxB)
            pointsCount++;

        // Three or more corners inside means A lies within B, so A's centre is used.
        if (pointsCount >= 3)
        {
            return A;
        }

        // Two corners on one edge give the midpoint of that edge. Example: A at (0,0) with size
        // (2,2) and B at (1.5,0) with size (2,4): only the right corners (1,1) and (1,-1) are
        // inside, which gives (1,0).
        if (pointAInsideBoxB && pointBInsideBoxA)
        {
            return new Vector2(A2.x + ((A1.x - A2.x) / 2), A1.y);
        }
        if (pointAInsideBoxB && pointCInsideBoxB)
        {
            return new Vector2(A1.x, A2.y + ((A1.y - A2.y) / 2));
        }
        if (pointAInsideBoxB && pointDInsideBoxA)
        {
            return A;
        }

        if (pointBInsideBoxA && pointCInsideBoxB)
        {
            return A;
        }
        if (pointBInsideBoxA && pointDInsideBoxA)
        {
            return new Vector2(A2.x, A2.y + ((A1.y - A2.y) / 2));
        }

        if (pointCInsideBoxB && pointDInsideBoxA)
        {
            return new Vector2(A2.x + ((A1.x - A2.x) / 2), A2.y);
        }

        // A single corner inside is returned as is.
        if (pointAInsideBoxB)
        {
            return A1;
        }
        if (pointBInsideBoxA)
        {
            return new Vector2(A2.x, A1.y);
        }
        if (pointDInsideBoxA)
        {
            return A2;
        }
        if (pointCInsideBoxB)
        {
            return new Vector2(A1.x, A2.y);
        }

        // When no corner is inside, including when B lies wholly within A, the result is zero,
        // which ShowHitSpark treats as no contact.
        return Vector2.zero;

    }

    //Get if the point is inside the object
    public bool PointInside(Vector2 point, Vector2 lowerLeft, Vector2 upperRight)
    {

        // Comparisons are strict, so a point on an edge counts as outside.
        if (point.x > lowerLeft.x && point.x < upperRight.x && point.y > lowerLeft.y && point.y < upperRight.y)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    #region Spark

    //////////////////// SPARK /////////////////////

    [Space]
    public List<tk2dSpriteAnimator> list_hitSparks = new List<tk2dSpriteAnimator>();

    /// <summary>
    /// The position falls back to colliderB's centre when the contact test returns zero, which also
    /// happens for a real contact at the world origin.
    /// </summary>
    void ShowHitSpark(BoxCollider colliderA, BoxCollider colliderB, tk2dSprite spr = null)
    {
        if (list_hitSparks == null)
            return;

        if (list_hitSparks.Count == 0)
            return;

        // The spark draws five sorting orders above the given sprite, or at 0 when no sprite is
        // given.
        int sortingOrder = 0;
        int extra = 5;

        if (spr != null)
            sortingOrder = spr.SortingOrder + extra;

        Vector2 point = Vector2.zero;

        if (colliderA != null && colliderB != null)
        {
            point = GetPointOfContact(colliderA, colliderB);

            if (point == Vector2.zero)
            {
                if (colliderB != null)
                    point = (Vector2)(colliderB.center + colliderB.transform.position);
                else if (colliderA != null)
                    point = (Vector2)(colliderA.center + colliderA.transform.position);
                else
                    return;
            }
        }
        else if (colliderA != null)
            point = (Vector2)(colliderA.center + colliderA.transform.position);
        else if (colliderB != null)
            point = (Vector2)(colliderB.center + colliderB.transform.position);

        //get one inactive animator
        bool testCompatibility = false;
        tk2dSpriteAnimator auxSpark = null;
        // Takes the first inactive spark; if all of them are playing, the first one is restarted
        // at the new point.
        foreach (tk2dSpriteAnimator spark in list_hitSparks)
        {
            if (!spark.gameObject.activeSelf)
            {
                auxSpark = spark;
                testCompatibility = true;
                break;
            }
        }

        if (!testCompatibility && list_hitSparks.Count > 0)
            auxSpark = list_hitSparks[0];

        if (auxSpark != null)
        {
            auxSpark.gameObject.SetActive(true);
            auxSpark.transform.position = point;

            // Detached so it stays in place while the truck moves; HitSparkAnimationCompleted
            // re-parents and hides it.
            auxSpark.gameObject.transform.parent = null;
            
            auxSpark.Sprite.SortingOrder = sortingOrder;

            auxSpark.PlayFromFrame(0);
        }
    }


    /// <summary>
    /// Returns a finished spark to the pool under the truck.
    /// </summary>
    void HitSparkAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        animator.gameObject.SetActive(false);
        animator.gameObject.transform.parent = this.transform;
    }
    #endregion

}
