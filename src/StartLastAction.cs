/*
 * Restarts the action stored in SetLastAction.m_lastAction, unless none is stored or the static
 * block flag is set.
 */
using UnityEngine;

public class StartLastAction : Action {
	public static bool m_blockLastAction = false;
	protected override void BeginAction()
	{
		if (SetLastAction.m_lastAction == null || StartLastAction.m_blockLastAction)
			return;
		SetLastAction.m_lastAction.StartAction(this);
	}
}
