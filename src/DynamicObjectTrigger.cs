/*
 * Sends Message to Target once, on the first LateUpdate where Target's x reaches or passes this
 * object's x.
 */
using UnityEngine;

public class DynamicObjectTrigger : MonoBehaviour
{
    public DynamicLevelObject Target;
    public string Message = "Interact";

    bool _once;

    void LateUpdate()
    {
        if (_once) return;

        if (Target.transform.position.x >= transform.position.x)
        {
            _once = true;
            Target.SendMessage(Message);
        }
    }
}
