/*
 * Each movement step sets this object's ground reference to its current position, but uses the
 * stored y instead of the current y unless OnGround has been called. It then refreshes the shadow
 * if one is assigned.
 */
using UnityEngine;

public class BigBossEvent : DynamicLevelObject
{
    public float y;
    public Shadow shadow;
    bool onGround;

    protected override void MovimentationProcessor()
    {
        base.MovimentationProcessor();
        // FixY freezes the reference height at a value, and the reference keeps that height until
        // OnGround is called again.
        SetGroundReference(new Vector3(transform.position.x, onGround ? transform.position.y : y, transform.position.z));

        if (shadow != null)
        {
            shadow.UpdateShadow();
        }
    }

    protected override void OnStart()
    {
        base.OnStart();
        y = transform.position.y;
    }

    public void OnGround()
    {
        onGround = true;
    }

    public void FixY()
    {
        y = transform.position.y;
        onGround = false;
    }

    public void FixY(int newY)
    {
        y = newY;
        onGround = false;
    }
}
