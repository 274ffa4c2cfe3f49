/*
 * Destroys its game object once the attached particle system stops playing.
 */
using UnityEngine;

public class KillParticle : MonoBehaviour
{
	ParticleSystem particle;
		
	void Start()
	{
		this.particle = this.GetComponent<ParticleSystem>();
	}
		
	void Update()
	{
		if (this.particle != null && !this.particle.isPlaying)
			Destroy(this.gameObject);
	}
}
