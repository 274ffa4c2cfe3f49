/*
 * Base sheet reporting zero frames and an empty rectangle for every index.
 */
using UnityEngine;

public class AtlasSheet : MonoBehaviour {
	public virtual int GetAnimLength() {
		return 0;
	}
	public virtual Rect GetRect(int index) {
		return new Rect(0,0,0,0);
	}
}
