/*
 * Fires thunder flashes with sounds at intervals while the stage is neither paused nor in a
 * special. Update waits timeToPlay seconds and, when no thunder source is playing, picks how many
 * thunders to fire and queues their indices. The PlaySoundInQueue coroutine started in Start
 * drains that queue, showing each renderer and playing its sound and animation, and
 * AnimationCompleted hides the renderer again when the animation ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

public class AudioThunderSFX : MonoBehaviour
{
    public AudioSFX[] listThunders;
    public float timeToPlay;
    private float _timeNexPlay;
    private int _lastNumberSorted;

    private Queue<int> soundToBePlayedQueue;

    void OnEnable()
    {
        for (int i = 0; i < listThunders.Length; i++)
        {
            // Each thunder object needs a tk2dSpriteAnimator; OnDisable removes the same handler,
            // so repeated enable cycles do not stack subscriptions.
            listThunders[i].GetComponent<tk2dSpriteAnimator>().AnimationCompleted += AnimationCompleted;
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < listThunders.Length; i++)
        {
            listThunders[i].GetComponent<tk2dSpriteAnimator>().AnimationCompleted -= AnimationCompleted;
        }
    }

    // Use this for initialization
    void Start()
    {
        _timeNexPlay = Time.timeSinceLevelLoad + timeToPlay;
        _lastNumberSorted = -1;
        soundToBePlayedQueue = new Queue<int>();

        for (int i = 0; i < listThunders.Length; i++)
        {
            // Renderers start hidden and are shown only while their flash animation runs.
            listThunders[i].GetComponent<MeshRenderer>().enabled = false;
        }
        StartCoroutine(PlaySoundInQueue());
    }

    // Update is called once per frame
    void Update()
    {
        if (!StageController.IsGamePaused && !StageController.SpecialInAction && Time.timeSinceLevelLoad > _timeNexPlay)
        {
            _timeNexPlay = Time.timeSinceLevelLoad + timeToPlay;

            // Stays true only when no thunder source is playing, so a new batch is queued only in
            // silence; otherwise this tick is skipped and the timer has already moved on.
            bool _someSoundIsPlaying = true;
            for (int i = 0; i < listThunders.Length; i++)
            {
                if (listThunders[i].sfx.isPlaying)
                {
                    _someSoundIsPlaying = false;
                    break;
                }
            }
            
            if (_someSoundIsPlaying)
            {
                _timeNexPlay = Time.timeSinceLevelLoad + timeToPlay;
                // Para não SE repetir
                int _numberSorted = _lastNumberSorted;
                // With one thunder the count is fixed at 1, since the do-while below could never
                // find a value different from a previous 1.
                if (listThunders.Length == 1)
                {
                    _numberSorted = 1;
                }
                else
                {
                    do
                    {
                        // The integer Range excludes its upper bound, so the count is 1 to Length;
                        // with 3 thunders and a last count of 2 the draw gives 1 or 3.
                        _numberSorted = UnityEngine.Random.Range(1, listThunders.Length + 1);
                    } while (_numberSorted == _lastNumberSorted);
                }
                                
                _lastNumberSorted = _numberSorted;
                // Queues indices 0 to count minus 1, skipping any still waiting, so a count of 3
                // queues thunders 0, 1 and 2.
                for (int i = 0; i < _numberSorted; i++)
                {
                    if (!soundToBePlayedQueue.Contains(i))
                    {
                        soundToBePlayedQueue.Enqueue(i);
                    }
                }
            }
        }
    }

    public void AnimationCompleted(tk2dSpriteAnimator spriteAnimator, tk2dSpriteAnimationClip spriteClip)
    {
        spriteAnimator.GetComponent<MeshRenderer>().enabled = false;
    }

    private IEnumerator PlaySoundInQueue()
    {
        while (true)
        { 
            while (soundToBePlayedQueue.Count > 0)
            {
                int idx = soundToBePlayedQueue.Dequeue();
                listThunders[idx].GetComponent<MeshRenderer>().enabled = true;
                listThunders[idx].sfx.Play();
                // Animation names use the one-based index, so index 0 plays "Raio1".
                string clip = "Raio" + (idx + 1);
                listThunders[idx].GetComponent<tk2dSpriteAnimator>().Play(clip);
                // A random 0.1 to 2 second wait spreads the queued thunders out.
                yield return new WaitForSeconds(UnityEngine.Random.Range(0.1f, 2f));
            }

            yield return null;
        }
    }
}
