/*
 * Drives a player's sprite animation across up to three tk2d animator layers (base, front and
 * element), keeping their pause state, facing and sorting order in step. Each play request asks
 * AuthorizeAnimation.AuthorizePlayAnimation separately for each animator. When base or front
 * accepts a clip, the element layer is set to "Void" and hidden; when element accepts, base and
 * front are hidden, so normally only one group shows at a time. Start has to run first: it caches
 * the original colors and the element MeshRenderer, and subscribes to the base and element
 * animator events that feed the two public Action fields. MakeLayerSorting derives draw order from
 * the controller's ground reference y, and ChangePlayerOrientation turns the layers around y to
 * match the controller's facing.
 */
using System;
using UnityEngine;

public class PlayerAnimation : MonoBehaviour
{
    /// <summary>
    /// Raised from AnimationCompleted, which Start subscribes to the base animator only. Element
    /// completions go to ElementAnimationCompleted instead, and the front animator's completions
    /// are not subscribed at all.
    /// </summary>
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> ActionAnimationCompleted;
    /// <summary>
    /// Raised for frame events of both the base and the element animators, since Start hooks both
    /// to AnimationEventTriggered; listeners can use the animator argument to tell them apart.
    /// </summary>
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> ActionAnimationEventTriggered;

    [Header("Supporting")]
    public PlayerController playerController_player = null;

    [Header("2dToolkit Objects")]
    public tk2dSpriteCollectionData data_collectionData = null;

    public tk2dSprite spr_base = null;
    public tk2dSpriteAnimator animator_sprAnimatorBase = null;
    public tk2dSprite spr_front = null;
    public tk2dSpriteAnimator animator_sprAnimatorFront = null;
    public tk2dSprite spr_element = null;
    public tk2dSpriteAnimator animator_sprAnimatorElement = null;
    
    [Header("Random")]
    public string str_frontVoidAnimation = "";

    [Header("Shadow")]
    public Shadow shadow_Shadow = null;

    [Header("Layer Sorting")]
    public float f_sortingLayerStartPositionBase = 5.0f;

    /// <summary>
    /// Order-in-layer step passed to ParticlesLayerOrder.CalculateOrderInLayer together with the
    /// start position and the ground reference y.
    /// </summary>
    public float f_sortingLayerSteps = 0.2f;
    /// <summary>
    /// Cached in Start from spr_element. AkumaEffect, AkumaEye and PlayAnimation switch its
    /// sortingLayerName together with the element object's layer, and they skip that step while it
    /// is null.
    /// </summary>
    protected MeshRenderer mesh_spriteElement = null;
    /// <summary>
    /// Facing the sprites start with. ChangePlayerOrientation compares it with the controller's
    /// OrientationIsRight, and GetFirstOrientationIsRight exposes it.
    /// </summary>
    protected bool b_startLookingRight = true;
    /// <summary>
    /// Holds the last value given to PauseAnimation. Setting the PausedAnimation property changes
    /// only this flag, not the animators.
    /// </summary>
    private bool b_pausedAnimation = false;
    private Vector3 v3_scaleFactorFromPlayer = Vector3.zero;

    /// <summary>
    /// Color fields hold white until Start copies the real colors from the sprites and shadow;
    /// ForceSpriteAnimationExibition writes them back. Any sprite that is null at Start leaves its
    /// field white.
    /// </summary>
    protected Color color_sprBase = Color.white;
    protected Color color_sprFront = Color.white;
    protected Color color_sprElement = Color.white;
    protected Color color_shadow = Color.white;

    #region special

    /// <summary>
    /// Set from outside through IgnoreSpecialPauseForEffect and cleared by UpdateAnimation once
    /// StageController.SpecialInAction goes false.
    /// </summary>
    private bool b_specialIgnoreForEffect = false;

    #endregion

    #region change hit

    private bool b_changeHitSprite = false;

    #endregion

    #region updated

    /// <summary>
    /// Only stores the value; no method in this class reads it back.
    /// </summary>
    public Vector3 ScaleFactor
    {
        get
        {
            return v3_scaleFactorFromPlayer;
        }
        set
        {
            v3_scaleFactorFromPlayer = value;
        }
    }

    public bool PausedAnimation
    {
        get
        {
            return b_pausedAnimation;
        }
        set
        {
            b_pausedAnimation = value;
        }
    }

    public bool IgnoreSpecialPauseForEffect
    {
        get
        {
            return b_specialIgnoreForEffect;
        }
        set
        {
            b_specialIgnoreForEffect = value;
        }
    }

    #endregion updated

    #region base manipulation

    public void SetChangeHitSprite(bool changeHitSprite)
    {
        b_changeHitSprite = changeHitSprite;
    }

    public bool GetChangeHitSprite()
    {
        return b_changeHitSprite;
    }

    /// <summary>
    /// Base per-frame step. It keeps IgnoreSpecialPauseForEffect set while a special is running and
    /// resets it on the first call after StageController.SpecialInAction turns false.
    /// </summary>
    public virtual void UpdateAnimation()
    {
        if (IgnoreSpecialPauseForEffect)
        {
            if (!StageController.SpecialInAction)
            {
                IgnoreSpecialPauseForEffect = false;
            }
        }
    }

    /// <summary>
    /// Needs a non-null controller, because it dereferences GetPlayerController() directly;
    /// MakeLayerSorting checks for that before calling. The ground reference y, start position and
    /// step are passed on, and the other arguments (null, 1, 0, true) are fixed.
    /// </summary>
    public int GetPlayerSortingOrder()
    {
        float f_referencePosition = GetPlayerController().GetGroundReference().y;

        return ParticlesLayerOrder.CalculateOrderInLayer(null, f_referencePosition, f_sortingLayerStartPositionBase, f_sortingLayerSteps, 1, 0, true);
    }

    public virtual void MakeLayerSorting()
    {
        if (GetPlayerController() == null)
        {
            return;
        }

        // One order is computed and the layers are offset from it: base gets it as is, front gets
        // +3 and element gets +4. For example, 120 gives base 120, front 123 and element 124, so
        // element draws over front and front draws over base.
        int i_orderInLayer = GetPlayerSortingOrder();

        if (spr_base != null)
        {
            spr_base.SortingOrder = i_orderInLayer;
        }
        if (spr_element != null)
        {
            spr_element.SortingOrder = i_orderInLayer + 4;
        }
        if (spr_front != null)
        {
            spr_front.SortingOrder = i_orderInLayer + 3;
        }
    }

    /// <summary>
    /// Turns every layer 0 degrees around y when the controller's facing matches the starting
    /// facing and 180 degrees when it doesn't. For example, art that starts facing right with the
    /// controller facing left gives 180. The two conditions cover all four combinations, so the
    /// default of 0 is always replaced.
    /// </summary>
    protected virtual void ChangePlayerOrientation()
    {
        if (animator_sprAnimatorBase == null || GetPlayerController() == null)
        {
            return;
        }

        float f_yRotation = 0;
        if ((GetPlayerController().OrientationIsRight == true && GetFirstOrientationIsRight() == true) ||
            (GetPlayerController().OrientationIsRight == false && GetFirstOrientationIsRight() == false))
        {
            f_yRotation = 0;
        }
        else if ((GetPlayerController().OrientationIsRight == true && GetFirstOrientationIsRight() == false) ||
                 (GetPlayerController().OrientationIsRight == false && GetFirstOrientationIsRight() == true))
        {
            f_yRotation = 180;
        }

        // Only the y angle is replaced; x and z are kept. Local x is then zeroed so the turned
        // sprite stays centred on its parent.
        animator_sprAnimatorBase.transform.localRotation = Quaternion.Euler(animator_sprAnimatorBase.transform.localRotation.eulerAngles.x,
                                                                            f_yRotation,
                                                                            animator_sprAnimatorBase.transform.localRotation.eulerAngles.z);
        animator_sprAnimatorBase.transform.localPosition = new Vector3(0,
                                                                       animator_sprAnimatorBase.transform.localPosition.y,
                                                                       animator_sprAnimatorBase.transform.localPosition.z);

        if (animator_sprAnimatorFront != null)
        {
            animator_sprAnimatorFront.transform.localRotation = Quaternion.Euler(animator_sprAnimatorFront.transform.localRotation.eulerAngles.x,
                                                                                 f_yRotation,
                                                                                 animator_sprAnimatorFront.transform.localRotation.eulerAngles.z);
            animator_sprAnimatorFront.transform.localPosition = new Vector3(0,
                                                                            animator_sprAnimatorFront.transform.localPosition.y,
                                                                            animator_sprAnimatorFront.transform.localPosition.z);
        }

        if (animator_sprAnimatorElement != null)
        {
            animator_sprAnimatorElement.transform.localRotation = Quaternion.Euler(animator_sprAnimatorElement.transform.localRotation.eulerAngles.x,
                                                                                   f_yRotation,
                                                                                   animator_sprAnimatorElement.transform.localRotation.eulerAngles.z);
            animator_sprAnimatorElement.transform.localPosition = new Vector3(0,
                                                                              animator_sprAnimatorElement.transform.localPosition.y,
                                                                              animator_sprAnimatorElement.transform.localPosition.z);
        }
    }

    /// <summary>
    /// Skips ground-based sorting and keeps element at +4 as MakeLayerSorting does, but leaves the
    /// front sprite alone. The next MakeLayerSorting call overwrites all of these orders.
    /// </summary>
    public void ForceSpriteBaseLayer(int layer)
    {
        if (spr_base != null)
        {
            spr_base.SortingOrder = layer;
        }
        if (spr_element != null)
        {
            spr_element.SortingOrder = layer + 4;
        }
    }

    /// <summary>
    /// Element goes one above front here, not four above base as in the other sorting paths.
    /// </summary>
    public void ForceSpriteFrontLayer(int layer)
    {
        if (spr_front != null)
        {
            spr_front.SortingOrder = layer;
        }
        if (spr_element != null)
        {
            spr_element.SortingOrder = layer + 1;
        }
    }

    /// <summary>
    /// Writes back the colors captured in Start, which undoes any tint set on the sprites or the
    /// shadow since then.
    /// </summary>
    public void ForceSpriteAnimationExibition()
    {
        if (spr_base != null)
        {
            spr_base.color = color_sprBase;
        }
        if (spr_front != null)
        {
            spr_front.color = color_sprFront;
        }
        if (spr_element != null)
        {
            spr_element.color = color_sprElement;
        }

        if (shadow_Shadow != null && shadow_Shadow.spr_shadow != null)
        {
            shadow_Shadow.spr_shadow.color = color_shadow;
        }
    }

    /// <summary>
    /// Plays a randomly chosen effect on the element layer only. Base and front keep whatever they
    /// were showing and are not hidden.
    /// </summary>
    public virtual void AkumaEffect()
    {
        if (animator_sprAnimatorElement == null)
        {
            return;
        }

        string str_nameAnimationAkuma = "Akuma_Effect";
        // The int overload of Random.Range excludes its upper bound, so it returns 0, 1 or 2, one
        // for each of the three clip variants.
        switch (UnityEngine.Random.Range(0, 3))
        {
            case 0:
                {
                    str_nameAnimationAkuma = "Akuma_Effect_1";
                }
                break;

            case 1:
                {
                    str_nameAnimationAkuma = "Akuma_Effect_2";
                }
                break;

            case 2:
                {
                    str_nameAnimationAkuma = "Akuma_Effect_3";
                }
                break;
        }

        if (AuthorizeAnimation.AuthorizePlayAnimation(animator_sprAnimatorElement, str_nameAnimationAkuma, true) == true)
        {
            // Unpauses all three animators, not just the element one, before the clip starts.
            PauseAnimation(false);

            animator_sprAnimatorElement.gameObject.SetActive(true);
            animator_sprAnimatorElement.PlayFromFrame(animator_sprAnimatorElement.GetClipByName(str_nameAnimationAkuma), 0);

            // Moves the element onto "Especiais_Players" in both its object layer and its renderer
            // sorting layer. PlayAnimation sets both back to "Personagens" when the element next
            // plays through it.
            animator_sprAnimatorElement.gameObject.layer = LayerMask.NameToLayer("Especiais_Players");
            if (mesh_spriteElement != null)
            {
                mesh_spriteElement.sortingLayerName = "Especiais_Players";
            }
        }
    }

    /// <summary>
    /// Same flow as AkumaEffect with one fixed clip. It returns early unless the controller exists
    /// and is a NormalPlayerController.
    /// </summary>
    public virtual void AkumaEye()
    {
        if (animator_sprAnimatorElement == null)
        {
            return;
        }

        if (GetPlayerController() == null)
        {
            return;
        }

        if (!(GetPlayerController() is NormalPlayerController))
        {
            return;
        }

        string str_nameAnimationAkuma = "Akuma_Eye";

        if (AuthorizeAnimation.AuthorizePlayAnimation(animator_sprAnimatorElement, str_nameAnimationAkuma, true) == true)
        {
            PauseAnimation(false);

            animator_sprAnimatorElement.gameObject.SetActive(true);
            animator_sprAnimatorElement.PlayFromFrame(animator_sprAnimatorElement.GetClipByName(str_nameAnimationAkuma), 0);

            animator_sprAnimatorElement.gameObject.layer = LayerMask.NameToLayer("Especiais_Players");
            if (mesh_spriteElement != null)
            {
                mesh_spriteElement.sortingLayerName = "Especiais_Players";
            }
        }
    }

    /// <summary>
    /// Tries base, then front, then element, each with its own authorization. If the element also
    /// accepts the name it runs last, so it hides base and front even when they have just started;
    /// the end result is element-only.
    /// </summary>
    public virtual void PlayAnimation(string animationName, bool lockedAnimation = false, bool removePause = false)
    {
        if (string.IsNullOrEmpty(animationName))
        {
            return;
        }

        if (removePause == true)
        {
            PauseAnimation(false);
        }

        if (animator_sprAnimatorBase != null)
        {
            if (AuthorizeAnimation.AuthorizePlayAnimation(animator_sprAnimatorBase, animationName, lockedAnimation) == true)
            {
                animator_sprAnimatorBase.gameObject.SetActive(true);
                animator_sprAnimatorBase.PlayFromFrame(animator_sprAnimatorBase.GetClipByName(animationName), 0);

                if (animator_sprAnimatorElement != null)
                {
                    // Leaves the hidden element on "Void" rather than on its previous clip before
                    // it is deactivated.
                    animator_sprAnimatorElement.PlayFromFrame("Void", 0);
                    animator_sprAnimatorElement.gameObject.SetActive(false);
                }
            }
        }

        if (animator_sprAnimatorFront != null)
        {
            if (AuthorizeAnimation.AuthorizePlayAnimation(animator_sprAnimatorFront, animationName, lockedAnimation) == true)
            {
                animator_sprAnimatorFront.gameObject.SetActive(true);
                animator_sprAnimatorFront.PlayFromFrame(animator_sprAnimatorFront.GetClipByName(animationName), 0);

                if (animator_sprAnimatorElement != null)
                {
                    animator_sprAnimatorElement.PlayFromFrame("Void", 0);
                    animator_sprAnimatorElement.gameObject.SetActive(false);
                }
            }
        }

        if (animator_sprAnimatorElement != null)
        {
            if (AuthorizeAnimation.AuthorizePlayAnimation(animator_sprAnimatorElement, animationName, lockedAnimation) == true)
            {
                animator_sprAnimatorElement.gameObject.SetActive(true);
                animator_sprAnimatorElement.PlayFromFrame(animator_sprAnimatorElement.GetClipByName(animationName), 0);

                // Undoes the "Especiais_Players" layer set by the Akuma methods. The comparison
                // avoids reassigning the layer when it is already "Personagens".
                if (animator_sprAnimatorElement.gameObject.layer != LayerMask.NameToLayer("Personagens"))
                {
                    animator_sprAnimatorElement.gameObject.layer = LayerMask.NameToLayer("Personagens");
                    if (mesh_spriteElement != null)
                    {
                        mesh_spriteElement.sortingLayerName = "Personagens";
                    }
                }

                if (animator_sprAnimatorBase != null)
                {
                    animator_sprAnimatorBase.PlayFromFrame("Void", 0);
                    animator_sprAnimatorBase.gameObject.SetActive(false);
                }
                if (animator_sprAnimatorFront != null)
                {
                    animator_sprAnimatorFront.PlayFromFrame("Void", 0);
                    animator_sprAnimatorFront.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Same order as PlayAnimation. forceElementExhibition keeps the element running when base or
    /// front play, and forceNormalExhibition keeps base and front visible when the element plays.
    /// </summary>
    public void PlayAnimationWithExhibitionControll(string animationName, bool lockedAnimation, bool removePause, bool forceNormalExhibition, bool forceElementExhibition)
    {
        if (string.IsNullOrEmpty(animationName))
        {
            return;
        }
        
        if (removePause == true)
        {
            PauseAnimation(false);
        }

        if (animator_sprAnimatorBase != null)
        {
            if (AuthorizeAnimation.AuthorizePlayAnimation(animator_sprAnimatorBase, animationName, lockedAnimation) == true)
            {
                animator_sprAnimatorBase.gameObject.SetActive(true);
                animator_sprAnimatorBase.PlayFromFrame(animator_sprAnimatorBase.GetClipByName(animationName), 0);

                if (animator_sprAnimatorElement != null && forceElementExhibition == false)
                {
                    animator_sprAnimatorElement.PlayFromFrame("Void", 0);
                    animator_sprAnimatorElement.gameObject.SetActive(false);
                }
            }
        }

        if (animator_sprAnimatorFront != null)
        {
            if (AuthorizeAnimation.AuthorizePlayAnimation(animator_sprAnimatorFront, animationName, lockedAnimation) == true)
            {
                animator_sprAnimatorFront.gameObject.SetActive(true);
                animator_sprAnimatorFront.PlayFromFrame(animator_sprAnimatorFront.GetClipByName(animationName), 0);

                if (animator_sprAnimatorElement != null && forceElementExhibition == false)
                {
                    animator_sprAnimatorElement.PlayFromFrame("Void", 0);
                    animator_sprAnimatorElement.gameObject.SetActive(false);
                }
            }
        }

        if (animator_sprAnimatorElement != null)
        {
            if (AuthorizeAnimation.AuthorizePlayAnimation(animator_sprAnimatorElement, animationName, lockedAnimation) == true)
            {
                animator_sprAnimatorElement.gameObject.SetActive(true);
                animator_sprAnimatorElement.PlayFromFrame(animator_sprAnimatorElement.GetClipByName(animationName), 0);

                // Unlike PlayAnimation, this branch only deactivates base and front without
                // setting them to "Void", and it never resets the element's layer to
                // "Personagens".
                if (animator_sprAnimatorBase != null && forceNormalExhibition == false)
                {
                    animator_sprAnimatorBase.gameObject.SetActive(false);
                }
                if (animator_sprAnimatorFront != null && forceNormalExhibition == false)
                {
                    animator_sprAnimatorFront.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Plays by name on base and front only, starting at the given frame. It does not ask
    /// AuthorizeAnimation, does not activate or hide any object, and leaves the element untouched.
    /// </summary>
    public void PlayAnimationFromFrame(string animationName, int frame, bool removePause)
    {
        if (string.IsNullOrEmpty(animationName))
        {
            return;
        }
        
        if (removePause == true)
        {
            PauseAnimation(false);
        }

        if (animator_sprAnimatorBase != null)
        {
            animator_sprAnimatorBase.PlayFromFrame(animationName, frame);
        }
        if (animator_sprAnimatorFront != null)
        {
            animator_sprAnimatorFront.PlayFromFrame(animationName, frame);
        }
    }

    /// <summary>
    /// Forwards to subscribers and does nothing when there are none.
    /// </summary>
    protected void AnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if (ActionAnimationCompleted != null)
        {
            ActionAnimationCompleted(animator, clip);
        }
    }

    protected void AnimationEventTriggered(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int frame)
    {
        if (ActionAnimationEventTriggered != null)
        {
            ActionAnimationEventTriggered(animator, clip, frame);
        }
    }

    /// <summary>
    /// Hides the element object as soon as its clip ends. This completion is not forwarded to
    /// ActionAnimationCompleted.
    /// </summary>
    protected void ElementAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
    {
        if (animator_sprAnimatorElement != null)
        {
            animator_sprAnimatorElement.gameObject.SetActive(false);
        }
    }

    public virtual void Start()
    {
        if (animator_sprAnimatorBase != null)
        {
            animator_sprAnimatorBase.AnimationCompleted += AnimationCompleted;
            animator_sprAnimatorBase.AnimationEventTriggered += AnimationEventTriggered;
        }
        if (animator_sprAnimatorElement != null)
        {
            animator_sprAnimatorElement.AnimationCompleted += ElementAnimationCompleted;
            animator_sprAnimatorElement.AnimationEventTriggered += AnimationEventTriggered;

            // The element starts hidden and is shown only when a clip is played on it.
            animator_sprAnimatorElement.gameObject.SetActive(false);
        }

        if (spr_base != null)
        {
            color_sprBase = spr_base.color;
        }
        if (spr_front != null)
        {
            color_sprFront = spr_front.color;
        }
        if (spr_element != null)
        {
            color_sprElement = spr_element.color;
        }
        if (shadow_Shadow != null && shadow_Shadow.spr_shadow != null)
        {
            color_shadow = shadow_Shadow.spr_shadow.color;
        }

        // Checked for null on spr_element, like the other references in Start.
        if (spr_element != null)
        {
            mesh_spriteElement = spr_element.GetComponent<MeshRenderer>();
        }
    }

    /// <summary>
    /// Stores the flag and pushes it to every non-null animator, so all layers pause and resume
    /// together.
    /// </summary>
    public virtual void PauseAnimation(bool pause)
    {
        b_pausedAnimation = pause;

        if (animator_sprAnimatorBase != null)
        {
            animator_sprAnimatorBase.Paused = b_pausedAnimation;
        }
        if (animator_sprAnimatorFront != null)
        {
            animator_sprAnimatorFront.Paused = b_pausedAnimation;
        }
        if (animator_sprAnimatorElement != null)
        {
            animator_sprAnimatorElement.Paused = b_pausedAnimation;
        }
    }

    public tk2dSpriteAnimator GetSpriteAnimator()
    {
        return animator_sprAnimatorBase;
    }

    public tk2dSpriteAnimator GetElementAnimator()
    {
        return animator_sprAnimatorElement;
    }

    public tk2dSprite GetSprite()
    {
        return spr_base;
    }

    public tk2dSprite GetElementSprite()
    {
        return spr_element;
    }

    public bool GetFirstOrientationIsRight()
    {
        return b_startLookingRight;
    }

    public PlayerController GetPlayerController()
    {
        return playerController_player;
    }

    #endregion base manipulation

    #region extra animation manipulation

    /// <summary>
    /// Turns the whole shadow object on or off; nothing happens when no shadow is assigned.
    /// </summary>
    public void ShowShadow(bool show)
    {
        if (shadow_Shadow != null)
        {
            shadow_Shadow.gameObject.SetActive(show);
        }
    }

    #endregion extra animation manipulation
}
