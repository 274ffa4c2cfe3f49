/*
 * Destroys the parent GameObject, which takes this object with it.
 */
using UnityEngine;

public class KillParent : Action
{
    protected override void BeginAction()
    {
        base.BeginAction();
        Destroy(gameObject.transform.parent.gameObject);
    }
}
