/*
 * Deactivates each GameObject in the list, skipping null or destroyed entries; the list itself
 * must be assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisableMultiple : Action
{
    public List<GameObject> objects;

    protected override void BeginAction()
    {
        foreach ( GameObject obj in objects )
        {
            if ( obj )
            {
                obj.SetActive( false );
            }
        }

        base.BeginAction();
    }
}
