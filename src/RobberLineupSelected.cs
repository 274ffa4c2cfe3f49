using UnityEngine;

// Selects a robber in the lineup slots.
public class RobberLineupSelected : Action
{	
	/// <summary>
	/// Selects the robber.
	/// </summary>
	protected override void BeginAction ()
	{
		// Selection runs before the sound and before the base call.
		base.gameObject.GetComponent<RobberSelect>().Selected();
		GameManager.PlaySound("sx_store_slot_01");
		base.BeginAction ();
	}
}
