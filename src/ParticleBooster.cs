using UnityEngine;

/// <summary>
/// Gives a short particle burst that fades out at 300 per second. A boost of 100 reaches zero after
/// about a third of a second.
/// </summary>
public class ParticleBooster : MonoBehaviour
{

	private float emissionRate;

	void Start()
	{

	}

	void Update()
	{
		//slow down our trail countdown
		emissionRate -= 300 * Time.deltaTime;
		// Clamped because the per-frame subtraction would otherwise drive the rate negative.
		if (emissionRate < 0) emissionRate = 0;

		//set the emission accordingly
		particleSystem.emissionRate = emissionRate;
	}

	void BoostParticles()
	{
		//give us a trail
		emissionRate = 100;
	}
}
