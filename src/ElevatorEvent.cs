/*
 * Drives an elevator sequence in stages indexed by _actualLayer, which picks the entry used from
 * Waves, Cutscenes, BGLayer, BGLayerSpeed and BGLayerDuration. CloseDoors plays the closing
 * animations and, when the first door's clip completes, starts Accelerate. Accelerate ramps the
 * background pooling systems, the side scroller and the floor animation up and back down over the
 * stage's duration, then calls EndElevatorMove. Wave completion and move completion each set a
 * flag and call RunNextCutscene, which acts only once both are set: it opens doors, plays the
 * stage's cutscene, clears both flags and advances _actualLayer.
 */
using AC;
using System.Collections;
using UnityEngine;

public class ElevatorEvent : MonoBehaviour
{
    [Header("Walls")]
    public Wall[] Walls;
    public GameObject[] ActvateOnEnter;
    public GameObject[] DeactivateAfterEnter;
    public GameObject[] LightsEffects;

    [Space]
    public Wave[] Waves;

    [Header("Animations")]
    public tk2dSpriteAnimator[] Doors;
    public string DoorOpenAnimationName;
    public string DoorCloseAnimationName;

    [Space]
    public tk2dSpriteAnimator[] DoorsLight;
    public string DoorLightOpenAnimationName;
    public string DoorLightCloseAnimationName;

    [Space]
    public SpriteAnimatorTimeControled[] Floors;
    public float AnimationFPS;
    public string FloorAnimationName;

    [Header("BGPooling")]
    public ScenarioLoop[] PoolingSystems;
    public MovingObjectsController SidePoolingSystem;

    public GameObject[] BGLayer;
    public GameObject[] BGToResetOnPool;
    /// <summary>
    /// World positions of each BGLayer's parent and local positions of each BGToResetOnPool entry,
    /// captured in Awake so Run can put them back; indices match the source arrays.
    /// </summary>
    Vector3[] _iniBGLayerPos;
    Vector3[] _iniBGToRestartLayerPos;

    [Space]
    public float[] BGLayerSpeed;

    [Space]
    public float[] BGLayerDuration;

    [Space]
    public Cutscene[] Cutscenes;
    public Cutscene FinalCutsceneIfSkipActive;

    bool _movingBG;
    float _iniSpeed;

    [SerializeField]
    CameraShakeMode _shakeMode;

    [SerializeField, Space]
    private int _actualLayer;
    [SerializeField, Space]
    private float _timeBeforeMovingElevatorBG = 0.4f;

    /// <summary>
    /// RunNextCutscene proceeds only when both are true; OnWaveEnd and EndElevatorMove set them,
    /// and each cutscene clears them.
    /// </summary>
    bool _waveEnded;
    bool _elevatorEndMove;

    [SerializeField, Space]
    bool _shakeCamera = true;
    [SerializeField]
    CameraEaseMode _shakeEase = CameraEaseMode.OUT;
    [SerializeField]
    float _shakeStrength = 3f;
    [SerializeField]
    float _shakeTime = 0.25f;

    void Awake()
    {
        // Puts everything in the not-yet-entered state: entry objects hidden, walls disabled, the
        // objects SetWallsOn later hides shown, and lights off.
        for (int i = 0, c = this.ActvateOnEnter.Length; i < c; i++)
        {
            this.ActvateOnEnter[i].SetActive(false);
        }

        for (int i = 0, c = this.Walls.Length; i < c; i++)
        {
            this.Walls[i].enabled = false;
        }

        for (int i = 0, c = this.DeactivateAfterEnter.Length; i < c; i++)
        {
            this.DeactivateAfterEnter[i].SetActive(true);
        }

        for (int i = 0, c = this.LightsEffects.Length; i < c; i++)
        {
            this.LightsEffects[i].SetActive(false);
        }

        _iniBGLayerPos = new Vector3[BGLayer.Length];
        for (int i = 0, c = BGLayer.Length; i < c; i++)
        {
            _iniBGLayerPos[i] = BGLayer[i].transform.parent.position;
        }

        _iniBGToRestartLayerPos = new Vector3[BGToResetOnPool.Length];
        for (int i = 0, c = BGToResetOnPool.Length; i < c; i++)
        {
            _iniBGToRestartLayerPos[i] = BGToResetOnPool[i].transform.localPosition;
        }

        // Read here before Start zeroes the side scroller, so Accelerate has a nonzero base speed
        // to ramp from; read after Start it would be zero.
        _iniSpeed = SidePoolingSystem.GetLayerSpeed(0);
    }

    void Start()
    {
        for (int i = 0, c = Waves.Length; i < c; i++)
        {
            Waves[i].WaveEnded += OnWaveEnd;
        }

        // Interact initializes the controller on first use or resets its layers afterwards;
        // SetSpeed with no layer index then zeroes every layer.
        SidePoolingSystem.Interact();

        for (int i = 0, c = PoolingSystems.Length; i < c; i++)
        {
            PoolingSystems[i].Interact();
            PoolingSystems[i].Speed = 0;
        }

        SidePoolingSystem.SetSpeed(0);
    }

    IEnumerator Accelerate()
    {
        for (int i = 0, c = Floors.Length; i < c; i++)
        {
            Floors[i].Stop();
        }

        float tPassed = 0f;
        // Runs for BGLayerDuration[_actualLayer] seconds of unpaused time; a duration of zero or
        // less skips the loop and ends the move at once.
        while (tPassed < BGLayerDuration[_actualLayer])
        {
            if (!_movingBG && tPassed > _timeBeforeMovingElevatorBG)
            {
               MoveBG();
            }

            // Splits the duration D into an ease-in over the first 0.2D, a plateau and an ease-out
            // over the last 0.2D. In both end parts limit is 0.2D, so t runs from 1 to 0 at the
            // start and from 3 to 4 at the end; in the middle limit equals tPassed and t is 0.
            float limit = tPassed < BGLayerDuration[_actualLayer] * 0.2f ? BGLayerDuration[_actualLayer] * 0.2f :  tPassed > BGLayerDuration[_actualLayer] - BGLayerDuration[_actualLayer] * 0.2f ? BGLayerDuration[_actualLayer] * 0.2f : tPassed;
            float t = Mathf.Abs(tPassed - limit) / limit;

            if (tPassed < BGLayerDuration[_actualLayer] * 0.2f)
            {
                // Ease-in: t falls from 1 to 0, so speed rises from 10% to full. With D = 5 and
                // BGLayerSpeed 10, speed is 1 at 0 s and 10 from 1 s.
                t = 1 - Mathf.Cos(t * Mathf.PI / 2);
            }
            else if (tPassed > BGLayerDuration[_actualLayer] - BGLayerDuration[_actualLayer] * 0.2f)
            {
                // Ease-out: 3..4 becomes -2..-3, whose sine at π/2 scale rises from 0 to 1, so
                // speed falls toward 10%; with D = 5 and speed 10, at 4.5 s speed is about 3.6.
                t = t * -1 + 1;
                t = Mathf.Sin(t * Mathf.PI / 2);
            }

            t = t > 1f ? 1f : t;
          
            float _step = Mathf.Lerp(BGLayerSpeed[_actualLayer], BGLayerSpeed[_actualLayer] * 0.1f, t);
            // Stage 0 drives only the first pooling system; later stages drive all of them at the
            // same speed.
            if (_actualLayer != 0)
            {
                for (int i = 0, c = PoolingSystems.Length; i < c; i++)
                {
                    PoolingSystems[i].Speed = _step;
                }
            }
            else
            {
                PoolingSystems[0].Speed = _step;
            }

            // The side scroller and floor animation follow the same curve, scaled from the speed
            // captured in Awake and from AnimationFPS.
            _step = Mathf.Lerp(_iniSpeed, _iniSpeed * 0.1f, t);
            SidePoolingSystem.SetSpeed(_step);

            _step = Mathf.Lerp(AnimationFPS, AnimationFPS * 0.1f, t);
            for (int i = 0, c = Floors.Length; i < c; i++)
            {
                Floors[i].Play(FloorAnimationName, _step);
            }

            // While the game is paused or a special is in action, frames pass without advancing
            // tPassed, so the ramp resumes where it stopped.
            while (StageController.IsGamePaused || StageController.SpecialInAction)
            {
                yield return null;
            }

            yield return null;
            tPassed += Time.deltaTime;
        }

        for (int i = 0, c = PoolingSystems.Length; i < c; i++)
        {
            PoolingSystems[i].Speed = 0;
        }

        EndElevatorMove();
    }

    void OnWaveEnd(Wave wave)
    {
        // Unsubscribing makes each wave count only once.
        wave.WaveEnded -= OnWaveEnd;
        _waveEnded = true;
        Debug.Log("Wave " + wave.gameObject.name + " Ended");

        // Whichever of the wave end and the elevator stop comes second triggers the cutscene; the
        // first only sets its flag.
        RunNextCutscene();
    }

    public void EndElevatorMove()
    {
        PauseBG();

        _elevatorEndMove = true;
        if (_shakeCamera)
        {
            CameraShake.Instance.ShakeInY(_shakeMode, _shakeEase, _shakeStrength, _shakeTime, true);
        }
        Debug.Log("Elevator Ended");

        RunNextCutscene();
    }

    void RunNextCutscene()
    {
        if (!_waveEnded || !_elevatorEndMove)
            return;

        // The last stage opens both doors; earlier even stages open Doors[1] and odd stages open
        // Doors[0].
        if (_actualLayer == Cutscenes.Length - 1)
        {
            OpenDoors();
        }
        else if (_actualLayer % 2 == 0)
        {
            OpenLeftDoor();
        }
        else
        {
            OpenRightDoor();
        }

        Debug.Log("Run Cutscene " + _actualLayer.ToString("00"));
        // On the last stage, FinalCutsceneIfSkipActive replaces the usual cutscene when cutscene
        // dialogs are disabled in GameState.
        if (_actualLayer == Cutscenes.Length - 1 && !GameState.currentCutsceneDialogsEnabled)
        {
            FinalCutsceneIfSkipActive.Interact();
        }
        else
        {
            Cutscenes[_actualLayer].Interact();
        }

        _waveEnded = false;
        _elevatorEndMove = false;
        // Advancing here makes StartWave and the next Accelerate use the next stage's entries.
        _actualLayer++;
    }

    void MoveBG()
    {
        _movingBG = true;

        if (_actualLayer != 0)
        {
            for (int i = 0, c = PoolingSystems.Length; i < c; i++)
            {
                PoolingSystems[i].Speed = BGLayerSpeed[_actualLayer];
            }
        }
        else
        {
            PoolingSystems[0].Speed = BGLayerSpeed[_actualLayer];
        }
    }

    void PauseBG()
    {
        for (int i = 0, c = Floors.Length; i < c; i++)
        {
            Floors[i].Stop();
        }

        SidePoolingSystem.SetSpeed(0);
        for (int i = 0, c = PoolingSystems.Length; i < c; i++)
        {
            PoolingSystems[i].Speed = 0;
        }

        _movingBG = false;
    }

    /// <summary>
    /// Inverse of Awake's setup: shows entry objects, enables walls, hides DeactivateAfterEnter and
    /// turns lights on.
    /// </summary>
    public void SetWallsOn()
    {
        for (int i = 0, c = this.ActvateOnEnter.Length; i < c; i++)
        {
            this.ActvateOnEnter[i].SetActive(true);
        }

        for (int i = 0, c = this.Walls.Length; i < c; i++)
        {
            this.Walls[i].enabled = true;
        }

        for (int i = 0, c = this.DeactivateAfterEnter.Length; i < c; i++)
        {
            this.DeactivateAfterEnter[i].SetActive(false);
        }

        for (int i = 0, c = this.LightsEffects.Length; i < c; i++)
        {
            this.LightsEffects[i].SetActive(true);
        }
    }

    /// <summary>
    /// Unlike SetWallsOn, leaves LightsEffects as they are.
    /// </summary>
    public void SetWallsOff()
    {
        for (int i = 0, c = this.ActvateOnEnter.Length; i < c; i++)
        {
            this.ActvateOnEnter[i].SetActive(false);
        }

        for (int i = 0, c = this.Walls.Length; i < c; i++)
        {
            this.Walls[i].enabled = false;
        }

        for (int i = 0, c = this.DeactivateAfterEnter.Length; i < c; i++)
        {
            this.DeactivateAfterEnter[i].SetActive(true);
        }
    }

    IEnumerator Run()
    {
        // Restores each background layer's parent to its Awake position and shows only the layer
        // for the current stage.
        for (int i = 0, c = BGLayer.Length; i < c; i++)
        {
            BGLayer[i].transform.parent.position = _iniBGLayerPos[i];
            BGLayer[i].SetActive(i == _actualLayer);
        }

        for (int i = 0, c = BGToResetOnPool.Length; i < c; i++)
        {
            BGToResetOnPool[i].transform.localPosition = _iniBGToRestartLayerPos[i];
        }

        for (int i = 0, c = PoolingSystems.Length; i < c; i++)
        {
            PoolingSystems[i].Speed = 0;
        }

        OpenDoors();
        yield return null;
    }

    public void StartWave()
    {
        // Cleared first so only this wave's end can satisfy RunNextCutscene's gate.
        _waveEnded = false;
        Waves[_actualLayer].StartWave();
    }

    public void CloseDoors()
    {
        _elevatorEndMove = false;
        for (int i = 0, c = this.Doors.Length; i < c; i++)
        {
            this.Doors[i].PlayFromFrame(this.DoorCloseAnimationName, 0);
        }

        for (int i = 0, c = DoorsLight.Length; i < c; i++)
        {
            this.DoorsLight[i].PlayFromFrame(this.DoorLightCloseAnimationName, 0);
        }

        for (int i = 0, c = this.LightsEffects.Length; i < c; i++)
        {
            this.LightsEffects[i].SetActive(false);
        }

        // Only Doors[0] is watched, so Doors must not be empty, and the end of its closing clip
        // starts the move.
        this.Doors[0].AnimationCompleted += this.OnDoorAnimationComplete;
    }

    void OnDoorAnimationComplete(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2)
    {
        // Unsubscribing first makes each CloseDoors start exactly one Accelerate.
        this.Doors[0].AnimationCompleted -= this.OnDoorAnimationComplete;
        _elevatorEndMove = false;
        StartCoroutine(Accelerate());
    }

    public void OpenDoors()
    {
        for (int i = 0, c = this.Doors.Length; i < c; i++)
        {
            this.Doors[i].PlayFromFrame(this.DoorOpenAnimationName, 0);
        }

        for (int i = 0, c = this.DoorsLight.Length; i < c; i++)
        {
            this.DoorsLight[i].PlayFromFrame(this.DoorLightOpenAnimationName, 0);
        }

        for (int i = 0, c = this.LightsEffects.Length; i < c; i++)
        {
            this.LightsEffects[i].SetActive(true);
        }
    }

    public void StopAnimations()
    {
        ResetAnimationsFrames();
    }

    public void ResetAnimationsFrames()
    {
        for (int i = 0, c = this.Floors.Length; i < c; i++)
        {
            this.Floors[i].SetFrame(0);
        }
    }

    /// <summary>
    /// Right means index 0 and left means index 1 in both Doors and DoorsLight, matching
    /// OpenRightDoor and OpenLeftDoor; both arrays need at least two entries.
    /// </summary>
    public void CloseRightDoors()
    {
        this.Doors[0].PlayFromFrame(this.DoorCloseAnimationName, 0);
        this.DoorsLight[0].PlayFromFrame(this.DoorLightCloseAnimationName, 0);

        for (int i = 0, c = this.LightsEffects.Length; i < c; i++)
        {
            this.LightsEffects[i].SetActive(false);
        }
    }

    public void CloseLeftDoors()
    {
        this.Doors[1].PlayFromFrame(this.DoorCloseAnimationName, 0);
        this.DoorsLight[1].PlayFromFrame(this.DoorLightCloseAnimationName, 0);

        for (int i = 0, c = this.LightsEffects.Length; i < c; i++)
        {
            this.LightsEffects[i].SetActive(false);
        }
    }

    public void OpenRightDoor()
    {
        this.Doors[0].PlayFromFrame(this.DoorOpenAnimationName, 0);
        this.DoorsLight[0].PlayFromFrame(this.DoorLightOpenAnimationName, 0);
    }

    public void OpenLeftDoor()
    {
        this.Doors[1].PlayFromFrame(this.DoorOpenAnimationName, 0);
        this.DoorsLight[1].PlayFromFrame(this.DoorLightOpenAnimationName, 0);
    }
}
