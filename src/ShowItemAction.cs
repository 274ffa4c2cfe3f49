/*
 * Base for item actions: the started flag makes repeated BeginAction or StopAction calls run the
 * base action only once each. Pause and resume only toggle isPaused. GetItemType returns NONE
 * unless a subclass overrides it.
 */
using UnityEngine;

public class ShowItemAction : Action
{
    public void SetItemTarget(GameObject target)
    {
        m_itemTarget = target;
    }
    public GameObject GetItemTarget()
    {
        return m_itemTarget;
    }
    public void SetGUITarget(GameObject target)
    {
        m_guiTarget = target;
    }
    protected override void BeginAction()
    {
        if (started == false)
        {
            started = true;
            base.BeginAction();
        }
    }
    public override void StopAction()
    {
        if (started == true)
        {
            started = false;
            base.StopAction();
            // The pause flag is cleared only when a started action is stopped.
            isPaused = false;
        }
    }
    public virtual void PauseAction()
    {
        isPaused = true;
    }

    public virtual void ResumeAction()
    {
        if (isPaused == true)
        {
            isPaused = false;
        }
    }
    public virtual BaseItem.ITEM_TYPE GetItemType()
    {
        return BaseItem.ITEM_TYPE.NONE;
    }


    protected GameObject m_itemTarget;
    protected bool started = false;
    protected bool isPaused = false;
    protected GameObject m_guiTarget;
}
