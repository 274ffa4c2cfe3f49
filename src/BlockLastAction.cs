using UnityEngine;

public class BlockLastAction : Action
{	
	public bool m_resetOnDestroy = true;
	protected override void BeginAction ()
	{
		StartLastAction.m_blockLastAction = true;
	}
	
	/// <summary>
	/// With m_resetOnDestroy, clears the shared static flag on destroy, even if another blocker set it.
	/// </summary>
	protected override void OnDestroy ()
	{
		if (m_resetOnDestroy)
			StartLastAction.m_blockLastAction = false;
		base.OnDestroy ();
	}
}
