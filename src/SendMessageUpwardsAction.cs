/*
 * Sends methodName to this object and its ancestors, then runs the base begin.
 */
using UnityEngine;

public class SendMessageUpwardsAction : Action {
	public string methodName = string.Empty;
	
	protected override void BeginAction () {
		SendMessageUpwards(methodName);
		base.BeginAction();
	}
}
