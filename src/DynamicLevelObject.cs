/*
 * Extends the movement base with visibility, pause, resume and trigger events. Every LateUpdate it
 * polls StageController's static pause and special flags, raises OnPause or OnResume only on a
 * change of state, and calls MovimentationProcessor only while neither flag is set. Subclasses
 * hook in through OnStart, which runs when SetAnimatedSprite assigns the sprite, and through
 * OnTriggered, which Interact calls.
 */
using UnityEngine;

public class DynamicLevelObject : DynamicObject
{
    public delegate void BoolEvent(bool value);
    public delegate void SimpleEvent();
    public event BoolEvent OnVisibilityChange;
    public event SimpleEvent OnPause;
    public event SimpleEvent OnResume;
    public event SimpleEvent OnTrigger;

    [HideInInspector]
    public AnimatedSpriteObject _animatedSprite;
    protected bool _isPaused;

    // Reference to game logic
    [HideInInspector]
    public GameSession gameSession;

    public void SetAnimatedSprite(AnimatedSpriteObject setter)
    {
        _animatedSprite = setter;

        OnStart();
    }

    public void Interact()
    {
        OnTriggered();
    }

    public void LateUpdate()
    {
        if (CheckPause()) return;

        MovimentationProcessor();
    }

    #region Pause

    /// <summary>
    /// Keeps the previous state in _isPaused, so a pause that lasts many frames raises OnPaused
    /// once, and resuming raises OnResumed once.
    /// </summary>
    private bool CheckPause()
    {
        if (StageController.IsGamePaused
            || StageController.SpecialInAction)
        {
            if (!_isPaused)
            {
                OnPaused();
            }
            _isPaused = true;
            return true;
        }
        else
        {
            if (_isPaused)
            {
                OnResumed();
            }
        }
        _isPaused = false;
        return false;
    }

    #endregion Pause

    protected void GetGameSession()
    {
        gameSession = FindObjectOfType<GameSession>();
    }

    protected virtual void OnStart(){}

    protected virtual void OnTriggered()
    {
        if (OnTrigger != null) OnTrigger();
    }

    protected override void MovimentationProcessor(){}

    protected virtual void OnPaused()
    {
        if (OnPause != null) OnPause();
    }

    protected virtual void OnResumed()
    {
        if (OnResume != null) OnResume();
    }

    /// <summary>
    /// Toggles the sprite's own renderer and every child renderer, then notifies listeners even
    /// when no sprite has been set.
    /// </summary>
    protected virtual void ChangeVisibility(bool isVisible)
    {
        if (_animatedSprite != null)
        {
            _animatedSprite.renderer.enabled = isVisible;
            Renderer[] renderers = _animatedSprite.transform.GetComponentsInChildren<Renderer>();
            foreach (Renderer ren in renderers)
            {
                ren.enabled = isVisible;
            }
        }

        if (OnVisibilityChange != null) OnVisibilityChange(isVisible);
    }

    /// <summary>
    /// Needs SetAnimatedSprite to have run first, since _animatedSprite is used without a null
    /// check.
    /// </summary>
    public bool TryPlayAnimation(string animationName)
    {
        return _animatedSprite.TryPlayAnimation(animationName);
    }
}
