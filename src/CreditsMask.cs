/*
 * Fades a sprite's alpha through a one-shot cycle: away from its start value, a four-second hold,
 * then back. Initialize sets the start alpha, invisible when m_increaseAndDecreaseAlpha is true
 * and visible otherwise. Activate starts the cycle, and Update walks the states Starting, Waiting
 * and Ending back to None, which does nothing.
 */
using UnityEngine;

[RequireComponent(typeof(tk2dBaseSprite))]
public class CreditsMask : MonoBehaviour
{
    enum State
    {
        None,
        Starting,
        Waiting,
        Ending
    }

    const float SPEED = 2f;
    const float WAIT_TIME = 4f;

    const float SPRITE_VISIBLE_ALPHA = 1f;
    const float SPRITE_INVISIBLE_ALPHA = 0f;
        
    [Tooltip("Defines order")]
    [SerializeField] bool m_increaseAndDecreaseAlpha = false;

    float m_stopWaitTime;

    State state = State.None;

    tk2dBaseSprite m_sprite;

    /// <summary>
    /// Must run before Activate, since the Starting and Ending branches read m_sprite, which only
    /// this method assigns.
    /// </summary>
    public void Initialize()
    {
        m_sprite = GetComponent<tk2dBaseSprite>();

        float initialAlpha = m_increaseAndDecreaseAlpha ? SPRITE_INVISIBLE_ALPHA : SPRITE_VISIBLE_ALPHA;
        m_sprite.color = new Color(m_sprite.color.r, m_sprite.color.g, m_sprite.color.b, initialAlpha);
    }

    public void Activate()
    {
        state = State.Starting;
    }

	// Update is called once per frame
	void Update () {
        switch (state)
        {
            case State.Starting:
                // Alpha moves 2 per second toward the target, so a full fade takes 0.5 s; at 60
                // fps that is about 0.033 per frame, clamped to the end value on the last step.
                float newAlpha = m_sprite.color.a + (Time.deltaTime * SPEED * (m_increaseAndDecreaseAlpha ? 1 : -1));
                if ((m_increaseAndDecreaseAlpha && newAlpha >= SPRITE_VISIBLE_ALPHA) ||
                    (!m_increaseAndDecreaseAlpha && newAlpha <= SPRITE_INVISIBLE_ALPHA))
                {
                    newAlpha = m_increaseAndDecreaseAlpha ? SPRITE_VISIBLE_ALPHA : SPRITE_INVISIBLE_ALPHA;

                    state = State.Waiting;
                    // The hold is measured against time since the scene loaded, ending four
                    // seconds after the fade completed.
                    m_stopWaitTime = Time.timeSinceLevelLoad + WAIT_TIME;
                }
                m_sprite.color = new Color(m_sprite.color.r, m_sprite.color.g, m_sprite.color.b, newAlpha);
                break;

            case State.Waiting:
                if (Time.timeSinceLevelLoad >= m_stopWaitTime)
                {
                    state = State.Ending;
                }
                break;

            case State.Ending:
                float newAlpha2 = m_sprite.color.a + (Time.deltaTime * SPEED * (m_increaseAndDecreaseAlpha ? -1 : 1));
                if ((m_increaseAndDecreaseAlpha && newAlpha2 <= SPRITE_INVISIBLE_ALPHA) ||
                    (!m_increaseAndDecreaseAlpha && newAlpha2 >= SPRITE_VISIBLE_ALPHA))
                {
                    newAlpha2 = m_increaseAndDecreaseAlpha ? SPRITE_INVISIBLE_ALPHA : SPRITE_VISIBLE_ALPHA;
                    state = State.None;
                }
                m_sprite.color = new Color(m_sprite.color.r, m_sprite.color.g, m_sprite.color.b, newAlpha2);
                break;
                
            case State.None:
                break;
        }
    }
}
