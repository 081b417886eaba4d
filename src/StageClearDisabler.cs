/*
 * Plays the current clip of each enabled, active child sprite animator in reverse, then
 * deactivates this object when the reversed clip ends. The animators are collected in Start, so
 * TurnOff only works after Start has run. Interact just forwards to TurnOff.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StageClearDisabler : MonoBehaviour
{
    private tk2dSpriteAnimator[] m_spriteAnimators;
    private tk2dSpriteAnimator m_spriteAnimator;
    private tk2dSpriteAnimationClip m_clip;
    /// <summary>
    /// Frame of the reversed clip where playback starts; 0 plays from the beginning.
    /// </summary>
    [SerializeField] private int m_playFromFrame = 25;

    private void Start()
    {
        m_spriteAnimators = GetComponentsInChildren<tk2dSpriteAnimator>();
    }

    public void Interact()
    {
        TurnOff();
    }

    public void TurnOff()
    {
        for(int i=0; i<m_spriteAnimators.Length; i++){
            if(!m_spriteAnimators[i].enabled || !m_spriteAnimators[i].gameObject.activeSelf)
                continue;

            m_clip = m_spriteAnimators[i].CurrentClip;
            m_clip = m_clip.Reverse();
            if (m_playFromFrame == 0)
                m_spriteAnimators[i].Play(m_clip);
            else
                m_spriteAnimators[i].PlayFromFrame(m_clip, m_playFromFrame);
            // Only the last animator that qualified, together with its reversed clip in m_clip, is
            // watched by WaitAnimationEnd. Other animators may still be playing when the object is
            // disabled.
            m_spriteAnimator = m_spriteAnimators[i];
        }
        if(m_spriteAnimator != null)
            StartCoroutine(WaitAnimationEnd());
    }

    private IEnumerator WaitAnimationEnd()
    {        
        while(m_spriteAnimator.IsPlaying(m_clip))
        {
            yield return null;
        }

        gameObject.SetActive(false);
    }
}
