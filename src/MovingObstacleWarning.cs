/*
 * Shows a blinking warning sprite when the nearest active moving obstacle comes within a trigger
 * distance, and blinks faster the closer it gets. The tracked transforms and their collider sizes
 * come from one of two sources: Start fills them from a ScenarioLoop's foreground and background
 * pools, or one of the Initialize overloads is called. Both paths also set the displacement
 * direction and apply the per-difficulty trigger distance. Each LateUpdate first updates the pause
 * state and pauses the animator if needed. It then measures distances only for obstacles still in
 * front of the warning along the travel direction, and either plays the Blink clip at a scaled
 * frame rate or hides the animator.
 */
using UnityEngine;

using System.Collections.Generic;
using System;


public class MovingObstacleWarning : MonoBehaviour
{
    public string Void;
    public string Blink;
    public ScenarioLoop Pooling;

    private Vector3 m_displaceDirection;
    private Vector3 m_comparePosition;

    public tk2dSpriteAnimator Animator;

    /// <summary>
    /// Parallel to m_movingPointsColliderSizes: index i in both lists describes the same obstacle,
    /// and both are cleared and refilled together.
    /// </summary>
    private List<Transform> MovingPoints;
    /// <summary>
    /// Holds Vector3.zero for an obstacle without a BoxCollider, so its edge offset in
    /// CheckDistance becomes zero.
    /// </summary>
    private List<Vector3> m_movingPointsColliderSizes;

    public float minimunDistanceForTrigger;
    private float m_closestDistance;
    private float m_distance;

    /// <summary>
    /// Frame-rate range for the blink clip; Show interpolates between these by how close the
    /// nearest obstacle is.
    /// </summary>
    public float MaximumAnimSpeed = 80f;
    public float MinimumAnimSpeed = 10f;
    private float m_animSpeed = 30f;

    /// <summary>
    /// When true, CheckDifficultySettings overwrites minimunDistanceForTrigger with the matching
    /// per-difficulty value; a difficulty not in the switch leaves it unchanged.
    /// </summary>
    public bool useDifficultySettings = false;
    [Header("Easy")]
    public float minimunDistanceForTrigger_easy;
    [Header("Normal")]
    public float minimunDistanceForTrigger_normal;
    [Header("Hard")]
    public float minimunDistanceForTrigger_hard;
    [Header("Elite")]
    public float minimunDistanceForTrigger_elite;

    protected bool _isPaused;

    /// <summary>
    /// Returns true while the game is paused or a special is running, and pauses the animator. On
    /// the first unpaused call after a pause it resumes the animator. CheckDistance and Show read
    /// _isPaused to skip their work.
    /// </summary>
    private bool CheckPause()
    {
        if (StageController.IsGamePaused || StageController.SpecialInAction)
        {
            _isPaused = true;

            PauseAnimation();

            return true;
        }
        else
        {
            if (_isPaused)
            {
                ResumeAnimation();
            }
        }

        _isPaused = false;
        return false;
    }

    private void PauseAnimation()
    {
        Animator.Pause();

        // During a special the warning is hidden, not just frozen.
        if (StageController.SpecialInAction)
        {
            Animator.gameObject.SetActive(false);
        }
    }

    private void ResumeAnimation()
    {
        Animator.Resume();
    }

    void Start()
    {
        Animator.Sprite.enabled = false;

        if (MovingPoints == null)
        {
            MovingPoints = new List<Transform>();
            m_movingPointsColliderSizes = new List<Vector3>();
        }
        else
        {
            MovingPoints.Clear();
            m_movingPointsColliderSizes.Clear();
        }

        // Without a pool the lists stay empty until Initialize is called.
        if (Pooling != null)
        {
            BoxCollider _col;
            for (int i = 0, pool_size = Pooling.ForegroundPool.Length; i < pool_size; i++)
            {
                MovingPoints.Add(Pooling.ForegroundPool[i].transform);
                _col = Pooling.ForegroundPool[i].gameObject.GetComponentInChildren<BoxCollider>();
                if (_col != null)
                {
                    // Uses the world-space bounds size here, while both Initialize overloads use
                    // the collider's local size.
                    m_movingPointsColliderSizes.Add(_col.bounds.size);
                }
                else
                {
                    m_movingPointsColliderSizes.Add(Vector3.zero);
                }
            }

            for (int i = 0, pool_size = Pooling.BackgroundPool.Length; i < pool_size; i++)
            {
                MovingPoints.Add(Pooling.BackgroundPool[i].transform);
                _col = Pooling.BackgroundPool[i].gameObject.GetComponentInChildren<BoxCollider>();
                if (_col != null)
                {
                    m_movingPointsColliderSizes.Add(_col.bounds.size);
                }
                else
                {
                    m_movingPointsColliderSizes.Add(Vector3.zero);
                }
            }

            // Only the sign of this direction's x component is used by the distance math.
            m_displaceDirection = Pooling.DisplaceDirection;
            CheckDifficultySettings();
        }
    }

    /// <summary>
    /// Use this instead of Start(). This method will NOT be automatically called during Start();
    /// </summary>
    public void Initialize(Vector3 p_displaceDirection, params MovingObstacles[] p_movingObjects)
    {
        // A null p_movingObjects keeps any previously tracked points but still refreshes the
        // direction and the difficulty distance.
        m_displaceDirection = p_displaceDirection;

        if (p_movingObjects != null)
        {
            if (MovingPoints == null)
            {
                MovingPoints = new List<Transform>();
                m_movingPointsColliderSizes = new List<Vector3>();
            }
            else
            {
                MovingPoints.Clear();
                m_movingPointsColliderSizes.Clear();
            }

            BoxCollider _col;
            for (int i = 0; i < p_movingObjects.Length; i++)
            {
                MovingPoints.Add(p_movingObjects[i].transform);
                _col = p_movingObjects[i].Collider.GetCollider();

                if (_col != null)
                {
                    m_movingPointsColliderSizes.Add(_col.size);
                }
                else
                {
                    m_movingPointsColliderSizes.Add(Vector3.zero);
                }
            }
        }

        CheckDifficultySettings();
    }

    /// <summary>
    /// Works like the MovingObstacles overload, but takes raw transforms and searches each one's
    /// children for a BoxCollider, including inactive children.
    /// </summary>
    public void Initialize(Vector3 p_displaceDirection, params Transform[] p_movingObjects)
    {
        m_displaceDirection = p_displaceDirection;

        if (p_movingObjects != null)
        {
            if (MovingPoints == null)
            {
                MovingPoints = new List<Transform>();
                m_movingPointsColliderSizes = new List<Vector3>();
            }
            else
            {
                MovingPoints.Clear();
                m_movingPointsColliderSizes.Clear();
            }

            BoxCollider _col;
            for (int i = 0; i < p_movingObjects.Length; i++)
            {
                MovingPoints.Add(p_movingObjects[i]);
                _col = p_movingObjects[i].gameObject.GetComponentInChildren<BoxCollider>(true);
                if (_col != null)
                {
                    m_movingPointsColliderSizes.Add(_col.size);
                }
                else
                {
                    m_movingPointsColliderSizes.Add(Vector3.zero);
                }
            }
        }

        CheckDifficultySettings();
    }

    private void CheckDifficultySettings()
    {
        if (useDifficultySettings)
        {
            switch (GameState.currentDifficulty)
            {
                case GameState.Game_Difficulty.IZZY:
                    minimunDistanceForTrigger = minimunDistanceForTrigger_easy;
                    break;
                case GameState.Game_Difficulty.NORMAL:
                    minimunDistanceForTrigger = minimunDistanceForTrigger_normal;
                    break;
                case GameState.Game_Difficulty.HARD:
                    minimunDistanceForTrigger = minimunDistanceForTrigger_hard;
                    break;
                case GameState.Game_Difficulty.ELITE:
                    minimunDistanceForTrigger = minimunDistanceForTrigger_elite;
                    break;
            }
        }
    }

    /// <summary>
    /// Returns float.MaxValue for a point already past the reference point against the travel
    /// direction, so it can never be the closest. Otherwise it returns the straight-line distance.
    /// With direction x equal to zero, no side is excluded.
    /// </summary>
    private float GetDistance(Vector3 pos)
    {
        // Adds localPosition when direction x is zero or positive and subtracts it when negative.
        // Example: position (100,0,0), localPosition (20,0,0), direction x negative gives
        // reference (80,0,0).
        m_comparePosition = transform.position + Mathf.Sign(m_displaceDirection.x) * transform.localPosition;

        if (m_displaceDirection.x > 0)
        {
            if (pos.x < m_comparePosition.x)
            {
                return float.MaxValue;
            }
        }
        else if (m_displaceDirection.x < 0)
        {
            if (pos.x > m_comparePosition.x)
            {
                return float.MaxValue;
            }
        }

        return Vector3.Distance(pos, m_comparePosition);
    }

    private void CheckDistance()
    {
        if (_isPaused)
            return;

        m_closestDistance = float.MaxValue;

        //CHECA A DISTANCIA PARA CADA PONTO
        for (int i = 0, points = MovingPoints.Count; i < points; i++)
        {
            // Inactive pooled obstacles are skipped; if none are active the closest distance stays
            // float.MaxValue and the warning hides.
            if (!MovingPoints[i].gameObject.activeSelf)
                continue;

            // Offsets each obstacle by its full collider width opposite to the travel direction
            // before measuring. Example: moving +x with width 50 at x=300, it is measured from
            // x=250.
            m_distance = GetDistance(MovingPoints[i].position - new Vector3(Mathf.Sign(m_displaceDirection.x) * m_movingPointsColliderSizes[i].x, 0f, 0f));

            if (m_distance < m_closestDistance)
            {
                m_closestDistance = m_distance;
            }
        }

        // The comparison is inclusive, so an obstacle exactly at the trigger distance shows the
        // warning.
        if (m_closestDistance <= minimunDistanceForTrigger)
        {
            Show(m_closestDistance);
        }
        else
        {
            Animator.gameObject.SetActive(false);
        }
    }

    void LateUpdate()
    {
        if (Pooling != null)
        {
            // With a pool, the warning only runs between the loop's start and its end.
            if (!Pooling.Started || Pooling.Ended)
                return;
        }
        CheckPause();

        CheckDistance();
    }

    private void Show(float p_distance)
    {
        if (_isPaused)
            return;

        Animator.gameObject.SetActive(true);

        Animator.Play(Blink);

        // Maps distance linearly to frame rate: distance 0 gives MaximumAnimSpeed and the trigger
        // distance gives MinimumAnimSpeed. Example: trigger 200, distance 50, speeds 80/10 gives
        // (1-0.25)*70+10 = 62.5 fps.
        m_animSpeed = ((1f - (p_distance / minimunDistanceForTrigger)) * (MaximumAnimSpeed - MinimumAnimSpeed)) + MinimumAnimSpeed;
        Animator.ClipFps = m_animSpeed;
    }
}
