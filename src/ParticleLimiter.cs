/*
 * Sets the z velocity over lifetime of the ParticleSystem on this object to a zero curve, once, at
 * start.
 */
using UnityEngine;

public class ParticleLimiter : MonoBehaviour
{
	public ParticleSystem particleSystem;
	
	private void Awake()
	{
		// Replaces any reference assigned in the inspector, so the effect always targets this
		// object's own system.
		particleSystem = this.gameObject.GetComponent<ParticleSystem>();
	}
	
	private void Start()
	{
		ParticleSystem.VelocityOverLifetimeModule velocityModule = particleSystem.velocityOverLifetime;
		var particleLifetimeVelocity = new ParticleSystem.MinMaxCurve
		{
			constantMax = 0.0f,
		};
		velocityModule.z = particleLifetimeVelocity;
	}
}
