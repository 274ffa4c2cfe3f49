/*
 * Makes the camera system on the main camera's parent follow the assigned target; with no target
 * nothing happens, base call included.
 */
using UnityEngine;

public class GeneralPurposeCameraFocus : Action
{
    public GameObject target;

    protected override void BeginAction()
    {
        if (target == null)
            return;
        CameraSystem system = Camera.main.transform.parent.gameObject.GetComponent<CameraSystem>();
        system.FollowTarget(target.transform);
        base.BeginAction();
    }
}
