/*
 * Runs only the base action.
 */
using UnityEngine;

public class StoreItemIconSelected : Action
{
    public GameObject m_store;
    public int index;

    protected override void BeginAction()
    {
        base.BeginAction();
    }
}
