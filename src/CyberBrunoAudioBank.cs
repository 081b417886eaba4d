/*
 * Resolves a BOSS_SFX value to one of this boss's clips set in the inspector: charges, laser,
 * wave, shots, scanner, stun, teleport and death. Only RECEIVE_DAMAGE draws from a list, via the
 * base class's GetRandomClip.
 */
using System.Collections.Generic;
using UnityEngine;

public class CyberBrunoAudioBank : AudioBank
{
    [Header("Attacks")]
    public AudioClip clip_chargeOne;
    public AudioClip clip_chargeTwo;
    public AudioClip clip_laser;
    public AudioClip clip_wave;
    public AudioClip clip_shot;
    public AudioClip clip_scanner;
    public AudioClip clip_death;
    public AudioClip clip_stun;
    public AudioClip clip_helmetDrop;

    /// <summary>
    /// Teleporting uses two separate clips so the start and finish sounds can be played at
    /// different moments.
    /// </summary>
    [Header("Teleporting")]
    public AudioClip clip_teleportingStart;
    public AudioClip clip_teleportingFinish;

    [Header("Damage")]
    public List<AudioClip> list_receiveDamage = new List<AudioClip>();

    /// <summary>
    /// Its own nested enum, separate from other banks' BOSS_SFX; adding members in the middle
    /// shifts the integers Unity serializes for it.
    /// </summary>
    public enum BOSS_SFX
    {
        NONE,
        CHARGE_ONE,
        CHARGE_TWO,
        DEATH,
        HELMET_DROP,
        LASER,
        WAVE,
        SCANNER,
        STUN,
        TELEPORTING_START,
        TELEPORTING_FINISH,
        SHOT,
        RECEIVE_DAMAGE
    }

    /// <summary>
    /// Returns null for NONE or for any clip left unassigned; callers should expect a null clip.
    /// </summary>
    public AudioClip GetAudioClip(BOSS_SFX type)
    {
        AudioClip result = null;
        switch (type)
        {
            case BOSS_SFX.CHARGE_ONE: result = clip_chargeOne; break;
            case BOSS_SFX.CHARGE_TWO: result = clip_chargeTwo; break;
            case BOSS_SFX.DEATH: result = clip_death; break;
            case BOSS_SFX.HELMET_DROP: result = clip_helmetDrop; break;
            case BOSS_SFX.LASER: result = clip_laser; break;
            case BOSS_SFX.WAVE: result = clip_wave; break;
            case BOSS_SFX.SCANNER: result = clip_scanner; break;
            case BOSS_SFX.STUN: result = clip_stun; break;
            case BOSS_SFX.TELEPORTING_START: result = clip_teleportingStart; break;
            case BOSS_SFX.TELEPORTING_FINISH: result = clip_teleportingFinish; break;
            case BOSS_SFX.SHOT: result = clip_shot; break;
            case BOSS_SFX.RECEIVE_DAMAGE: result = GetRandomClip(list_receiveDamage); break;
        }
        return result;
    }

}
