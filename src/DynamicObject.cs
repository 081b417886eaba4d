/*
 * Holds a movement speed and a ground-reference point as 2D vectors, with overloads that accept
 * Vector2, Vector3 or separate components. The Vector3 overloads keep only x and y. InAir and
 * OrientationIsRight can be read by anyone but set only by subclasses. MovimentationProcessor is
 * an empty hook that subclasses fill with per-frame movement; DynamicLevelObject calls it from
 * LateUpdate whenever the game is not paused.
 */
using UnityEngine;

public class DynamicObject : MonoBehaviour
{
    #region VARIABLES

    #region MOVIMENTATION VARIABLES

    private Vector2 v2_currentSpeed;
    private Vector2 v2_groundReference;

    #endregion

    #region BOOL VARIABLES

    private bool b_inAir;
    private bool b_right;

    #endregion

    #endregion

    #region VECTOR REFERENCE METHODS

    public Vector2 GetCurrentSpeed()
    {
        return v2_currentSpeed;
    }

    public void SetCurrentSpeed(Vector3 speed)
    {
        SetCurrentSpeed(speed.x, speed.y);
    }

    public void SetCurrentSpeed(Vector2 speed)
    {
        v2_currentSpeed = speed;
    }

    public void SetCurrentSpeed(float x, float y)
    {
        v2_currentSpeed = new Vector2(x, y);
    }

    public void SetCurrentXSpeed(float x)
    {
        v2_currentSpeed.x = x;
    }

    public void SetCurrentYSpeed(float y)
    {
        v2_currentSpeed.y = y;
    }

    #endregion

    #region Vector2 REFERENCE METHODS
    /// <summary>
    /// CameraTargetController reads this x as each player's position, so it must be kept current
    /// for the camera to follow.
    /// </summary>
    public Vector2 GetGroundReference()
    {
        return v2_groundReference;
    }

    public void SetGroundReference(Vector3 reference)
    {
        SetGroundReference(reference.x, reference.y);
    }

    public void SetGroundReference(Vector2 reference)
    {
        v2_groundReference = reference;
    }

    public void SetGroundReference(float x, float y)
    {
        v2_groundReference = new Vector2(x, y);
    }

    public void SetXGroundReference(float x)
    {
        v2_groundReference.x = x;
    }

    public void SetYGroundReference(float y)
    {
        v2_groundReference.y = y;
    }
    #endregion

    #region POSITION REFERENCE METHODS

    /// <summary>
    /// Assigning a Vector2 to transform.position sets z to 0.
    /// </summary>
    public void SetTransformPosition(Vector2 position)
    {
        transform.position = position;
    }

    public Vector2 GetTransformPosition()
    {
        return transform.position;
    }

    #endregion

    #region BOOL GET SET METHODS

    public bool InAir
    {
        get
        {
            return b_inAir;
        }

        protected set
        {
            b_inAir = value;
        }
    }

    public bool OrientationIsRight
    {
        get
        {
            return b_right;
        }

        protected set
        {
            b_right = value;
        }
    }

    #endregion
    /// <summary>
    /// This is Unity's scaled frame time, so it is 0 while Time.timeScale is 0.
    /// </summary>
    public float GetFrameTime()
    {
        return Time.deltaTime;
    }

    protected virtual void MovimentationProcessor(){}
}
