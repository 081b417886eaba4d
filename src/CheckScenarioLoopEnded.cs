/*
 * Coroutine that ends once the referenced ScenarioLoop reports Ended, polling every frame and
 * logging when the wait starts and when the loop ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

    public class CheckScenarioLoopEnded : MonoBehaviour
    {
        [SerializeField]
        private ScenarioLoop _scenarioLoopToCheck;

        public IEnumerator Run()
        {
            Debug.LogFormat("[CheckScenarioLoopEnded] Waiting for Scenario Loop {0} to End.", _scenarioLoopToCheck.name);
            
            // Checked before the first yield, so a loop that has already ended lets Run finish in
            // the same frame.
            while(true)
            {
                if (_scenarioLoopToCheck.Ended)
                {
                    Debug.LogFormat("[CheckScenarioLoopEnded] Scenario Loop {0} Ended!", _scenarioLoopToCheck.name);
                    break;
                }
                
                yield return null;
            }
            
        }
    }
