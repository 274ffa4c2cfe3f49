/*
 * Always starts m_nextAction. When m_activeIndex equals that action's m_nextIndex, it first starts
 * every entry in m_nextActions whose index differs from m_activeIndex.
 */
using UnityEngine;
using System.Collections.Generic;

public class ToggleActions : Action
{
    public int m_activeIndex = 0;
    public NextAction m_nextAction;
    public List<NextAction> m_nextActions = new List<NextAction>();
    

    protected override void BeginAction()
    {
        if (m_activeIndex == m_nextAction.m_nextIndex)
        {
            foreach (NextAction next in m_nextActions)
            {
                if (next.m_nextIndex != m_activeIndex)
                {
                    next.StartAction(this);
                }
            }
        }
        m_nextAction.StartAction(this);
    }
}
