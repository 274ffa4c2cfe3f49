/*
 * Resets mission progress so only the level named by the "FIRST_LEVEL" string is unlocked, clears
 * the store and inventory, then saves.
 */
using UnityEngine;

public class LockAllLevels : Action {
    protected override void BeginAction() {
        MissionManager.Get().Reset();
        MissionManager.Get().SetMissionState(StringTranslator.GetString("FIRST_LEVEL"),
		                                     LevelSelection.LevelSelectState.UNLOCKED);
        Store.Get().ResetStore();
        InventoryManager.Get().Reset();
        SaveManager.Save();
    }
}
