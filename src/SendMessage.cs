/*
 * Calls m_functionName on this object's components through SendMessage unless the name is empty,
 * then runs the base begin.
 */
using UnityEngine;

public class SendMessage : Action {
    public string m_functionName = string.Empty;

    protected override void BeginAction() {
        if (m_functionName != string.Empty) {
            gameObject.SendMessage(m_functionName);
        }
        base.BeginAction();
    }
}
