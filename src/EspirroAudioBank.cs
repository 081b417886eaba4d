/*
 * Looks up this boss's sound clips by BOSS_SFX value, returning the inspector-assigned field for
 * attacks, cries and movement. RECEIVE_DAMAGE is the only value read from a list, passed to the
 * base class's GetRandomClip.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EspirroAudioBank : AudioBank
{
    [Header("Attacks")]
    public AudioClip clip_areaAttack;
    public AudioClip clip_thrown;
    public AudioClip clip_clone;
    public AudioClip clip_claw;
    public AudioClip clip_fire;
    public AudioClip clip_death;
    public AudioClip clip_water;
    public AudioClip clip_cry;

    [Header("Random")]
    public AudioClip clip_affection;
    public AudioClip clip_climb;

    [Header("Damage")]
    public List<AudioClip> list_receiveDamage = new List<AudioClip>();

    /// <summary>
    /// Separate from the enums of other banks; the switch matches by name, but inserting members
    /// shifts stored integer values.
    /// </summary>
    public enum BOSS_SFX
    {
        NONE,
        AREA_ATTACK,
        CLONE,
        THROWN,
        CLAW,
        FIRE,
        RECEIVE_DAMAGE,
        DEATH,
        CRY,
        AFFECTION,
        CLIMB,
        WATER
    }

    /// <summary>
    /// NONE falls through every case and returns null, as does any clip not assigned in the
    /// inspector.
    /// </summary>
    public AudioClip GetAudioClip(BOSS_SFX type)
    {
        AudioClip result = null;
        switch (type)
        {
            case BOSS_SFX.AREA_ATTACK: result = clip_areaAttack; break;
            case BOSS_SFX.THROWN: result = clip_thrown; break;
            case BOSS_SFX.CLAW: result = clip_claw; break;
            case BOSS_SFX.FIRE: result = clip_fire; break;
            case BOSS_SFX.RECEIVE_DAMAGE: result = GetRandomClip(list_receiveDamage); break;
            case BOSS_SFX.DEATH: result = clip_death; break;
            case BOSS_SFX.CRY: result = clip_cry; break;
            case BOSS_SFX.AFFECTION: result = clip_affection; break;
            case BOSS_SFX.CLIMB: result = clip_climb; break;
            case BOSS_SFX.CLONE: result = clip_clone; break;
            case BOSS_SFX.WATER: result = clip_water; break;
        }
        return result;
    }

}
