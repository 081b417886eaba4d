/*
 * Inspector lists of voice clips per character, read by CharSelectSlot by character ID.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PlayerSelectionAudio
{
    public List<AudioClip> audios = new List<AudioClip>(3);
}
public class PlayerSelectionAudioList : MonoBehaviour
{
    public List<PlayerSelectionAudio> audioList;
}
