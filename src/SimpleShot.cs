/*
 * A horizontally moving EnergyBall. Setup places it at the firing player's ground reference,
 * mirrors it to the player's facing and layers it above the player. Start assigns the owner to the
 * colliders, hooks the animator events, plays the loop animation and reads the starting speed from
 * the attack configurations. Each unpaused LateUpdate rebuilds the colliders, moves the shot,
 * destroys it once it passes the reference on its facing side, and updates the shadow. A hit or an
 * animation event can lock the speed to a fixed value, and any completed clip destroys the shot.
 */
using UnityEngine;

public class SimpleShot : EnergyBall {
    /// <summary>
    /// Current speed before direction: it starts at the configured displacement and decays by drag
    /// each frame.
    /// </summary>
    float f_horizontalSpeed;

    [Header("Animations")]
    public string str_loopAnimation;
    public string str_hitAnimation;
    /// <summary>
    /// When set, f_forcedSpeed replaces the decaying speed for the rest of the shot's life.
    /// </summary>
    bool b_forcedMovimentation = false;
    float f_forcedSpeed = 0;

    private void Start() {
        foreach (EnergyBallColliderInfo collider in list_colliders) {
            collider.SetPlayerController(playerController_controller);
        }

        sprAnim_animator.AnimationCompleted += AnimationCompleted;
        sprAnim_animator.AnimationEventTriggered += AnimationEventTriggered;

        if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_loopAnimation) == true) {
            sprAnim_animator.Play(str_loopAnimation);
        }

        if (attackInfo_myAttackInfo.GetAttackConfigurations() != null) {
            // Without configurations the speed stays 0, and MovimentationProcessor returns early
            // anyway.
            f_horizontalSpeed = attackInfo_myAttackInfo.GetAttackConfigurations().f_attackDisplacementInX;
        }
    }

    private void LateUpdate() {
        bool b_gamePaused = StageController.IsGamePaused || StageController.SpecialInAction;

        if (sprAnim_animator != null) {
            sprAnim_animator.Paused = b_gamePaused;
        }

        if (b_gamePaused == true) {
            return;
        }

        AdjustCollider();
        MovimentationProcessor();
        // Both references are required, but only the one on the facing side is checked; without
        // them the shot is never destroyed for distance.
        if (go_leftReference != null && go_rightReference != null) {
            if (OrientationIsRight == true) {
                if (GetGroundReference().x > go_rightReference.transform.position.x) {
                    DestroyPower();
                }
            } else {
                if (GetGroundReference().x < go_leftReference.transform.position.x) {
                    DestroyPower();
                }
            }
        }

        if (shadow_shadow != null) {
            shadow_shadow.UpdateShadow();
        }
    }

    /// <summary>
    /// Movimenta a bola com base no dt (frametime), Attack Horizontal Speed, Orientation e Ground Reference
    /// </summary>
    protected override void MovimentationProcessor() {
        float f_horizontalMov = 0;

        AttackConfigurations myAttackInfo = attackInfo_myAttackInfo.GetAttackConfigurations();
        if (myAttackInfo == null) {
            return;
        }

        // Example: speed 10, drag 4 and frame time 0.5 give 8; with a minimum of 9 the speed is
        // held at 9.
        f_horizontalSpeed -= myAttackInfo.f_attackDisplacementDrag * GetFrameTime();
        if (f_horizontalSpeed < myAttackInfo.f_attackMinDisplacementInX) {
            f_horizontalSpeed = myAttackInfo.f_attackMinDisplacementInX;
        }

        f_horizontalMov = f_horizontalSpeed;

        // The drag update above keeps running while forced, but its result is ignored.
        if (b_forcedMovimentation == true) {
            f_horizontalMov = f_forcedSpeed;
        }
        if (OrientationIsRight == false) {
            f_horizontalMov = -f_horizontalMov;
        }
        Vector3 movimentVetor = new Vector3(f_horizontalMov, 0, 0);
        // Translate without a Space argument moves in local space, scaled by the frame time, so
        // the value above is in units per second.
        transform.Translate(movimentVetor * GetFrameTime());

        //Atualiza o Ground Reference
        SetGroundReference(transform.position.x, GetGroundReference().y);
    }

    public override void ConfirmHit(bool callAction) {
        base.ConfirmHit(callAction);
        // The shot stops only when the hit animation is allowed to play; otherwise it keeps moving
        // after the hit.
        if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_hitAnimation) == true) {
            sprAnim_animator.Play(str_hitAnimation);
            b_forcedMovimentation = true;
            f_forcedSpeed = 0;
        }

        if (attackInfo_myAttackInfo.GetAttackConfigurations() != null) {
            PlayAudio(attackInfo_myAttackInfo.GetAttackConfigurations().audioS_hit);
        }
    }

    /// <summary>
    /// Any clip that completes, including the hit clip, returns the shot through DestroyPower.
    /// </summary>
    public override void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
        DestroyPower();
    }

    public override void AnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber) {
        tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNumber);
        string[] info = frame.eventInfo.Replace(" ", string.Empty).Split(new string[] { "||" }, System.StringSplitOptions.None);
        foreach (string item in info) {
            if (item == "AttackLevelUp") {
                attackInfo_myAttackInfo.LevelUp();
            } else if (item == "ForceMovimentationXSpeed") {
                b_forcedMovimentation = true;
                // The speed comes from the frame's eventFloat and stays fixed until another event
                // or a hit changes it.
                f_forcedSpeed = frame.eventFloat;
            }
        }
    }

    /// <summary>
    /// Configura o ataque para quando ele é instanciado, informando a referencia do Player que instanciou e do Sprite do mesmo.
    /// </summary>
    /// <param name="player"></param>
    /// <param name="sprPlayer"></param>
    /// <param name="sendToBack"></param>
    public override void Setup(PlayerController player, tk2dSprite sprPlayer, bool sendToBack) {
        if (player == null) {
            return;
        }

        // Marked as in the air from the moment it is fired.
        InAir = true;
        playerController_controller = player;
        OrientationIsRight = player.OrientationIsRight;
        SetGroundReference(player.GetGroundReference());

        if (spr_base != null) {
            float f_rotation = 0;
            if (OrientationIsRight == false) {
                f_rotation = 180;
            }
            spr_base.transform.localRotation = Quaternion.Euler(spr_base.transform.localRotation.eulerAngles.x, f_rotation, spr_base.transform.localRotation.eulerAngles.z);
            if (sprPlayer != null) {
                spr_base.SortingOrder = sprPlayer.SortingOrder + 3;
            }
        }
    }
    GameObject go_leftReference, go_rightReference;
    /// <summary>
    /// Sets the two limits used by LateUpdate; a shot without both is never removed for distance.
    /// </summary>
    public void SetDestroyReferences(GameObject left, GameObject right) {
        go_leftReference = left;
        go_rightReference = right;
    }
}
