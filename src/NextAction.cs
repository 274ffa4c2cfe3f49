/*
 * Starts the entries of m_actions in round-robin order, one per begin, wrapping back to the first.
 */
using System;
using UnityEngine;

public class NextAction : Action {
    public Action[] m_actions = new Action[0];

    public int m_nextIndex;

    protected override void BeginAction() {
        m_actions[m_nextIndex].StartAction(this);
        m_nextIndex = (m_nextIndex + 1) % m_actions.Length;
    }
}
