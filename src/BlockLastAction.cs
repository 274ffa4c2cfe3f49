using UnityEngine;

public class BlockLastAction : Action
{	
	public bool m_resetOnDestroy = true;
	protected override void BeginAction ()
	{
		StartLastAction.m_blockLastAction = true;
	}
	
	/// <summary>
	/// Clears the shared static flag on destroy whatever m_resetOnDestroy holds, even if another
	/// blocker set it.
	/// </summary>
	protected override void OnDestroy ()
	{
		StartLastAction.m_blockLastAction = false;
		base.OnDestroy ();
	}
}
