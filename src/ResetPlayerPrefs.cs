/*
 * Deletes every saved PlayerPrefs key and logs a warning.
 */
using UnityEngine;

public class ResetPlayerPrefs : Action {
    protected override void BeginAction() {
        PlayerPrefs.DeleteAll();
        Debug.LogWarning("Player Prefs Reset!  Restart game to see results...");
    }
}
