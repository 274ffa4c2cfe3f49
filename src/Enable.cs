/*
 * Activates the assigned GameObject when BeginAction runs, if one is set.
 */
using UnityEngine;

public class Enable : Action
{
    public GameObject m_gameObject;

    protected override void BeginAction()
    {
        if (m_gameObject)
            m_gameObject.SetActive(true);
    }
}
