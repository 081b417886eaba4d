/*
 * Base view that binds twelve Truck events in Awake to empty virtual handlers, so a subclass
 * reacts by overriding only the ones it needs; OnAnctionEnded maps to OnEnd and OnKillAll to
 * OnScreenEdge.
 */
using UnityEngine;

public class TruckView : MonoBehaviour
{
	public Truck Caminhao;

	protected void Awake()
	{
		// Caminhao must be assigned before Awake, since the binding happens here.
		Caminhao.OnBreaking += Breaking;
		Caminhao.OnBroke += Broke;
		Caminhao.OnHit += Hited;
		Caminhao.OnWorking += Working;
		Caminhao.OnPause += GamePaused;
		Caminhao.OnResume += GameResumed;
		Caminhao.OnAnctionEnded += OnEnd;
		Caminhao.OnStop += Stoped;
		Caminhao.OnSlowAdvance += SlowAdvance;
		Caminhao.OnFullBreak += FullBreak;
		Caminhao.OnFullSpeed += FullSpeed;
        Caminhao.OnKillAll += OnScreenEdge;

	}

	protected virtual void GamePaused()
	{
	}

	protected virtual void GameResumed()
	{
	}

	protected virtual void Broke()
	{
	}

	protected virtual void Breaking()
	{
	}

    protected virtual void Hited()
    {
    }

	protected virtual void Working()
	{
	}

	protected virtual void OnEnd()
	{
	}

	protected virtual void Stoped()
	{
	}

	protected virtual void SlowAdvance()
	{
	}

	protected virtual void FullBreak()
	{
	}

	protected virtual void FullSpeed()
	{
    }

    protected virtual void OnScreenEdge()
    {
    }
}
