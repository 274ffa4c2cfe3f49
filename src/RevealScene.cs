/*
 * Clears the hide flags on every object FindObjectsOfType returns when Start runs. It runs in edit
 * mode as well as play mode, so hidden objects show in the hierarchy and are saved again.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RevealScene : MonoBehaviour
{
	// Use this for initialization
	void Start ()
    {
        GameObject[] sceneObjects = (GameObject[])FindObjectsOfType(typeof(GameObject));
        foreach (GameObject obj in sceneObjects)
        {
            DisableHideFlags(obj);
        }
	}

    private void DisableHideFlags(GameObject obj)
    {
        obj.hideFlags = HideFlags.None;
    }
}
