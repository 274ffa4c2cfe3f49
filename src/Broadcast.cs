/*
 * Calls the named method on every script of this object and its children.
 */
using UnityEngine;

public class Broadcast : Action {
	
	public string m_methodName = "MethodName";
	
	protected override void BeginAction() {
		gameObject.BroadcastMessage( m_methodName );
	}
}
