/*
 * Starts m_action at once and then blocks every Wait instance for m_waitTime seconds, since both
 * fields are static.
 */
using UnityEngine;

public class Wait : Action
{
    static bool m_globalWait = false;

    static float m_globalActiveTime = 0;
    public Action m_action;
    public float m_waitTime;
    protected override void BeginAction()
    {
        if(m_globalWait == false)
        {
            m_globalWait = true;
            // Example: a wait time of 2 at Time.time 10 ignores all Wait BeginActions until an
            // Update after time 12 clears the flag.
            m_globalActiveTime = Time.time + m_waitTime;
            m_action.StartAction(this);
        }
    }

    void Update()
    {
        if (m_globalWait == true)
        {
            if (m_globalActiveTime < Time.time)
            {
                m_globalWait = false;
            }
        }
    }
}
