/*
 * An item placed at its owner's position that disables cops through BaseItem and sets the time
 * scale to 1 on each action. After any cop has been affected, its hits drop to zero on the next
 * Update, so later contacts do nothing.
 */
using UnityEngine;

public class EMP : BaseItem
{
    bool affectedCops = false;

    public override void SetOwner(GameObject newOwner)
    {
        base.SetOwner(newOwner);
        this.transform.position = newOwner.transform.position;
    }
    /////////////////////////////////////////////////////////////////////
    public override void Update()
    {
        // Kill the itemns after it hits.
        base.Update();

        if (affectedCops)
        {
            // Cops touched before this Update runs are still hit, up to the remaining HitCount.
            HitCount = 0;
        }
    }
    /////////////////////////////////////////////////////////////////////
    public override void DoAction(GameObject target)
    {
        base.DoAction(target);
        affectedCops = true;

        // Runs even when base.DoAction returned early because no hits were left.
        TimeExtensions.SetTimeScale(1);
    }
}
