/*
 * Relays a Wave's start and end events to receiver objects. Start subscribes only for receivers
 * that are set. Each handler unsubscribes itself so it acts once, then either sends the message
 * "Interact" to its receiver or, when m_enableReceiver is set, activates the receiver.
 */
using UnityEngine;

public class TriggerOnWave : MonoBehaviour {

    [SerializeField]
    private Wave m_wave;
    [SerializeField]
    private GameObject m_onWaveStartEventReceiver;
    [SerializeField]
    private GameObject m_onWaveEndEventReceiver;
    [SerializeField]
    private bool m_enableReceiver;

	// Use this for initialization
	void Start ()
    {
	    if (m_onWaveStartEventReceiver != null)
        {
            m_wave.WaveStarted += OnWaveStarted;
        }

        if (m_onWaveEndEventReceiver != null)
        {
            m_wave.WaveEnded += OnWaveEnded;
        }
	}

    private void OnWaveEnded(Wave obj)
    {
        m_wave.WaveEnded -= OnWaveEnded;
        if (m_enableReceiver == false)
        {
            // SendMessage calls a method named Interact on the receiver's components, such as
            // EventTrigger.Interact.
            m_onWaveEndEventReceiver.SendMessage("Interact");
        }
        else
        {
            // Activation runs the receiver's own enable logic instead of sending a message.
            m_onWaveEndEventReceiver.SetActive(true);
        }
    }

    private void OnWaveStarted(Wave obj)
    {
        m_wave.WaveStarted -= OnWaveStarted;
        if (m_enableReceiver == false)
        {
            m_onWaveStartEventReceiver.SendMessage("Interact");
        }
        else
        {
            m_onWaveStartEventReceiver.SetActive(true);
        }
    }
}
