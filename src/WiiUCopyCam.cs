/*
 * Turns off its own game object when Unity first calls Start.
 */
using UnityEngine;

public class WiiUCopyCam : MonoBehaviour {
	
	void Start() {
		// After this, the object's components stop getting Update calls.
		gameObject.SetActive(false);
	}
}
