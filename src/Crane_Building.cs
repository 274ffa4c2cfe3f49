/*
 * Crane building that lets actors in only after CloseNode has played the pivot-drop animation. A
 * cop that enters after that ends its route after the crane node.
 */
using UnityEngine;

public class Crane_Building : CNR_Building {
	private bool b_isNodeClosed = false;
	
	protected override void CNR_Init() {
		base.CNR_Init();
		this.interestValue = 1;
	}

	public void CloseNode() {
		b_isNodeClosed = true;
		GameObject cranePivot = gameObject.transform.FindChild("CranePivot").gameObject;
		cranePivot.animation.Play("CranePivotDrop");
	}
	
	public override void EnterBuilding (CNR_Object actorIn) {
		// Entry also requires the object to be verified. Until CloseNode runs, EnterBuilding does
		// nothing.
		if (bObjectVerified && b_isNodeClosed) {
			base.EnterBuilding(actorIn);
			if (actorIn.gameObject.tag == "COP") {
				Cop cop = actorIn.gameObject.GetComponent<Cop>();
				cop.PerformSpecial("Crane");
			}
		}
	}
}
