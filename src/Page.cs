using UnityEngine;

/// <summary>
/// Page the list of store items
/// </summary>
public class Page : Action
{
	// Reference to the Store object
	public GameObject store;

	// Direction to page the list
	public int direction = 1;

	/// <summary>
	/// Begins the action.
	/// </summary>
	protected override void BeginAction()
	{
		// With no store assigned, paging is skipped but the base action still runs.
		if (store)
		{
			store.GetComponent<Store>().PageItem(direction);
		}

		base.BeginAction();
	}
}
