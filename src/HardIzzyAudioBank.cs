/*
 * Maps each BOSS_SFX value of this bank to an inspector-assigned clip for attacks, barrel events,
 * idle actions, stun and death. RECEIVE_HIT is the only value served from a list, through the base
 * class's GetRandomClip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HardIzzyAudioBank : AudioBank
{
    [Header("Attacks")]
    public AudioClip clip_areaAttack;
    public AudioClip clip_barrelThrown;
    public AudioClip clip_barrelHit;
    public AudioClip clip_barrelHitGround;
    public AudioClip clip_barrelExplosion;
    public AudioClip clip_death;
    public AudioClip clip_stun;

    [Header("Random")]
    public AudioClip clip_bathComplete;
    public AudioClip clip_spin;
    public AudioClip clip_warCry;

    [Header("Damage")]
    public List<AudioClip> list_receiveHit = new List<AudioClip>();

    /// <summary>
    /// A nested enum distinct from other banks' BOSS_SFX; Unity serializes its values as integers,
    /// so inserting members shifts stored choices.
    /// </summary>
    public enum BOSS_SFX
    {
        NONE,
        AREA_ATTACK,
        BATH_COMPLETE,
        BARREL_THROWN,
        BARREL_EXPLOSION,
        BARREL_HIT,
        BARREL_HIT_GROUND,
        RECEIVE_HIT,
        WAR_CRY,
        SPIN,
        DEATH,
        STUN
    }

    /// <summary>
    /// Every member except NONE has a case; NONE or an unassigned field gives null.
    /// </summary>
    public AudioClip GetAudioClip(BOSS_SFX type)
    {
        AudioClip result = null;
        switch (type)
        {
            case BOSS_SFX.AREA_ATTACK: result = clip_areaAttack; break;
            case BOSS_SFX.BATH_COMPLETE: result = clip_bathComplete; break;
            case BOSS_SFX.BARREL_THROWN: result = clip_barrelThrown; break;
            case BOSS_SFX.BARREL_EXPLOSION: result = clip_barrelExplosion; break;
            case BOSS_SFX.BARREL_HIT: result = clip_barrelHit; break;
            case BOSS_SFX.BARREL_HIT_GROUND: result = clip_barrelHitGround; break;
            case BOSS_SFX.RECEIVE_HIT: result = GetRandomClip(list_receiveHit); break;
            case BOSS_SFX.WAR_CRY: result = clip_warCry; break;
            case BOSS_SFX.SPIN: result = clip_spin; break;
            case BOSS_SFX.DEATH: result = clip_death; break;
            case BOSS_SFX.STUN: result = clip_stun; break;
        }
        return result;
    }

}
