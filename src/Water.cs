/*
 * Animates a water material by scrolling two wave textures in directions that wander, and by
 * swinging a blend value between them. Each texture heads towards a random unit direction that is
 * redrawn after a random delay from offetRandomDirectionRange. Its velocity eases towards that
 * direction each frame, and the blend follows a sine wave mapped into blendRange.
 */
using UnityEngine;

public class Water : MonoBehaviour
{
	
	private const string BLEND = "_Blend";
	private const string WAVE_TEX_A = "_WaveTexA";
	private const string WAVE_TEX_B = "_WaveTexB";
	
	public float offsetSpeed = 1;
	public Interval offetRandomDirectionRange = new Interval(1, 5);

	public float blendSpeed = 1;
	public Interval blendRange = new Interval(0, 1);

	public Material material;
	
	private Vector2 offsetA;
	private Vector2 offsetB;

	/// <summary>
	/// Current scroll velocities, eased towards offsetDirectionA and offsetDirectionB.
	/// </summary>
	private Vector2 offsetVectorA;
	private Vector2 offsetVectorB;

	private Vector2 offsetDirectionA;
	private Vector2 offsetDirectionB;
	
	private float timerA;
	private float timerB;
	
	private float blendPhase = 0;

	void Start()
	{
		offsetVectorA = offsetDirectionA = Random.insideUnitCircle.normalized;
		offsetVectorB = offsetDirectionB = Random.insideUnitCircle.normalized;

		timerA = offetRandomDirectionRange.random;
		timerB = offetRandomDirectionRange.random;
	}

	void Update()
	{
		float deltaTime = Time.deltaTime;

		if ((timerA -= deltaTime) <= 0)
		{
			offsetDirectionA = Random.insideUnitCircle.normalized;
			timerA = offetRandomDirectionRange.random;
		}
		
		if ((timerB -= deltaTime) <= 0)
		{
			offsetDirectionB = Random.insideUnitCircle.normalized;
			timerB = offetRandomDirectionRange.random;
		}

		// Using deltaTime as t moves the velocity about 2% of the way to its target at 0.02 s per
		// frame, so turns are gradual.
		offsetVectorA = Vector2.Lerp (offsetVectorA, offsetDirectionA, deltaTime);
		offsetVectorB = Vector2.Lerp (offsetVectorB, offsetDirectionB, deltaTime);

		offsetA += offsetVectorA * offsetSpeed * deltaTime;
		offsetB += offsetVectorB * offsetSpeed * deltaTime;
		
		material.SetTextureOffset(WAVE_TEX_A, offsetA);
		material.SetTextureOffset(WAVE_TEX_B, offsetB);
		
		blendPhase += blendSpeed * deltaTime;
		
		// (sin + 1) / 2 keeps the value in 0..1 before blendRange.Lerp, and one full cycle takes
		// 2π / blendSpeed seconds.
		material.SetFloat(BLEND, blendRange.Lerp((Mathf.Sin(blendPhase) + 1) / 2));
	}
}
