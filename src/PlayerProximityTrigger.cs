/*
 * Waits until players reach this object's x position in the camera's direction of travel. After an
 * optional delay it then either activates a receiver object or sends it an Interact message, and
 * disables itself. Start caches the four player slots, the camera target controller and the
 * trigger x. Update polls the players each frame until the trigger fires, then counts the delay.
 */
using UnityEngine;

public class PlayerProximityTrigger : MonoBehaviour
{
    [SerializeField]
    private bool m_allPlayersMustTrigger;
    [SerializeField]
    private bool m_checkLocalPlayersOnly = true;
    [SerializeField]
    private GameObject m_eventReceiver;
    [SerializeField]
    private float m_waitTimeBeforeDispatch;
    [SerializeField]
    private bool m_turnOnReceiver;

    private float m_timer;
    private bool m_triggered;
    private GameSession m_gameSession;
    private CameraTargetController m_cameraTargetController;
    private PlayerSlot[] m_players;
    private bool[] m_triggeredPlayer;
    private bool m_allTriggered;
    private float m_playerX;
    private float m_triggerX;

    private void Start()
    {
        m_gameSession = FindObjectOfType<GameSession>();
        m_cameraTargetController = FindObjectOfType<CameraTargetController>();

        m_players = new PlayerSlot[4];
        m_triggeredPlayer = new bool[4];
        // Slots are read once here; each slot's PlayerController is checked afresh every frame.
        for( int i = 0 ; i < 4 ; i++ )
        {
            m_players[i] = m_gameSession.GetPlayer(i);
        }

        if( m_cameraTargetController == null )
        {
            Debug.LogError( "[PlayerProximityTrigger] No CameraTargetController found!" );
            enabled = false;
        }

        // Read once, so moving the object later does not move the trigger line.
        m_triggerX = transform.position.x;
    }

    private void Update()
    {
        if( m_eventReceiver == null )
        {
            Debug.LogError( "[PlayerProximityTrigger] EventReceiver not set!" );
            enabled = false;
            return;
        }

        if( !m_triggered )
        {
            for( int i = 0 ; i < m_players.Length ; i++ )
            {
                if( m_players[i] == null || m_players[i].PlayerController == null )
                {
                    continue ;
                }

                if( m_checkLocalPlayersOnly && !m_players[i].PlayerController.GetPlayerIsOwner() )
                {
                    continue;
                }

                m_playerX = m_players[i].PlayerController.GetGroundReference().x;

                // Crossing means reaching the line in the camera's travel direction: x at or below
                // it when moving left, at or above it otherwise.
                if( ( m_cameraTargetController.IsMovingLeft() && m_playerX <= m_triggerX ) ||
                    ( !m_cameraTargetController.IsMovingLeft() && m_playerX >= m_triggerX ) )
                {
                    if( m_allPlayersMustTrigger )
                    {
                        m_triggeredPlayer[i] = true;
                    }else
                    {
                        m_triggered = true;
                        break;
                    }
                }
            }

            // Only the players tested above can hold the trigger back; empty or skipped slots do not.
            if( m_allPlayersMustTrigger )
            {
                m_allTriggered = true;
                for( int i = 0 ; i < m_triggeredPlayer.Length ; i++ )
                {
                    if( !m_triggeredPlayer[i] && m_players[i] != null && m_players[i].PlayerController != null &&
                        ( !m_checkLocalPlayersOnly || m_players[i].PlayerController.GetPlayerIsOwner() ) )
                    {
                        m_allTriggered = false;
                        break;
                    }
                }

                m_triggered = m_allTriggered;
            }
        }
        else
        {
            // The timer is checked before it grows, so with a zero wait the dispatch happens on
            // the frame after the trigger fires.
            if( m_timer >= m_waitTimeBeforeDispatch )
            {
                if( m_turnOnReceiver )
                {
                    m_eventReceiver.SetActive(true);
                }else
                {
                    m_eventReceiver.SendMessage("Interact");
                }
                // Disabling stops Update, so the receiver is reached only once.
                enabled = false;
            }

            m_timer += Time.deltaTime;
        }
    }
}
