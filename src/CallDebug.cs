/*
 * Logs a message tagged with this object's name, as a warning if set, then starts an optional
 * follow-up action.
 */
using UnityEngine;

public class CallDebug : Action {
	
	public bool m_logWarning = false;
	public bool m_assert = false;
	public string m_message = "Debug";
    public Action m_action = null;
	
	protected override void BeginAction() {
		
		if ( m_logWarning )
			Debug.LogWarning( m_message + "...Called from " + gameObject.name );
		else
			Debug.Log( m_message + "...Called from " + gameObject.name );
		

		// Throwing here means m_action is never started.
		if ( m_assert )
			throw new System.Exception();

        if (m_action != null)
            m_action.StartAction(this);
	}
}
