/*
 * Switches a set of energy-point objects and their shadow counterparts between shown and hidden,
 * with flickering transition phases. SetState applies a state: ON shows the energy points and
 * hides the shadows, OFF does the opposite, and the two lag states start random timers and the lag
 * animation. Update freezes everything while the game is paused or a special is running. Otherwise
 * it advances only the lag states: LAG_ON_OFF flickers with no end, and LAG_OFF_ON flickers until
 * its overall countdown runs out, then settles into ON.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnergyPoint : DynamicObject {
    [Header("Simple Setup")]
    public List<GameObject> list_energyPoint = new List<GameObject>();
    public List<GameObject> list_shadowPoint = new List<GameObject>();
    public enum CURRENT_STATE {
        LAG_ON_OFF, LAG_OFF_ON, ON, OFF
    }
    /// <summary>
    /// Starts as ON without calling SetState, so the objects keep their scene layout until SetState
    /// is first called.
    /// </summary>
    private CURRENT_STATE enum_myState = CURRENT_STATE.ON;

    /// <summary>
    /// The lag range sets every re-rolled flicker interval in both lag states; the OffOn range
    /// below is used only for the first interval of LAG_OFF_ON.
    /// </summary>
    public float f_lagTimeMin;
    public float f_lagTimeMax;
    public float f_lagTimeOffOnMin;
    public float f_lagTimeOffOnMax;

    [Header("Animation Setup")]
    public tk2dSpriteAnimator sprAnim_animator;
    public string str_on;
    public string str_off;
    public string str_lag;

    [Header("Generic Setup")]
    public float f_offOnTimeMin;
    public float f_offOnTimeMax;
    /// <summary>
    /// Countdowns set by SetState and reduced in Update; the lag time is the interval between
    /// toggles.
    /// </summary>
    float f_currentLagOffTime;
    float f_currentLagTime;

    public void Start() {
        // Records the starting position as the ground reference; nothing in this class moves it
        // afterwards.
        SetGroundReference(transform.position);
    }

    public void Update() {
        // Returning here before any subtraction freezes both countdowns for the whole pause.
        if (StageController.IsGamePaused == true || StageController.SpecialInAction == true) {
            if (sprAnim_animator != null) {
                // The expression is always true inside this branch, so the animator is paused.
                sprAnim_animator.Paused = StageController.IsGamePaused || StageController.SpecialInAction;
            }
            return;
        }

        // Resumes the animator on the first frame after a pause ends.
        if (sprAnim_animator != null && sprAnim_animator.Paused == true) {
            sprAnim_animator.Paused = false;
        }

        // ON and OFF have no timing, so nothing more is done for them.
        if (enum_myState != CURRENT_STATE.LAG_ON_OFF && enum_myState != CURRENT_STATE.LAG_OFF_ON) {
            return;
        }

        //Atualiza o Current Time
        if (enum_myState == CURRENT_STATE.LAG_ON_OFF) {
            f_currentLagTime -= GetFrameTime();
            //Quando ele esgota, ativa ou desativa os pontos e reseta o Current Time
            if (f_currentLagTime <= 0) {
                // Re-rolls the next interval; Unity's float Random.Range can return either end of
                // the range.
                f_currentLagTime = Random.Range(f_lagTimeMin, f_lagTimeMax);

                // Each object flips its own active flag instead of being set to a value. Energy
                // and shadow therefore stay opposite only if they started opposite: active energy
                // and inactive shadow become inactive energy and active shadow.
                foreach (GameObject go in list_energyPoint) {
                    if (go != null) {
                        go.SetActive(!go.activeSelf);
                    }
                }
                foreach (GameObject go in list_shadowPoint) {
                    if (go != null) {
                        go.SetActive(!go.activeSelf);
                    }
                }
            }
        }
        else {//CURRENT_STATE.LAG_OFF_ON
            // Two countdowns run together: the overall phase time and, while it lasts, the flicker
            // interval.
            f_currentLagOffTime -= GetFrameTime();
            if (f_currentLagOffTime > 0) {
                f_currentLagTime -= GetFrameTime();
                if (f_currentLagTime <= 0) {
                    f_currentLagTime = Random.Range(f_lagTimeMin, f_lagTimeMax);

                    foreach (GameObject go in list_energyPoint) {
                        if (go != null) {
                            go.SetActive(!go.activeSelf);
                        }
                    }
                    foreach (GameObject go in list_shadowPoint) {
                        if (go != null) {
                            go.SetActive(!go.activeSelf);
                        }
                    }
                }
            } else {
                // When the phase ends, the final layout is forced whatever the flicker left
                // behind, then SetState(ON) makes later Updates return at the lag check.
                f_currentLagOffTime = 0;

                foreach (GameObject go in list_energyPoint) {
                    if (go != null) {
                        go.SetActive(true);
                    }
                }
                foreach (GameObject go in list_shadowPoint) {
                    if (go != null) {
                        go.SetActive(false);
                    }
                }

                if (sprAnim_animator != null && AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_on, true) == true) {
                    sprAnim_animator.Play(str_on);
                }

                SetState(CURRENT_STATE.ON);
            }
        }
    }

    /// <summary>
    /// Can be called at any time. Entering a lag state re-rolls its timers, so repeating a call
    /// restarts the phase.
    /// </summary>
    public void SetState(CURRENT_STATE state) {
        enum_myState = state;

        switch (enum_myState) {
            case CURRENT_STATE.LAG_ON_OFF:
                f_currentLagTime = Random.Range(f_lagTimeMin, f_lagTimeMax);

                if (sprAnim_animator != null && AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_lag, true) == true) {
                    sprAnim_animator.Play(str_lag);
                }

                break;
            case CURRENT_STATE.LAG_OFF_ON:
                // Example: an OffOn range of 0.1–0.2 gives the first toggle, a lag range of
                // 0.3–0.5 gives later toggles, and an offOn range of 2–3 gives the total length of
                // the phase.
                f_currentLagTime = Random.Range(f_lagTimeOffOnMin, f_lagTimeOffOnMax);
                f_currentLagOffTime = Random.Range(f_offOnTimeMin, f_offOnTimeMax);

                if (sprAnim_animator != null && AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_lag, true) == true) {
                    sprAnim_animator.Play(str_lag);
                }

                break;
            case CURRENT_STATE.ON:
                foreach (GameObject go in list_energyPoint) {
                    if (go != null) {
                        go.SetActive(true);
                    }
                }
                foreach (GameObject go in list_shadowPoint) {
                    if (go != null) {
                        go.SetActive(false);
                    }
                }

                if (sprAnim_animator != null && AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_on, true) == true) {
                    sprAnim_animator.Play(str_on);
                }
                break;
            case CURRENT_STATE.OFF:
                // Mirror image of ON: energy points hidden, shadows shown, then the off animation.
                foreach (GameObject go in list_energyPoint) {
                    if (go != null) {
                        go.SetActive(false);
                    }
                }
                foreach (GameObject go in list_shadowPoint) {
                    if (go != null) {
                        go.SetActive(true);
                    }
                }

                if (sprAnim_animator != null && AuthorizeAnimation.AuthorizePlayAnimation(sprAnim_animator, str_off, true) == true) {
                    sprAnim_animator.Play(str_off);
                }
                break;
        }
    }

    public CURRENT_STATE GetState() {
        return enum_myState;
    }
}
