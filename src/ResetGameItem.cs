/*
 * Reports m_index to the parent's ResetGame handler when begun.
 */
using UnityEngine;

public class ResetGameItem : Action
{
	public int m_index;
	
	protected override void BeginAction() {
		gameObject.transform.parent.gameObject.GetComponent<ResetGame>().PressedResetButton(m_index, this);
		base.BeginAction();
	}
}
