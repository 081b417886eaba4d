/*
 * Serializable event that, when run, applies one background-music operation, chosen by
 * m_operation, to the referenced AudioPlayer and finishes in that same call.
 */
using UnityEngine;
using System;

[Serializable]
public class ActionBGMControl : CustomEvent
{
    protected ActionBGMControl() {
        isDisplayed = true;
        title = "Action: BGMControl";
    }

    [SerializeField] AudioPlayer m_audioPlayer;
    [SerializeField] Operation m_operation;
	[SerializeField] float m_fadeAmount;
	[SerializeField] bool m_shouldTransition;

	[SerializeField] AudioClip m_audioClip;
	[SerializeField] float m_targetVol= 1.0f;
	[SerializeField] bool m_loop = true;
	
	public enum Operation{
		Play, Pause, Resume, Stop, VolumeChange, LoopChange, 
	}

    public override float Run() {
		// Cleared before the switch, so the event completes after one call whichever operation
		// runs.
		isRunning = false;

		// Each case reads only its own settings. Play uses the clip, and also m_fadeAmount when
		// m_shouldTransition is set. Pause, Resume and Stop use m_fadeAmount, VolumeChange uses
		// m_targetVol, and LoopChange uses m_loop.
		switch(m_operation){
		case Operation.Play:
			if(m_shouldTransition){
				m_audioPlayer.ChangeBGM(m_audioClip, m_fadeAmount);
			}
			else{
				m_audioPlayer.PlayBGM(m_audioClip);
			}
			break;
		case Operation.Pause:
			// Pause and Resume share PauseBGM, and the bool picks the direction.
			m_audioPlayer.PauseBGM(true, m_fadeAmount);
			break;
		case Operation.Resume:
			m_audioPlayer.PauseBGM(false, m_fadeAmount);
			break;
		case Operation.Stop:
			m_audioPlayer.StopBGM(m_fadeAmount);
			break;
		case Operation.VolumeChange:
			m_audioPlayer.ChangeVolumeBGM(m_targetVol);
			break;
		case Operation.LoopChange:
			m_audioPlayer.Loop= m_loop;
			break;
		}
		return 0.0f;
    }
}
