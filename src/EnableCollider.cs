/*
 * Turns the base class's visibility changes into enabling or disabling the assigned Collider
 * behaviour.
 */
using UnityEngine;

public class EnableCollider : DynamicLevelObjectView
{
    public MonoBehaviour Collider;

    void Awake()
    {
        base.Awake();
    }

    protected override void ChangeVisibility(bool value)
    {
        Collider.enabled = value;
    }
}
