/*
 * Turns the object into a combat collider of a chosen COLLIDER_TYPE and reshapes it from tk2d
 * sprite collider definitions. Awake moves the object to the "Combat_Colliders" layer and makes
 * sure a BoxCollider exists. For every type except BODY and GRAB_AREA, it also adds a kinematic,
 * gravity-free Rigidbody and makes the collider a trigger. ConfigureCollider marks the collider in
 * use and maps a definition, scaled and mirrored for facing, onto the local position, box size and
 * rotation; DisableCollider shrinks the box to zero. The trigger handlers are empty virtual
 * methods, and OnDrawGizmos draws the box in a color chosen by type.
 */
using UnityEngine;

/// <summary>
/// Provides basic configurations, manipulations and common info for the player's colliders.
/// </summary>
public class PlayerColliderInfo : MonoBehaviour
{
    public enum COLLIDER_TYPE
    {
        BODY,//player's transform reference
        HIT,//hit the enemy and break things
        GRAB_HIT,//position to check collision with grab
        GRAB_AREA,//area where the player will make grab
        GRAB_HAND,//for the grab mechanic
        ITEM_HAND,//for the item mechanic
        FOOT,//to the credit system
        GROUND_REFERENCE//center of collision used to sort layers and consistency of 3d environment
    }

    #region const values

    public const float C_f_contactLowerLane = -11.0f;
    public const float C_f_contactUpperLane = 9.0f;

    public const float C_f_getItemLowerLane = -13.0f;
    public const float C_f_getItemUpperLane = 13.0f;

    public const float C_f_boxLowerLane = -11.0f;
    public const float C_f_boxUpperLane = 15.0f;

    #endregion const values

    [Header("Supporting")]
    public PlayerController playerController_player = null;

    [Header("Basic Setup")]
    public COLLIDER_TYPE enum_colliderType;

    /// <summary>
    /// Set in Awake, either found on the object or added; it stays null until Awake has run.
    /// </summary>
    protected BoxCollider collider_boxCollider = null;

    /// <summary>
    /// Set by SetColliderInUse and cleared by DisableCollider. Clearing it does not deactivate the
    /// object.
    /// </summary>
    protected bool b_colliderInUse = false;

    #region base manipulation

    public virtual void Awake()
    {
        gameObject.layer = LayerMask.NameToLayer("Combat_Colliders");

        collider_boxCollider = gameObject.GetComponent<BoxCollider>();
        if (collider_boxCollider == null)
        {
            collider_boxCollider = gameObject.AddComponent<BoxCollider>();
        }

        // BODY and GRAB_AREA stay non-trigger colliders and get no Rigidbody from this code. The
        // other types get a kinematic body, so Unity can report their trigger contacts without
        // physics moving them.
        if (enum_colliderType == COLLIDER_TYPE.HIT || enum_colliderType == COLLIDER_TYPE.GRAB_HIT ||
            enum_colliderType == COLLIDER_TYPE.GRAB_HAND || enum_colliderType == COLLIDER_TYPE.ITEM_HAND ||
            enum_colliderType == COLLIDER_TYPE.FOOT || enum_colliderType == COLLIDER_TYPE.GROUND_REFERENCE)
        {
            Rigidbody rigdbody_ = gameObject.GetComponent<Rigidbody>();
            if (rigdbody_ == null)
            {
                rigdbody_ = gameObject.AddComponent<Rigidbody>();
            }

            rigdbody_.isKinematic = true;
            rigdbody_.useGravity = false;
            rigdbody_.mass = 0.01f;
            rigdbody_.drag = 0.0f;
            rigdbody_.angularDrag = 0.0f;

            collider_boxCollider.isTrigger = true;
        }
    }

    public virtual void OnTriggerEnter(Collider collider)
    {
    }

    public virtual void OnTriggerExit(Collider collider)
    {
    }

    /// <summary>
    /// Position is mirrored only by the current facing, while the angle is flipped both by the
    /// current facing and by a left-facing start. For example, origin (2,3,0) with scale
    /// (1.5,1.5,1), orientation false, firstOrientationIsRight true and angle 10 gives local
    /// position (-3,4.5,0) and angle -10; with firstOrientationIsRight false as well, the angle
    /// goes back to 10.
    /// </summary>
    public virtual void ConfigureCollider(tk2dSpriteColliderDefinition colliderDefinition, Vector3 scaleFactor, bool orientation, bool firstOrientationIsRight)
    {
        if (colliderDefinition == null)
        {
            return;
        }

        if (GetCollider() == null)
        {
            return;
        }

        Vector3 v3_scale = scaleFactor;

        // Activates the object and marks it in use before it is positioned and sized, even though
        // the rest of this call could still leave it unchanged.
        SetColliderInUse();
        
        float f_newXPosition = (colliderDefinition.origin.x * v3_scale.x);
        float f_newAngle = colliderDefinition.angle;

        if (orientation == false)
        {
            f_newXPosition = -f_newXPosition;
            f_newAngle = -f_newAngle;
        }

        if (firstOrientationIsRight == false)
        {
            f_newAngle = -f_newAngle;
        }

        Vector3 v3_newPosition = new Vector3(f_newXPosition, (colliderDefinition.origin.y * v3_scale.y), (colliderDefinition.origin.z * v3_scale.z));
        gameObject.transform.localPosition = v3_newPosition;

        GetCollider().size = new Vector3(colliderDefinition.Size.x * v3_scale.x, colliderDefinition.Size.y * v3_scale.y, colliderDefinition.Size.z * v3_scale.z);

        // The rotation is set in world space, unlike the position, which is set in local space.
        gameObject.transform.rotation = Quaternion.Euler(0, 0, f_newAngle);
    }

    public virtual void SetColliderInUse()
    {
        b_colliderInUse = true;
        gameObject.SetActive(true);
    }

    public bool GetColliderInUse()
    {
        return b_colliderInUse;
    }

    /// <summary>
    /// Collapses the box to zero size and centre but leaves the object active. It returns without
    /// touching the in-use flag if Awake has not yet cached the collider.
    /// </summary>
    public virtual void DisableCollider()
    {
        if (collider_boxCollider == null)
        {
            return;
        }

        b_colliderInUse = false;

        Vector3 v3_defaultSize = Vector3.zero;
        collider_boxCollider.size = v3_defaultSize;

        Vector3 v3_defaultCenter = Vector3.zero;
        collider_boxCollider.center = v3_defaultCenter;
    }

    public COLLIDER_TYPE GetColliderType()
    {
        return enum_colliderType;
    }

    public PlayerController GetPlayerController()
    {
        return playerController_player;
    }

    public void SetPlayerController(PlayerController player)
    {
        playerController_player = player;
    }

    public BoxCollider GetCollider()
    {
        return collider_boxCollider;
    }

    #endregion base manipulation

    #region Gizmos exhibition

    /// <summary>
    /// Draws only after Awake has cached the collider and while the object is active. The TRS
    /// matrix puts the cube in the object's own space, so the box is drawn at the transform origin
    /// rather than at collider.center. Each type gets an opaque outline plus a 0.3-alpha fill;
    /// GRAB_AREA and GROUND_REFERENCE use a fill color that differs from their outline.
    /// </summary>
    private void OnDrawGizmos()
    {
        if (collider_boxCollider == null)
        {
            return;
        }

        if (gameObject.activeSelf)
        {
            Matrix4x4 rotationMatrix = Matrix4x4.TRS(transform.position, transform.rotation, transform.lossyScale);
            Gizmos.matrix = rotationMatrix;

            switch (enum_colliderType)
            {
                case COLLIDER_TYPE.BODY:
                    {
                        Gizmos.color = new Color(0, 1, 0);
                        Gizmos.DrawWireCube(Vector3.zero, collider_boxCollider.size);
                        Gizmos.color = new Color(0, 1, 0, 0.3f);
                        Gizmos.DrawCube(Vector3.zero, collider_boxCollider.size);
                    }
                    break;

                case COLLIDER_TYPE.HIT:
                    {
                        Gizmos.color = new Color(1, 0, 0);
                        Gizmos.DrawWireCube(Vector3.zero, collider_boxCollider.size);
                        Gizmos.color = new Color(1, 0, 0, 0.3f);
                        Gizmos.DrawCube(Vector3.zero, collider_boxCollider.size);
                    }
                    break;

                case COLLIDER_TYPE.GRAB_HIT:
                    {
                        Gizmos.color = new Color(0.7f, 0.7f, 0);
                        Gizmos.DrawWireCube(Vector3.zero, collider_boxCollider.size);
                        Gizmos.color = new Color(0.7f, 0.7f, 0, 0.3f);
                        Gizmos.DrawCube(Vector3.zero, collider_boxCollider.size);
                    }
                    break;

                case COLLIDER_TYPE.GRAB_AREA:
                    {
                        Gizmos.color = new Color(1, 0.2f, 0.2f);
                        Gizmos.DrawWireCube(Vector3.zero, collider_boxCollider.size);
                        Gizmos.color = new Color(1, 0, 0, 0.3f);
                        Gizmos.DrawCube(Vector3.zero, collider_boxCollider.size);
                    }
                    break;

                case COLLIDER_TYPE.GRAB_HAND:
                    {
                        Gizmos.color = new Color(0, 0, 1);
                        Gizmos.DrawWireCube(Vector3.zero, collider_boxCollider.size);
                        Gizmos.color = new Color(0, 0, 1, 0.3f);
                        Gizmos.DrawCube(Vector3.zero, collider_boxCollider.size);
                    }
                    break;

                case COLLIDER_TYPE.ITEM_HAND:
                    {
                        Gizmos.color = new Color(1, 1, 0);
                        Gizmos.DrawWireCube(Vector3.zero, collider_boxCollider.size);
                        Gizmos.color = new Color(1, 1, 0, 0.3f);
                        Gizmos.DrawCube(Vector3.zero, collider_boxCollider.size);
                    }
                    break;

                case COLLIDER_TYPE.FOOT:
                    {
                        Gizmos.color = new Color(1, 0, 1);
                        Gizmos.DrawWireCube(Vector3.zero, collider_boxCollider.size);
                        Gizmos.color = new Color(1, 0, 1, 0.3f);
                        Gizmos.DrawCube(Vector3.zero, collider_boxCollider.size);
                    }
                    break;

                case COLLIDER_TYPE.GROUND_REFERENCE:
                    {
                        Gizmos.color = new Color(0.44f, 0.8f, 0.89f);
                        Gizmos.DrawWireCube(Vector3.zero, collider_boxCollider.size);
                        Gizmos.color = new Color(1, 0, 1, 0.3f);
                        Gizmos.DrawCube(Vector3.zero, collider_boxCollider.size);
                    }
                    break;
            }
        }
    }

    #endregion Gizmos exhibition
}
