/*
 * Animates a mining laser: Play grows the ray along a scale curve over rayAnimationTime and then
 * starts the particle effect, while Stop hides the ray.
 */
using UnityEngine;

public class HarvesterLaser : AObject
{
	const float MIN_PITCH = 0.8f;
	const float MAX_PITCH = 1.2f;

	public ParticleSystem effect;
	public AObject rayElement;

	public AnimationCurve rayScaleAnimationCurve;
	public Vector3 rayScaleVector;

	public AudioSource audioSource;

	public float rayAnimationTime = 1.0f;
	float rayAnimatationTimer;

	public bool isAnimate
	{
		get;
		private set;
	}

	public void Init()
	{
		isAnimate = false;

		effect.Clear();
		// Clear removes live particles, whereas Stop alone lets existing particles finish.
		effect.Stop();
		rayElement.show = false;
	}

	public void Stop()
	{
		isAnimate = false;
		effect.Stop();
		rayElement.show = false;
	}

	public void Play()
	{
		isAnimate = true;
		// Axes where rayScaleVector is 1 take the curve value, and axes where it is 0 stay at 1;
		// for example, vector (0,0,1) with curve 0.3 gives scale (1,1,0.3).
		rayElement.localScale = Vector3.one - rayScaleVector + rayScaleVector * rayScaleAnimationCurve.Evaluate(0f);
		rayAnimatationTimer = rayAnimationTime;
		rayElement.show = true;

		audioSource.pitch = UnityEngine.Random.Range(MIN_PITCH, MAX_PITCH);
	}

	void OnRayAnimationFinished()
	{
		effect.Play();
	}

	void Update()
	{
		if (isAnimate)
		{
			var delta = Time.deltaTime;
			// A zero deltaTime freezes the grow. The particles start once when the timer crosses
			// zero, because later frames fail the timer check.
			if (delta > 0 && rayAnimatationTimer > 0f)
			{
				rayAnimatationTimer -= delta;
				rayElement.localScale = Vector3.one - rayScaleVector + rayScaleVector * rayScaleAnimationCurve.Evaluate(1f - rayAnimatationTimer / rayAnimationTime);
				if (rayAnimatationTimer <= 0f)
				{
					OnRayAnimationFinished();
				}
			}
		}
	}
}
