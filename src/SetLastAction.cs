/*
 * Stores m_action in the static m_lastAction shared by all instances.
 */
using UnityEngine;

public class SetLastAction : Action {
    public static Action m_lastAction = null;
    public Action m_action;

    protected override void BeginAction() {
        m_lastAction = m_action;
    }
}
