/*
 * Buys, through the store, the item named by the parent's OptionalItems info.
 */
using UnityEngine;

public class PuchasePromptAction : Action {
	protected override void BeginAction() {
		base.BeginAction();
		
		Debug.Log("PRESSED ITEM");
		Store.Get().BuyItem(Store.GetItemWithName(transform.parent.GetComponent<OptionalItems>().GetInfo()), true);
	}
}
