/*
 * Sends eventName as a tutorial event unless it is null.
 */
using UnityEngine;

public class SendTutorialEvent : Action {
	
	public string eventName;
	
	protected override void BeginAction() {
		if(eventName != null)
			GameManager.SendTutorialEvent(eventName);
	}
}
