/*
 * Each frame, passes this object's audio source, animation and particle system to the
 * CNR_GameManager pause helpers. The components are looked up once, in Start.
 */
using UnityEngine;

public class PauseEffects : MonoBehaviour
{
    private ParticleSystem m_particleSystem;
    private AudioSource cachedAudio;
    private Animation cachecAnimation;

    // Use this for initialization
    void Start()
    {
        m_particleSystem = gameObject.GetComponent<ParticleSystem>();
        cachedAudio = audio;
        cachecAnimation = animation;
    }

    // Update is called once per frame
    void Update()
    {
        CNR_GameManager.PauseAudio(cachedAudio);
        CNR_GameManager.PauseAnimation(cachecAnimation);
        CNR_GameManager.PauseParticleSystem(m_particleSystem);
    }
}
