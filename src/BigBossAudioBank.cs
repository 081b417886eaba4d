/*
 * Maps each BOSS_SFX value to a clip assigned in the inspector, so callers request a sound by enum
 * value instead of holding clip references.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BigBossAudioBank : AudioBank
{
    [Header("Attacks")]
    public AudioClip clip_punch;
    public AudioClip clip_nuclear;
    public AudioClip clip_grab;

    [Header("Receive Damage")]
    public AudioClip clip_receiveDamageFingers;
    public AudioClip clip_receiveDamageHard;
    public AudioClip clip_death;
    
    [Header("Random")]
    public AudioClip clip_warCry;
    public AudioClip clip_falling;
    public AudioClip clip_createHand;
    public AudioClip clip_charge;
    /// <summary>
    /// Starts as an empty list rather than null; JOKENPO is the only value served from a list,
    /// through the base class's GetRandomClip.
    /// </summary>
    public List<AudioClip> list_jokenpo = new List<AudioClip>();

    /// <summary>
    /// Nested in this bank, so it is a distinct type from the same-named enums of other banks;
    /// Unity stores enum fields as integers, so inserting members shifts any serialized values.
    /// </summary>
    public enum BOSS_SFX
    {
        NONE,
        GRAB,
        WAR_CRY,
        FALLING,
        CREATE_HAND,
        JOKENPO,
        RECEIVE_DAMAGE_FINGERS,
        RECEIVE_DAMAGE_HARD,
        DEATH,
        PUNCH,
        NUCLEAR,
        CHARGE
    }

    /// <summary>
    /// NONE has no case and yields null, as does any value whose clip field was left unassigned.
    /// </summary>
    public AudioClip GetAudioClip(BOSS_SFX type)
    {
        AudioClip result = null;
        switch (type)
        {
            case BOSS_SFX.GRAB: result = clip_grab; break;
            case BOSS_SFX.WAR_CRY: result = clip_warCry; break;
            case BOSS_SFX.FALLING: result = clip_falling; break;
            case BOSS_SFX.CREATE_HAND: result = clip_createHand; break;
            case BOSS_SFX.JOKENPO: result = GetRandomClip(list_jokenpo); break;
            case BOSS_SFX.RECEIVE_DAMAGE_FINGERS: result = clip_receiveDamageFingers; break;
            case BOSS_SFX.RECEIVE_DAMAGE_HARD: result = clip_receiveDamageHard; break;
            case BOSS_SFX.DEATH: result = clip_death; break;
            case BOSS_SFX.PUNCH: result = clip_punch; break;
            case BOSS_SFX.NUCLEAR: result = clip_nuclear; break;
            case BOSS_SFX.CHARGE: result = clip_charge; break;
        }
        return result;
    }
}
