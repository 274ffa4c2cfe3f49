/*
 * Reapplies the starting world rotation every frame, so parent rotations never turn it.
 */
using UnityEngine;

public class LockRotation : MonoBehaviour
{
    private Quaternion rotation;
	
    private void Start()
    {
        rotation = transform.rotation;
    }

    private void Update()
    {
        transform.rotation = rotation;
    }
}
