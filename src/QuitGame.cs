/*
 * Quits the application when begun; Unity ignores this in the editor.
 */
using UnityEngine;

public class QuitGame : Action {
    protected override void BeginAction() {
        Application.Quit();
    }
}
