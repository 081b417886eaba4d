/*
 * Plays a particle system while the TruckView state is broken or ended and stops it on working or
 * slow advance. Unlike the smoke emitter, it ignores breaking and game pause.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class EmitSparkParticle : TruckView
{
    ParticleSystem _particles;
    bool _isActive;

    void Start()
    {
        _particles = GetComponent<ParticleSystem>();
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

    protected override void Broke()
    {
        _isActive = true;
        _particles.Play();
    }

    protected override void OnEnd()
    {
        _isActive = true;
        _particles.Play();
    }
}
