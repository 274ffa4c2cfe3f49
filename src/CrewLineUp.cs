/*
 * Shows the crew roster: each child slot of the holder displays the first robber whose role
 * matches that slot's position in a fixed role order. The lineup is rebuilt on Start and again on
 * every Show, so slots reflect the inventory's current robbers and unlock states.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CrewLineUp : MonoBehaviour
{
	public GameObject m_lineupHolder;
	
	public Color unlockedColor;
	public Color lockedColor;
	
	private void Start()
	{
		ShowLineUp();
	}
	
	private void ShowLineUp()
	{
		foreach (RobberSelect robberSelect in GetComponentsInChildren<RobberSelect>())
		{
			robberSelect.unlockedColor = unlockedColor;
			robberSelect.lockedColor = lockedColor;
		}
		
		// Slot index selects the role, so child 0 shows the leader and child 2 the hacker.
		RobberInfo.ACCOMPLICE_TYPE[] accompliceTypeOrder = new RobberInfo.ACCOMPLICE_TYPE[] {
			RobberInfo.ACCOMPLICE_TYPE.LEADER,
			RobberInfo.ACCOMPLICE_TYPE.DEMOLITION,
			RobberInfo.ACCOMPLICE_TYPE.HACKER,
			RobberInfo.ACCOMPLICE_TYPE.WHEEL_MAN
		};
		
		List<RobberInfo> allRobbers = InventoryManager.Get().AllRobbers;
		for (int i = 0; i < m_lineupHolder.transform.childCount; ++i)
		{
			GameObject rosterSlot = m_lineupHolder.transform.GetChild(i).gameObject;
			// Slots at or beyond the robber count are hidden, e.g. two robbers leave children 2
			// and 3 inactive.
			if (i < allRobbers.Count)
			{
				rosterSlot.SetActive(true);
				RobberInfo robberWithType = GetRobberWithType(allRobbers, accompliceTypeOrder[i]);
				// The collider stays off when the role has no robber or that robber is locked.
				rosterSlot.collider.enabled = robberWithType != null && robberWithType.IsUnlocked();
				// With no matching robber, the slot stays active but keeps whatever info it last
				// had.
				if (robberWithType != null)
				{
					rosterSlot.GetComponent<RobberSelect>().SetRobberInfo(robberWithType);
				}
			}
			else
			{
				rosterSlot.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Returns the first match in list order, or null when no robber has the role.
	/// </summary>
	private RobberInfo GetRobberWithType(List<RobberInfo> robbers, RobberInfo.ACCOMPLICE_TYPE type)
	{
		foreach (RobberInfo robber in robbers)
		{
			if (robber.m_accompliceType == type)
			{
				return robber;
			}
		}
		return null;
	}
	
	public void RobberSelected(int index)
	{
	}
	
	public void Show()
	{
		ShowLineUp();
		gameObject.SetActive(true);
	}
	
	public void Hide()
	{
		gameObject.SetActive(false);
	}
}
