/*
 * A beam-type EnergyBall that stays at the firing player's ground reference and never moves; it
 * lasts until its base animation completes. Setup mirrors it for a left-facing player and layers
 * it above the player sprite. Start must come after Setup, because it passes
 * playerController_controller to the colliders, then hooks the animator events and plays the base
 * and tiled animations. LateUpdate pauses both animators with the game, rebuilds the colliders
 * once per new animation frame, and updates the shadow. Collider width and x center carry over
 * from the previous layout, while y and z come from the current sprite's C_HIT definitions.
 */
using UnityEngine;

public class LaserBeam : EnergyBall {
    /// <summary>
    /// Configura o ataque, ignorando o lado de onde ele saiu para sempre mostrar para o lado direito
    /// </summary>
    /// <param name="player"></param>
    /// <param name="sprPlayer"></param>
    /// <param name="sendToBack"></param>
    public override void Setup(PlayerController player, tk2dSprite sprPlayer, bool sendToBack) {
        if (player == null) {
            return;
        }

        playerController_controller = player;
        // Facing and position are copied once here; the beam does not follow the player
        // afterwards.
        OrientationIsRight = player.OrientationIsRight;
        SetGroundReference(player.GetGroundReference());

        float f_rotation = 0;
        if (OrientationIsRight == false) {
            // A 180° Y rotation flips the sprites for a left-facing beam while keeping their
            // scale.
            f_rotation = 180;
        }

        if (spr_base != null) {
            spr_base.transform.localRotation = Quaternion.Euler(spr_base.transform.localRotation.eulerAngles.x, f_rotation, spr_base.transform.localRotation.eulerAngles.z);
            if (sprPlayer != null) {
                // Three sorting steps above the player so the beam is drawn in front of it.
                spr_base.SortingOrder = sprPlayer.SortingOrder + 3;
            }
        }

        if (sprTile_tiledLaser != null) {
            // The tiled sprite is given the base sprite's x and z angles with the same Y flip.
            sprTile_tiledLaser.transform.localRotation = Quaternion.Euler(spr_base.transform.localRotation.eulerAngles.x, f_rotation, spr_base.transform.localRotation.eulerAngles.z);
            if (OrientationIsRight == false) {
                // Negates the current x offset, so the prefab's layout must be the right-facing
                // one; calling this again on a left-facing beam flips it back.
                sprTile_tiledLaser.transform.localPosition = new Vector3(-sprTile_tiledLaser.transform.localPosition.x, sprTile_tiledLaser.transform.localPosition.y, sprTile_tiledLaser.transform.localPosition.z);
            }
            if (sprPlayer != null) {
                sprTile_tiledLaser.SortingOrder = sprPlayer.SortingOrder + 3;
            }
        }

        if (OrientationIsRight == false) {
            // Collider offsets are mirrored the same way, since the collider objects are not
            // rotated with the sprites.
            foreach (EnergyBallColliderInfo collider in list_colliders) {
                collider.transform.localPosition = new Vector3(-collider.transform.localPosition.x, collider.transform.localPosition.y, collider.transform.localPosition.z);
            }
        }
    }

    [Header("Animations")]
    public tk2dTiledSprite sprTile_tiledLaser;
    public tk2dSpriteAnimator sprAnim_tiledLaser;
    public string str_laserBaseAnimation;
    public string str_laserTileAnimation;

    private void Start() {
        foreach (EnergyBallColliderInfo collider in list_colliders) {
            collider.SetPlayerController(playerController_controller);
        }

        // These handlers destroy the beam at the end of the clip and apply level-up events.
        sprAnim_animator.AnimationCompleted += AnimationCompleted;
        sprAnim_animator.AnimationEventTriggered += AnimationEventTriggered;

        if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_laserBaseAnimation) == true) {
            sprAnim_animator.Play(str_laserBaseAnimation);
        }
        if (AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_tiledLaser, str_laserTileAnimation) == true) {
            sprAnim_tiledLaser.Play(str_laserTileAnimation);
        }
    }

    private void LateUpdate() {
        // While the ball is inactive, the animators' pause state is left unchanged.
        if (GetActiveEnergyBall() == false) {
            return;
        }

        bool b_gamePaused = StageController.IsGamePaused || StageController.SpecialInAction;

        if (sprAnim_animator != null) {
            sprAnim_animator.Paused = b_gamePaused;
        }
        if (sprAnim_tiledLaser != null) {
            sprAnim_tiledLaser.Paused = b_gamePaused;
        }

        if (b_gamePaused == true) {
            return;
        }

        // Collider layout follows the base animation and is updated after the animators have
        // advanced.
        AdjustCollider();
        if (shadow_shadow != null) {
            shadow_shadow.UpdateShadow();
        }
    }

    /// <summary>
    /// Ajusta o offset do collider perdendo a inversão de version que só existe no lado esquerdo e mantém os collliders sempre prontos
    /// </summary>
    protected override void AdjustCollider() {
        if (spr_base == null || sprAnim_animator == null) {
            return;
        }

        // Frames are compared by reference, so the work below runs only when the animation reaches
        // a different frame.
        if (sprAnimFrame_lastFrame != null && sprAnimFrame_lastFrame == sprAnim_animator.CurrentClip.GetFrame(sprAnim_animator.CurrentFrame)) {
            return;
        }
        sprAnimFrame_lastFrame = sprAnim_animator.CurrentClip.GetFrame(sprAnim_animator.CurrentFrame);

        // The loop overwrites these on every pass, so they end up holding the last collider's x
        // center and width, or 0 if the list is empty.
        float f_lastOrigin = 0;
        float f_lastSize = 0;
        foreach (EnergyBallColliderInfo energyBallColliderInfo in list_colliders) {
            f_lastOrigin = energyBallColliderInfo.GetCollider().center.x;
            f_lastSize = energyBallColliderInfo.GetCollider().size.x;
            // After this, the C_HIT pass below assigns colliders whose GetColliderInUse reports
            // false.
            energyBallColliderInfo.DisableCollider();
        }

        // With blink damage on, the first collider reported as not in use is deactivated before
        // assignment.
        if (attackInfo_myAttackInfo != null && attackInfo_myAttackInfo.GetAttackConfigurations() != null && attackInfo_myAttackInfo.GetAttackConfigurations().b_blinkDamage == true) {
            foreach (EnergyBallColliderInfo energyBaloColliderInfo in list_colliders) {
                if (energyBaloColliderInfo.GetColliderInUse() == false) {
                    energyBaloColliderInfo.gameObject.SetActive(false);
                    break;
                }
            }
        }

        // Each C_HIT shape on the current sprite takes the first free collider; other shape names
        // are ignored, and shapes beyond the number of colliders get none.
        foreach (tk2dSpriteColliderDefinition collider in spr_base.CurrentSprite.customColliders) {
            switch (collider.name) {
                case "C_HIT":
                    foreach (EnergyBallColliderInfo energyBaloColliderInfo in list_colliders) {
                        if (energyBaloColliderInfo.GetColliderInUse() == false) {
                            SpecialConfigureCollider(energyBaloColliderInfo, collider, f_lastSize, f_lastOrigin);
                            break;
                        }
                    }
                    break;
            }
        }

        // Any collider left unassigned this frame is deactivated.
        foreach (EnergyBallColliderInfo energyBaloColliderInfo in list_colliders) {
            if (energyBaloColliderInfo.GetColliderInUse() == false) {
                energyBaloColliderInfo.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Função de configuração do collider que se mantém no centro e não inverte sozinho
    /// </summary>
    void SpecialConfigureCollider(EnergyBallColliderInfo collider, tk2dSpriteColliderDefinition colliderDefinition, float size, float origin) {
        // Keeps the carried-over x center and width and takes y and z from the definition;
        // ConfigureCollider then rescales the y and z size.
        collider.GetCollider().center = new Vector3(origin, colliderDefinition.origin.y, colliderDefinition.origin.z);
        collider.GetCollider().size = new Vector3(size, colliderDefinition.Size.y, colliderDefinition.Size.z);

        ConfigureCollider(collider, colliderDefinition);
    }

    protected override void ConfigureCollider(EnergyBallColliderInfo collider, tk2dSpriteColliderDefinition colliderDefinition) {
        // Effective scale per axis is the transform scale times the sprite scale. A transform
        // scale of 1 with a sprite scale of 2 gives 2.
        Vector3 v3_localScale = new Vector3(spr_base.transform.localScale.x * spr_base.scale.x, spr_base.transform.localScale.y * spr_base.scale.y, spr_base.transform.localScale.z * spr_base.scale.z);

        collider.SetColliderInUse();

        // The shape angle is negated for a left-facing beam to match the mirrored sprites.
        float f_colliderRotation = colliderDefinition.angle;
        if (OrientationIsRight == false) {
            f_colliderRotation = -f_colliderRotation;
        }
        // x keeps the mirrored offset set in Setup; y and z come from the definition times the
        // scale.
        Vector3 v3_localPosition = new Vector3(collider.transform.localPosition.x, colliderDefinition.origin.y * v3_localScale.y, colliderDefinition.origin.z * v3_localScale.z);
        collider.gameObject.transform.localPosition = v3_localPosition;
        collider.GetCollider().size = new Vector3(collider.GetCollider().size.x, colliderDefinition.Size.y * v3_localScale.y, colliderDefinition.Size.z * v3_localScale.z);
        // Sets the world rotation on z only, replacing any inherited rotation.
        collider.gameObject.transform.rotation = Quaternion.Euler(0, 0, f_colliderRotation);
    }

    public override void ConfirmHit(bool callAction) {
        base.ConfirmHit(callAction);
        // The hit sound plays only when attack configurations exist; base.ConfirmHit runs first
        // either way.
        if (attackInfo_myAttackInfo.GetAttackConfigurations() != null) {
            PlayAudio(attackInfo_myAttackInfo.GetAttackConfigurations().audioS_hit);
        }
    }

    /// <summary>
    /// Envia o Energy Ball para guardar no pool quando o laser completa a animação
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="clip"></param>
    public override void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) {
        // Any completed clip on the base animator returns the beam to the pool through
        // DestroyPower.
        DestroyPower();
    }

    /// <summary>
    /// Chama funções atribuídas aos eventos da animação do laser
    /// </summary>
    /// <param name="animator"></param>
    /// <param name="clip"></param>
    /// <param name="frameNumber"></param>
    public override void AnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frameNumber) {
        tk2dSpriteAnimationFrame frame = clip.GetFrame(frameNumber);
        // Spaces are removed, then the text is split on "||". For example, "AttackLevelUp || X"
        // gives ["AttackLevelUp", "X"], and each AttackLevelUp token levels up the attack once.
        string[] info = frame.eventInfo.Replace(" ", string.Empty).Split(new string[] { "||" }, System.StringSplitOptions.None);
        foreach (string item in info) {
            if (item == "AttackLevelUp") {
                attackInfo_myAttackInfo.LevelUp();
            }
        }
    }
}
