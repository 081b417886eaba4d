/*
 * Listens, from Awake, to a DynamicLevelObject's visibility, pause and resume events, which
 * subclasses handle by overriding the three hooks; ObjetoDinamico must be assigned before Awake
 * runs.
 */
using UnityEngine;

public class DynamicLevelObjectView : MonoBehaviour 
{
    public DynamicLevelObject ObjetoDinamico;

    protected void Awake()
    {
        ObjetoDinamico.OnVisibilityChange += ChangeVisibility;
        ObjetoDinamico.OnPause += Paused;
        ObjetoDinamico.OnResume += Resumed;
    }

    protected virtual void Resumed() { }
    protected virtual void Paused() { }
    protected virtual void ChangeVisibility(bool value) { }
}
