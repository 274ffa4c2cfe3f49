/*
 * Stops the legacy Animation component on this GameObject.
 */
using UnityEngine;

public class StopAnimation : Action
{
    protected override void BeginAction() 
    {
        animation.Stop();
    }
}
