/*
 * Adds nothing to Action; BeginAction only runs the base behaviour.
 */
using UnityEngine;

public class BuyItemAction : Action
{

    protected override void BeginAction()
    {
        base.BeginAction();
    }
}
