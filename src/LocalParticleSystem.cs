using UnityEngine;

/// <summary>
/// A particle system of its own object (not the shared EffectsLibrary), emitting at given points.
/// </summary>
public class LocalParticleSystem : MonoBehaviour
{
	public ParticleSystem system;

	public void Clear ()
	{
		system.Clear ();
	}

	public void Emit (Vector3 position, int count)
	{
		ParticleSystem.EmitParams emitParams = new ParticleSystem.EmitParams ();
		emitParams.position = position;
		system.Emit (emitParams, count);
	}
}
