/*
 * Holds an index and a store object and runs only the base begin.
 */
using UnityEngine;

public class RobberSelectedAction : Action {
    public int index;
    public GameObject store;

    protected override void BeginAction() {
        if (store != null) {
        }
        base.BeginAction();
    }
}
