/*
 * Finds per-character sound banks. FindIDForCharacter turns a character's numeric ID into a
 * BANK_ID. GetAudioBank finds the bank with that ID in list_audioBanks, and BankNameFor gives the
 * prefab name expected for that ID.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class MasterAudioBank : MonoBehaviour
{
    public List<AudioBank> list_audioBanks = new List<AudioBank>();

    /// <summary>
    /// Return the correct AudioBank for this character BankID
    /// </summary>
    public AudioBank GetAudioBank(AudioBank.BANK_ID id)
    {
        if (list_audioBanks == null)
        {
            return null;
        }

        // Null entries are skipped, and when two banks share an enum_bankId the earliest one wins;
        // no match gives null, as a null list does.
        for (int i = 0; i < list_audioBanks.Count; ++i)
        {
            if (list_audioBanks[i] != null && list_audioBanks[i].enum_bankId == id)
            {
                return list_audioBanks[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Reads only characterID, so a null character throws before the switch.
    /// </summary>
    public AudioBank.BANK_ID FindIDForCharacter(PlayableCharacter aCharacter)
    {
        // Any ID outside 1 to 11 keeps this JURANDIR default: characterID 4 gives EVANDRO, while 0
        // or 12 gives JURANDIR.
        AudioBank.BANK_ID bankId = AudioBank.BANK_ID.JURANDIR;

        switch (aCharacter.characterID)
        {
            case 1:
                bankId = AudioBank.BANK_ID.JURANDIR;
                break;

            case 2:
                bankId = AudioBank.BANK_ID.IZZY;
                break;

            case 3:
                bankId = AudioBank.BANK_ID.BRUNO;
                break;

            case 4:
                bankId = AudioBank.BANK_ID.EVANDRO;
                break;

            case 5:
                bankId = AudioBank.BANK_ID.SADIV66;
                break;

            case 6:
                bankId = AudioBank.BANK_ID.HANNA;
                break;

            case 7:
                bankId = AudioBank.BANK_ID.BEBBA;
                break;

            case 8:
                bankId = AudioBank.BANK_ID.RENATA;
                break;

            case 9:
                bankId = AudioBank.BANK_ID.DRI;
                break;

            case 10:
                bankId = AudioBank.BANK_ID.DANIEL;
                break;

            case 11:
                bankId = AudioBank.BANK_ID.MIGUEL;
                break;
        }

        return bankId;
    }

    /// <summary>
    /// Return the expected Name for the AudioBank prefab for this character
    /// </summary>
    public string BankNameFor(AudioBank.BANK_ID aID)
    {
        // Each ID that FindIDForCharacter can return has a case below, named as the character plus
        // "_Audiobank"; any other ID returns this empty string.
        string name = string.Empty;

        switch (aID)
        {
            case AudioBank.BANK_ID.JURANDIR:
                name = "Jurandir_Audiobank";
                break;

            case AudioBank.BANK_ID.IZZY:
                name = "Izzy_Audiobank";
                break;

            case AudioBank.BANK_ID.EVANDRO:
                name = "Evandro_Audiobank";
                break;

            case AudioBank.BANK_ID.BRUNO:
                name = "Bruno_Audiobank";
                break;

            case AudioBank.BANK_ID.HANNA:
                name = "Hanna_Audiobank";
                break;

            case AudioBank.BANK_ID.RENATA:
                name = "Renata_Audiobank";
                break;

            case AudioBank.BANK_ID.DRI:
                name = "Dri_Audiobank";
                break;

            case AudioBank.BANK_ID.BEBBA:
                name = "Bebba_Audiobank";
                break;

            case AudioBank.BANK_ID.SADIV66:
                name = "Sadiv66_Audiobank";
                break;

            case AudioBank.BANK_ID.DANIEL:
                name = "Daniel_Audiobank";
                break;

            case AudioBank.BANK_ID.MIGUEL:
                name = "Miguel_Audiobank";
                break;
        }

        return name;
    }
}
