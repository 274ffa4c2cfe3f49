/*
 * Unlocks every level and every store item, and grants 25000 fat bucks.
 */
using UnityEngine;

public class UnlockAllLevels : Action
{
    protected override void BeginAction()
    {
        MissionManager.Get().UnlockAllLevels();
        InventoryManager.Get().GiveFatBucks(25000);

        Store.Get().UnlockAllItems();
    }
}
