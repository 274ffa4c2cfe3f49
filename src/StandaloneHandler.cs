using UnityEngine;

public class StandaloneHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// The object removes itself on its first Start, together with anything attached to it.
		Destroy(gameObject);
	}
}
