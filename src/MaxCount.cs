/*
 * Counts begins and starts m_action on every begin from the m_maxCount-th onward; this code never
 * resets the count.
 */
using UnityEngine;

public class MaxCount : Action {
    public int m_maxCount = 2;
    public Action m_action;

    private int m_count;

    protected override void BeginAction() {
        m_count++;
        if (m_count >= m_maxCount) {
            m_action.StartAction(this);
        }
    }
}
