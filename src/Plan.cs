/*
 * Shares one plan type across all instances through static fields. SetState records the type and
 * raises the dirty flag. The first instance's Update to run afterwards sets its own m_startActions
 * and clears the flag, so later instances never see it.
 */
using UnityEngine;

public class Plan : MonoBehaviour
{
    public enum PlanType
    {
        NONE,
        APPROACH,
        ESCAPE,
        GO
    };

    protected static bool m_setDirty = false;
    protected static PlanType m_type = PlanType.NONE;
    protected bool m_startActions = true;
    
    // Update is called once per frame
    protected virtual void Update()
    {
        if (m_setDirty == true)
        {
            m_startActions = true;
            m_setDirty = false;
        }
    }

    public static void SetState(PlanType planType)
    {
        m_setDirty = true;
        m_type = planType;
    }
    public static PlanType GetState()
    {
        return m_type;
    }
}
