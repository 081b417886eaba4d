/*
 * Moves an escort along x to a target, easing its speed and animation FPS, while CameraCoroutine
 * eases a camera target toward a second point. Both coroutines hold still while the stage is
 * paused or a special is in action. Run is the entry coroutine and starts the camera first. When
 * the escort arrives within 0.1 units, Run plays the explosion sound twice, m_waitTime apart, and
 * switches objects, particles and animations to their stopped state.
 */
using UnityEngine;
using System.Collections;

public class Escort : DynamicLevelObject
{

	[SerializeField]
	private GameObject m_escort;

	[SerializeField]
	private GameObject m_porta;

	[SerializeField]
	private Transform m_escortFinalPosition;

	[SerializeField]
	private float m_escortStartSpeed;

	[SerializeField]
	private float m_escortEndSpeed;

	[SerializeField]
	private EaseType ease;

	[SerializeField]
	private tk2dSpriteAnimator m_escortAnimation;

	[SerializeField]
	private string m_stoppedAnimation;

	[SerializeField]
	private float m_initialAnimFPS = 30f;

	[SerializeField]
	private float m_endAnimFPS;

	[SerializeField]
	private tk2dSpriteAnimator m_sombraEscortAnimation;

	[SerializeField]
	private ParticleSystem m_particlesEngine;

	[SerializeField]
	private ParticleSystem m_particlesPneu;

	[SerializeField]
	private CameraTargetController m_cameraTarget;

	[SerializeField]
	private Transform m_cameraFinalPosition;

	private Vector3 m_cameraPos;

	[SerializeField]
	private float m_cameraStartSpeed;

	[SerializeField]
	private float m_cameraEndSpeed;

	[SerializeField]
	private EaseType easeCam;

	[SerializeField]
	private float m_waitTime = 0.5f;

	[SerializeField]
	private EscortAudio m_escortAudio;

	void Start()
	{
		// GetGameSession comes from DynamicLevelObject; EscortAudio later reads Car.gameSession to
		// set rumble.
		GetGameSession();
	}

	public IEnumerator Run()
	{
		// This is read before CameraCoroutine starts, because that coroutine calls
		// PauseProcessing(true) on its first step, inside StartCoroutine; the saved value is
		// restored at the end.
		var cameraPaused = m_cameraTarget.IgnoreProcessing;
		StartCoroutine(CameraCoroutine());

		var currentDestination = m_escortFinalPosition.position;
		// Only x is measured, so if the escort already sits within 0.1 units of the target, the
		// loop never runs and the finish steps follow at once.
		var distance = Mathf.Abs(currentDestination.x - m_escort.transform.position.x);
		var currentDistance = distance;

		while (currentDistance > 0.1f)
		{
			yield return null;

			currentDistance = Mathf.Abs(m_escortFinalPosition.position.x - m_escort.transform.position.x);

			// t runs from about 1 at the start to 0 at the target: 10 units with 5 left gives 0.5,
			// which InOutSmooth keeps at 0.5 and In turns into 1 - cos(pi/4) ≈ 0.29; other ease
			// values leave t linear.
			var t = currentDistance / distance;

			switch (ease)
			{
				case EaseType.In:
					t = 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
					break;
				case EaseType.Out:
					t = Mathf.Sin(t * Mathf.PI * 0.5f);
					break;
				case EaseType.InOutSmooth:
					t = t * t * (3.0f - 2.0f * t);
					break;
			}

			// Caps t if the remaining distance ever exceeds the starting one, for example when the
			// target moves.
			t = t > 1 ? 1 : t;

			// Near t = 1 the escort moves at m_escortStartSpeed units per second and slows toward
			// m_escortEndSpeed as it arrives; the animation FPS follows the same curve.
			var step = Mathf.Lerp(m_escortEndSpeed, m_escortStartSpeed, t) * Time.deltaTime;

			var animFPS = Mathf.Lerp(m_endAnimFPS, m_initialAnimFPS, t);
			m_escortAnimation.ClipFps = animFPS;

			m_escort.transform.position = Vector3.MoveTowards(m_escort.transform.position, m_escortFinalPosition.position, step);

			while (StageController.IsGamePaused || StageController.SpecialInAction)
			{
				yield return null;
			}
		}

		m_particlesEngine.gameObject.SetActive(true);
		m_escortAudio.PlayCarExplosion();

		yield return new WaitForSeconds(m_waitTime);

		m_escortAudio.PlayCarExplosion();

		m_escortAnimation.Play(m_stoppedAnimation);
		m_porta.SetActive(true);
		m_particlesPneu.gameObject.SetActive(false);
		m_sombraEscortAnimation.Stop();

		// Run does not wait for CameraCoroutine, so this restores the camera's earlier pause state
		// even if the camera is still moving.
		m_cameraTarget.PauseProcessing(cameraPaused);

	}

	IEnumerator CameraCoroutine()
	{
		m_cameraTarget.PauseProcessing(true);
		// The goal is the final point offset by HalfCameraSizeVector; MoveTowards moves in all
		// axes, but only x is compared to end the loop.
		m_cameraPos = m_cameraFinalPosition.position + m_cameraTarget.HalfCameraSizeVector;

		float distanceCam = 0;
		float currentDistanceCam = distanceCam = Mathf.Abs(m_cameraPos.x - m_cameraTarget.transform.position.x);

		while (currentDistanceCam > 0.1f)
		{
			yield return null;

			currentDistanceCam = Mathf.Abs(m_cameraPos.x - m_cameraTarget.transform.position.x);

			float tCam = currentDistanceCam / distanceCam;

			switch (easeCam)
			{
				case EaseType.In:
					tCam = 1f - Mathf.Cos(tCam * Mathf.PI * 0.5f);
					break;
				case EaseType.Out:
					tCam = Mathf.Sin(tCam * Mathf.PI * 0.5f);
					break;
				case EaseType.InOutSmooth:
					tCam = tCam * tCam * (3.0f - 2.0f * tCam);
					break;
			}

			tCam = tCam > 1 ? 1 : tCam;

			var stepCamera = Mathf.Lerp(m_cameraEndSpeed, m_cameraStartSpeed, tCam) * Time.deltaTime;

			m_cameraTarget.transform.position = Vector3.MoveTowards(m_cameraTarget.transform.position, m_cameraPos, stepCamera);

			while (StageController.IsGamePaused || StageController.SpecialInAction)

			{
				yield return null;
			}
		}

	}

	public void ReducePerticles()
	{
		// Each call scales both values by 0.8, so calls compound: 10 becomes 8, then 6.4.
		m_particlesPneu.startSpeed = m_particlesPneu.startSpeed * 0.8f;
		m_particlesPneu.emissionRate = m_particlesPneu.emissionRate * 0.8f;
	}
}
