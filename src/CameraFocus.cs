/*
 * Makes the camera system on the main camera's parent follow the target from this object's
 * AccompliceTracker.
 */
using UnityEngine;

public class CameraFocus : Action
{
    protected override void BeginAction()
    {
        CameraSystem system = Camera.main.transform.parent.gameObject.GetComponent<CameraSystem>();
        system.FollowTarget(gameObject.GetComponent<AccompliceTracker>().GetTarget().transform);
        base.BeginAction();
    }
}
