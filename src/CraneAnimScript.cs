using UnityEngine;

/// <summary>
/// Loads the clank clip once at start so the animation event only has to play it. Needs an
/// AudioSource on this object.
/// </summary>
public class CraneAnimScript : MonoBehaviour {
	AudioClip clankSound;
	
	// Use this for initialization
	void Start () {
		clankSound = Resources.Load("Audio/clank", typeof(AudioClip)) as AudioClip;
	}
	
	// Called by animation event
	private void PlayClankSound() {
        audio.PlayOneShot(clankSound);
	}
}
