/*
 * Stops the referenced action when one is assigned.
 */
using UnityEngine;

public class StopAction : Action
{
    public Action action;

    protected override void BeginAction() 
    {
        if (action)
            action.StopAction();
    }
}
