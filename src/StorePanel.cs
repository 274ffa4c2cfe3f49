/*
 * A Panel that shows the store when selected, and hides it and refreshes the top display when
 * deselected.
 */
using UnityEngine;

public class StorePanel : Panel
{
    public override void Selected()
    {
        Store.Get().ShowStore();
    }

    public override void DeSelected()
    {
        Store.Get().HideStore();
        
        if (RobberAndItemsTopDisplay.Get())
        {
            RobberAndItemsTopDisplay.Get().UpdateInfo();
        }
    }
}
