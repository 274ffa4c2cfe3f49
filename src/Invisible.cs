/*
 * Hides this object's renderer at start while the object stays active.
 */
using UnityEngine;

public class Invisible : MonoBehaviour {
	
	void Start () {
		gameObject.renderer.enabled = false;
	}
}
