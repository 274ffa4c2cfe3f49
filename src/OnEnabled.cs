/*
 * Starts every non-null entry of Actions each time the component becomes enabled, and also
 * whenever it is begun directly.
 */
using System;
using UnityEngine;

public class OnEnabled : Action {
    public Action[] Actions = new Action[0];

    protected override void BeginAction() {
        foreach(Action action in this.Actions) {
            if(action != null) {
                action.StartAction(this);
            }
        }
    }

    void OnEnable() {
        this.BeginAction();
    }
}
