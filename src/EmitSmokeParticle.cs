/*
 * Drives a particle system from the truck states that TruckView reports. Breaking (when
 * StartOnBreaking is set), broken and end start it, while working and slow advance stop it.
 * _isActive records whether it should be playing, so pause and resume affect it only then.
 */
using UnityEngine;

[RequireComponent (typeof (ParticleSystem))]
public class EmitSmokeParticle : TruckView
{
    public bool StartOnBreaking = true;

    ParticleSystem _particles;
    bool _isActive;

    void Start()
    {
        _particles = GetComponent<ParticleSystem>();
    }

    protected override void GamePaused()
    {
        if (!_isActive) return;
        _particles.Pause();
    }

    protected override void GameResumed()
    {
        if (!_isActive) return;
        _particles.Play();
    }

    protected override void Breaking()
    {
        if (!StartOnBreaking) return;
        _isActive = true;
        _particles.Play();
    }

    protected override void Broke()
    {
        _isActive = true;
        _particles.Play();
    }

    protected override void Working()
    {
        _isActive = false;
        _particles.Stop();
    }

    protected override void SlowAdvance()
    {
        _isActive = false;
        _particles.Stop();
    }

    protected override void OnEnd()
    {
        _isActive = true;
        _particles.Play();
    }
}
