/*
 * Gives m_action a new argument array copied from m_arguments, so later changes to one array don't
 * affect the other.
 */
using UnityEngine;

public class SetArguments : Action {
    public Action m_action;
    public string[] m_arguments = new string[0];

    protected override void BeginAction() {
        m_action.m_actionArguments = new string[m_arguments.Length];
        for (int i = 0; i < m_arguments.Length; i++) {
            m_action.m_actionArguments[i] = m_arguments[i];
        }
    }
}
