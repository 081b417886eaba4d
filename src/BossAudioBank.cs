/*
 * Holds this boss's attack, movement and damage clips set in the inspector and returns one for a
 * BOSS_SFX value. Most values map to a single clip field; JUMP, LANDS and RECEIVE_DAMAGE are
 * served from lists through the base class's GetRandomClip.
 */
using System.Collections.Generic;
using UnityEngine;

public class BossAudioBank : AudioBank
{
    [Header("Attack")]
    public AudioClip clip_grab;
    public AudioClip clip_thrown;
    public AudioClip clip_areaAttack;
    public AudioClip clip_thrownAxe;
    public AudioClip clip_createAxe;
    public AudioClip clip_axeHit;
    public AudioClip clip_axeHide;
    public AudioClip clip_block;
    public AudioClip clip_whistle;
    public AudioClip clip_recovery;
    public AudioClip clip_smile;

    [Header("Recieve Damage")]
    public List<AudioClip> list_receiveDamage = new List<AudioClip>();

    [Header("Header")]
    public List<AudioClip> list_jump = new List<AudioClip>();
    public List<AudioClip> list_lands = new List<AudioClip>();

    /// <summary>
    /// Declared separately from the clip fields and in a different order; the switch matches by
    /// name, so field order does not matter, but inserting members changes the integer values Unity
    /// stores for serialized fields of this type.
    /// </summary>
    public enum BOSS_SFX
    {
        NONE,
        GRAB,
        THROWN,
        AREA_ATTACK,
        WHISTLE,
        THROWN_AXE,
        CREATE_AXE,
        JUMP,
        LANDS,
        AXE_HIT,
        AXE_HIDE,
        RECOVERY,
        BLOCK,
        SMILE,
        RECEIVE_DAMAGE,
    }

    /// <summary>
    /// Every member except NONE has a case; NONE and unassigned fields return null.
    /// </summary>
    public AudioClip GetAudioClip(BOSS_SFX type)
    {
        AudioClip result = null;
        switch (type)
        {
            case BOSS_SFX.GRAB: result = clip_grab; break;
            case BOSS_SFX.THROWN: result = clip_thrown; break;
            case BOSS_SFX.AREA_ATTACK: result = clip_areaAttack; break;
            case BOSS_SFX.WHISTLE: result = clip_whistle; break;
            case BOSS_SFX.THROWN_AXE: result = clip_thrownAxe; break;
            case BOSS_SFX.CREATE_AXE: result = clip_createAxe; break;
            // Jump and landing sounds come from lists, so each call goes through GetRandomClip
            // rather than a fixed clip.
            case BOSS_SFX.JUMP: result = GetRandomClip(list_jump); break;
            case BOSS_SFX.LANDS: result = GetRandomClip(list_lands); break;
            case BOSS_SFX.AXE_HIT: result = clip_axeHit; break;
            case BOSS_SFX.AXE_HIDE: result = clip_axeHide; break;
            case BOSS_SFX.RECOVERY: result = clip_recovery; break;
            case BOSS_SFX.BLOCK: result = clip_block; break;
            case BOSS_SFX.SMILE: result = clip_smile; break;
            case BOSS_SFX.RECEIVE_DAMAGE: result = GetRandomClip(list_receiveDamage); break;
        }
        return result;
    }

}
