/*
 * Snaps the object onto its parent at start by resetting its local position, rotation and scale to
 * identity.
 */
using UnityEngine;

public class StickToParent : MonoBehaviour
{
    void Start()
    {
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;

        if (camera)
        {
            camera.depth = camera.depth;
        }
    }

    void Update()
    {
    }
}
