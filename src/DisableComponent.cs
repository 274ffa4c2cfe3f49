/*
 * Disables each script in the list, skipping null or destroyed entries; the list itself must be
 * assigned.
 */
using UnityEngine;
using System.Collections.Generic;

public class DisableComponent : Action
{
    public List<MonoBehaviour> components;

    protected override void BeginAction()
    {
        foreach ( MonoBehaviour component in components )
        {
            if ( component )
            {
                component.enabled = false;
            }
        }

        base.BeginAction();
    }
}
