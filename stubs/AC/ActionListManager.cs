// Stand-in for Adventure Creator's ActionListManager: the scene-wide keeper of running action lists
// (Cutscenes). src uses it without `using AC;`, so it is declared in the global namespace. It also
// hosts coroutines for actions (StartCoroutine, inherited from MonoBehaviour).
// Instance is the one in the scene; if there is none, one is made on a new GameObject.
using UnityEngine;

public class ActionListManager : MonoBehaviour
{
    private static ActionListManager s_instance;

    public static ActionListManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<ActionListManager>();
            }
            if (s_instance == null)
            {
                GameObject host = new GameObject("ActionListManager");
                s_instance = host.AddComponent<ActionListManager>();
            }
            return s_instance;
        }
    }

    /// <summary>True while any Cutscene's action list is running.</summary>
    public bool IsActionRunning
    {
        get { return AC.Cutscene.AnyRunning(); }
    }

    /// <summary>Stops every running action list at once.</summary>
    public void KillAllLists()
    {
        AC.Cutscene.KillAll();
    }
}
