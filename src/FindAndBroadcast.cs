/*
 * Finds an active GameObject by name and calls the named method on it and its children; a missing
 * object is only logged.
 */
using UnityEngine;

public class FindAndBroadcast : Action {
	
	public string m_gameObjectName = "GameObjectName";
	public string m_methodName = "MethodName";
	
	protected override void BeginAction() {
		GameObject obj = GameObject.Find( m_gameObjectName );
        if (obj == null)
        {
            Debug.Log("Failed to broadcast " + m_methodName + "() from " + name  +" because " +m_gameObjectName+" is null.");
            return;
        }
		
        obj.BroadcastMessage( m_methodName );
	}
}
