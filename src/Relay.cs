/*
 * Starts all non-null m_actions when begun and stops them all when stopped, passing itself as
 * their starter.
 */
using System;
using UnityEngine;

public class Relay : Action {
    public Action[] m_actions = new Action[0];

    protected override void BeginAction() {
        StartRelay();
    }

    public override void StopAction() {
        StopRelay();
    }

    public void StartRelay() {
        foreach (Action action in m_actions) {
            if (action) {
                action.StartAction(this);
            }
        }
    }

    /// <summary>
    /// The base stop runs once, after the children have stopped.
    /// </summary>
    public void StopRelay() {
        foreach (Action action in m_actions) {
            if (action) {
                action.StopAction();
            } else {
                // Null entries only log this object as a warning.
                Debug.LogWarning(gameObject);
            }
        }
        base.StopAction();
    }
}
