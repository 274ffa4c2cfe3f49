/*
 * Deactivates the assigned GameObject when BeginAction runs; null is skipped.
 */
using UnityEngine;

public class Disable : Action
{
    public GameObject m_gameObject;

    protected override void BeginAction()
    {
        if (m_gameObject != null)
        {
            m_gameObject.SetActive(false);
        }
    }
}
