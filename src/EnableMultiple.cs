/*
 * Activates each GameObject in the list, skipping null or destroyed entries; BoroughSelected uses
 * it to re-show hidden children.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnableMultiple : Action
{
    public List<GameObject> objects;

    protected override void BeginAction()
    {
        foreach (GameObject obj in objects)
        {
            if (obj)
            {
                obj.SetActive(true);
            }
        }

        base.BeginAction();
    }
}
