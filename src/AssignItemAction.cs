/*
 * When fired, asks the robber tab to show a buy prompt for slotIndex and lights the selection
 * ring. SetSelected toggles the ring directly.
 */
using UnityEngine;

public class AssignItemAction : Action
{	
	public int slotIndex = 0;
	public GameObject store = null;
	public GameObject m_selectionRing = null;
	public GameObject m_robberTab = null;

	protected override void BeginAction()
	{
		if(m_robberTab)
		{
			AccompliceTabInfo accompInfo = m_robberTab.GetComponent<AccompliceTabInfo>();
			accompInfo.ShowBuyPrompt(slotIndex);
		}
		
		if(m_selectionRing)
		{
			m_selectionRing.renderer.enabled = true;
		}
		
		base.BeginAction();
	}
	
	public void SetSelected(bool isSelected)
	{
		m_selectionRing.renderer.enabled = isSelected;
	}
}
